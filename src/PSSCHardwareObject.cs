/*
 * Adapts a frame-level hardware object to the legacy tree item and hardware object interfaces.
 * Name, DS number, update flag and module type are read straight from the wrapped object. Parent
 * and child lookups go through the legacy topology: its HardwareObjects map frame positions to
 * wrappers, and its ChildFinder works out the relations. Init runs the subclass hook DoInit at
 * most once per instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Legacy;
using torneTec.HostCoreServer.HWSystem.Plugin;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem
{
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class PSSCHardwareObject : ITreeItem, IHardwareObject
    {
        private ModuleBlockWrapper block;
        private readonly PSSCTopology legacyTopology;
        private readonly HWSystem.Frame.IHardwareObject obj;
        private bool initialized;

        internal PSSCHardwareObject(HWSystem.Frame.IHardwareObject hwObject, PSSCTopology legacyTopology)
        {
            obj = hwObject;
            this.legacyTopology = legacyTopology;
        }

        /// <summary>
        /// Leaves legacyTopology null. The topology-based members then work only if a subclass
        /// overrides LegacyTopology.
        /// </summary>
        internal PSSCHardwareObject(Frame.IHardwareObject hwObject)
        {
            obj = hwObject;
        }

        #region IHardwareObject Members

        public ComponentType Component
        {
            get { return ComponentType.CT_None; }
        }

        public uint DSNumber
        {
            get { return obj.ModulePosition.DSNumber; }
        }

        public IBlock ExistingBlock
        {
            get
            {
                // Wraps the block on first read, but only when one exists. While none exists,
                // nothing is cached and null is returned; once a wrapper is cached, that same
                // wrapper is returned.
                if (block == null && obj.ExistingBlock != null)
                {
                    block = new ModuleBlockWrapper(obj.ExistingBlock);
                }
                return block;
            }
        }

        public System.Collections.IList ExistingBlocks
        {
            get { return null; }
        }

        public ITopology HWTopology
        {
            get { return LegacyTopology; }
        }

        public ModulePosition ModulePosition
        {
            get
            {
                // Converts on every read, unlike DSNumber, which reads the wrapped position
                // directly.
                return ModulePositionWrapper.Convert(WrappedObject.ModulePosition);
            }
        }

        public string Name
        {
            get { return obj.Name; }
        }

        public ITreeItem Parent
        {
            get
            {
                // Asks ChildFinder for the parent among all known positions. A null result gives
                // null; otherwise the result is the wrapper stored under that position.
                Frame.ModulePosition parent = LegacyTopology.ChildFinder.GetParent(LegacyTopology.HardwareObjects.Keys,
                                                                                   obj.ModulePosition);
                return (parent == null) ? null : LegacyTopology.HardwareObjects[parent];
            }
        }

        public virtual IConsistentNode Properties
        {
            get { return GetNode(obj.Properties); }
        }

        public ItemState State
        {
            get { return ItemState.ISTATE_None; }
        }

        public virtual System.Collections.ICollection SubTreeItems
        {
            get
            {
                // Items keep the order in which GetDirectSubelements lists the positions. Each
                // position is looked up in the same HardwareObjects map.
                var list = LegacyTopology.ChildFinder.GetDirectSubelements(LegacyTopology.HardwareObjects.Keys, obj.ModulePosition);
                var items = new ITreeItem[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    items[i] = LegacyTopology.HardwareObjects[list[i]];
                }
                return items;
            }
        }

        public string TreeItemType
        {
            get
            {
                // Module type text such as "CON", "SC" or "PS", the values PSSCBoard filters on.
                return obj.ModulePosition.ModuleType;
            }
        }

        public bool UpdateRequired
        {
            get { return obj.UpdateRequired; }
        }

        public IVersionCompare VersionPlugin
        {
            get { return null; }
        }

        public IBlock Create(IArrangement arrangement, IBlock follower)
        {
            return null;
        }

        public void Init()
        {
            if (!initialized)
            {
                // Set before DoInit runs, so a nested Init call returns at once, and a DoInit that
                // throws is not retried.
                initialized = true;
                DoInit();
            }
        }

        public bool IsBlockCreatable()
        {
            return false;
        }

        #endregion

        protected virtual PSSCTopology LegacyTopology
        {
            get { return legacyTopology; }
        }

        protected virtual void DoInit()
        {
        }

        internal Frame.IHardwareObject WrappedObject
        {
            get { return obj; }
        }

        internal static IConsistentNode GetNode(Frame.INode node)
        {
            // Only data-model nodes carry a consistent node; any other node, or null, gives null.
            var model = node as DataStorage.IDataModelNode;
            return model != null ? model.ConsistentNode : null;
        }

    }
}
