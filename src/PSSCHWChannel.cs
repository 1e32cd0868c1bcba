/*
 * Adapts one framework channel of a PSSCHWModule to IHWChannel and ITreeItem. ChannelNo and
 * RelativeSlot come from the wrapped channel. ExistingBlock and Properties are taken from the
 * owning module. The name is read from the module configuration of the framework channel's parent.
 * The channel cannot create blocks, is a leaf with no sub-items, and returns null or fixed values
 * for most other members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Legacy;
using torneTec.HostCoreServer.HWSystem.Plugin;
using torneTec.HostCoreServer.SystemConfiguration;

#pragma warning disable 0618

namespace torneTec.HostCoreServer.HWSystem
{
	[Serializable, ComVisible(true)]
	class PSSCHWChannel : IHWChannel, ITreeItem
	{

        /// <summary>
        /// The framework channel supplies the number, slot and parent used for the name lookup.
        /// </summary>
        private readonly Frame.IHWChannel channel;
        /// <summary>
        /// The owning wrapper module supplies the block and the properties.
        /// </summary>
        private readonly PSSCHWModule parent;

        #region constructor

        internal PSSCHWChannel(Frame.IHWChannel channel, PSSCHWModule parent)
        {
            this.channel = channel;
            this.parent = parent;
        }

        #endregion
        #region methods

        public IBlock Create(IArrangement arrangement, IBlock follower)
        {
            return null;
        }

        public bool IsBlockCreatable()
        {
            return false;
        }

        #endregion
        #region properties

        public uint ChannelNo
        {
            get {
                return channel.ChannelNo;
            }
        }

        public ComponentType Component
        {
            get { return ComponentType.undefined; }
        }

        public IBlock ExistingBlock
        {
            get { return parent.ExistingBlock; }
        }

        public IList ExistingBlocks
        {
            get { return null; }
        }

        public string Name
        {
			get
			{
				// The framework parent must be an IHWSystemTreeItem or this cast throws. If its
				// existing block is not an IModuleConfiguration, the name is empty.
				Frame.IModuleConfiguration configuration = ((Frame.IHWSystemTreeItem)channel.Parent).ExistingBlock as Frame.IModuleConfiguration;
				if(configuration != null)
				{
					// ChannelNo is 1-based and Channels is 0-based, so channel 1 reads
					// Channels[0].
					return configuration.Channels[(int)channel.ChannelNo - 1].Name;
				}
				return "";
			}
        }

        public IHWModule Parent
        {
            get { return null; }
        }

        public ICollection<IConnectorPin> Pins
        {
            get { return null; }
        }

        public IConsistentNode Properties
        {
            get { return parent.Properties; }
        }

        public uint RelativeSlot
        {
            get { return channel.RelativeSlot; }
        }

        public ICollection<IHWSignal> Signals
        {
            get { return null; }
        }

        public ItemState State
        {
            get { return ItemState.nS; }
        }

        public ICollection SubTreeItems
        {
            // An empty array makes the channel a leaf in the tree.
            get { return new PSSCCNChannel[0]; }
        }

        public string TreeItemType
        {
            get { return "Channel"; }
        }

        #endregion
        #region events

        public event System.EventHandler NameChanged;
        public event System.EventHandler RefreshDisplay;

        #endregion

        /// <summary>
        /// Both the ITreeItem parent and the IHWModule parent are null, even though the owning
        /// module is stored.
        /// </summary>
        ITreeItem ITreeItem.Parent => null;
    }
}
