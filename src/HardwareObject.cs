/*
 * Base for the hardware objects that register themselves with a topology builder. Construction
 * converts the given module position to the frame-level position once and keeps both forms. The
 * two-argument overload also turns the consistent node into a storage node through
 * DataNodeCreator. Derived constructor bodies run after this, so they can pass RealPosition and
 * Data to the builder. Topology uses the position-only overload, so its Data stays null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.HostCoreServer.HWSystem.DataStorage;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Frame.Builder;
using torneTec.HostCoreServer.HWSystem.Legacy;
using torneTec.HostCoreServer.HWSystem.Plugin;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem
{
    // NOT COM VISIBLE!!

    /// <summary>
    /// Specifies a hardware object (i.e. anything in the hardware configuration which has a module position) in the current hardware topology .
    /// </summary>
    public class HardwareObject : IHardwareObject
    {
        #region Constructor

        /// <summary>
        /// This constructor only used internally. Don't call this constructor.
        /// </summary>
        /// <param name="position"></param>
        protected HardwareObject(
            ModulePosition position)
        {
            // The caller's position is kept as given; ModulePosition and DSNumber read it back.
            this.position = position;
            // Converted once here and stored in a readonly field, so every RealPosition read
            // returns this result without converting again.
            this.realPosition = ModulePositionWrapper.Convert(position);
        }

        /// <summary>
        /// This constructor only used internally. Don't call this constructor.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="node"></param>
        protected HardwareObject(
            ModulePosition position,
            IConsistentNode node)
            : this(position)
        {
            // The chained position-only constructor has already set both position fields by this
            // point. The storage node built here is what Data returns to derived classes.
            DataNodeCreator creator = new DataNodeCreator();
            this.data = creator.CreateNode(node);
        }

        /// <summary>
        /// This constructor only used internally. Don't call this constructor.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="pos"></param>
        /// <param name="data"></param>
        /// <param name="topology"></param>
        public HardwareObject(string name,
                              HardwareObject parent,
                              ModulePosition pos,
                              IConsistentNode data,
                              Topology topology)
            : this(pos, data)
        {
        }

        #endregion

        #region IHardwareObject Members

        public ComponentType Component
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        // COM NOT SUPPORTED
        public IList ExistingBlocks
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public ITopology HWTopology
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public ModulePosition ModulePosition
        {
            get { return position; }
        }

        public string Name
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public ITreeItem Parent
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public IConsistentNode Properties
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public ItemState State
        {
            // A constant: no item state is tracked.
            get { return ItemState.ISTATE_None; }
        }

        // COM NOT SUPPORTED
        public System.Collections.ICollection SubTreeItems
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public string TreeItemType
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public bool UpdateRequired
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public IVersionCompare VersionPlugin
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public bool IsBlockCreatable()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public uint DSNumber
        {
            // Read from the caller's position, not from the converted one.
            get { return position.DSNumber; }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Null for objects built through the position-only constructor, as Topology is.
        /// </summary>
        protected INode Data
        {
            get { return data; }
        }

        /// <summary>
        /// The frame-level counterpart of ModulePosition, in the form the builder calls take.
        /// </summary>
        protected Frame.ModulePosition RealPosition
        {
            get { return realPosition; }
        }

        #endregion

        #region Private members

        /// <summary>
        /// All three fields are readonly and assigned only in the constructors, so they are never
        /// reassigned after construction.
        /// </summary>
        private readonly INode data;
        private readonly ModulePosition position;
        private readonly Frame.ModulePosition realPosition;

        #endregion
    }
}
