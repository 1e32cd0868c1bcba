/*
 * Presents a module's structure item as a module block for the PSSC hardware configuration. Update
 * refreshes the wrapped item, reads the module's generic flags from the internal topology and
 * keeps one ModuleChannelDecorator per sub-block of the first existing block, stored in two
 * parallel arrays. Port properties build fresh decorator arrays from that block on every read.
 * BlockState combines the block's own state with whether the module's plugin is installed, judged
 * from the generic flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using torneTec.HostCoreServer;
using torneTec.HostCoreServer.HWSystem.Configuration;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem.PSSC.HWConfig
{
    internal class StructureItemModuleDecorator : StructureItemDecorator, IModuleBlock
    {
        const string SystemType = "RapidPro";
        IModuleChannel[] channels;
        ISubBlock[] subBlocks;

        internal StructureItemModuleDecorator(StructureItem item, HWSysSpec hwSystem)
            : base(item, hwSystem)
        {
        }

        /// <summary>
        /// Leaves the generic flags untouched when the spec, its internal topology, the module at
        /// this position or its GenericFlags inventory entry is missing; otherwise the boxed value
        /// is unboxed to int, and the direct module cast throws if the object at this position is
        /// another hardware type.
        /// </summary>
        private void ReadGenericFlags(HWSysSpec hwSystem)
        {
           if(hwSystem != null && hwSystem.InternalTopology != null)
            {
                PSSCHWModule scHWModule = (PSSCHWModule)hwSystem.InternalTopology.GetHWObject(ModulePosition);
                if(scHWModule != null)
                {
                    object flags = ((IInventoryInfo)scHWModule.WrappedObject).GetInventoryData("GenericFlags");
                    if (flags != null)
                    {
                        SetGenericFlags((int)flags);
                    }
                }
            }
        }

        internal override void Update(StructureItem structureItem)
        {
            base.Update(structureItem);

            // Captured before the arrays are filled: channels is null only until the first Update,
            // which allocates arrays sized to the block's sub-block count and creates decorators;
            // each later call reuses the decorator at the same index and refreshes it. With four
            // sub-blocks, indices 0 to 3 are filled in both arrays.
            bool isInitialized = channels != null;
            ReadGenericFlags(HwSystem);
            HwSystem.SystemSpecification.GetConfigElement(structureItem.ModulePosition);

            // Later updates write into the existing arrays, so the sub-block count must not grow
            // after the first call, or indexing runs past the end.
            if (!isInitialized)
            {
                this.channels = new IModuleChannel[Block.SubBlocks.Count];
                this.subBlocks = new ISubBlock[Block.SubBlocks.Count];
            }

            int counter = 0;
            foreach (ModuleChannelWrapper item in Block.SubBlocks)
            {
                ModuleChannelDecorator decorator;
                if (isInitialized)
                {
                    decorator = (ModuleChannelDecorator)this.channels[counter];
                    decorator.Update(item);
                }
                else
                {
                    decorator = new ModuleChannelDecorator(item, this);
                }

                // Both arrays hold the same decorator object at each index, so Channels and
                // SubBlocks agree.
                channels[counter] = decorator;
                subBlocks[counter] = decorator;
                counter++;
            }
        }

        public IList<IModulePort> AllModulePorts
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public BlockState BlockState
        {
            get
            {
                // Starts as Existing, takes the first existing block's state when there is one,
                // then adds the Invalid flag if the plugin check fails; e.g. an existing block
                // whose plugin is missing reports Existing | Invalid.
                BlockState state = BlockState.Existing;
                if (this.DecoratedObject.ExistingBlocks.Count > 0)
                {
                    state = ((IBlock)this.DecoratedObject.ExistingBlocks[0]).BlockState;
                   
                }
                state = UpdatePluginInstalledState(state, this.DecoratedObject.ModulePosition);
                return state;
            }
        }

        public BlockType BlockType
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public IList<IModuleChannel> Channels
        {
            get { return channels; }
        }
        /// <summary>
        /// Returns null when the decorated item has no existing blocks; ConfigData, the port
        /// getters and Update use it without a check, so they need at least one.
        /// </summary>
        IBlock Block
        {
            get
            {
                if (this.DecoratedObject.ExistingBlocks.Count > 0)
                {
                    return (IBlock)this.DecoratedObject.ExistingBlocks[0];
                }
                else
                {
                    return null;
                }
            }
        }

        public IConsistentNode ConfigData
        {
            get { return Block.ConfigData; }
        }

        public override void OnConfigurationStatusChanged(ConfigurationStatus status)
        {
            // Only blocks that implement IAdapterPlugin are told about the status change; others
            // ignore it.
            IAdapterPlugin adapterPlugin = this.Block as IAdapterPlugin;
            if (adapterPlugin != null)
            {
                adapterPlugin.OnConfigurationStatusChanged(status);
            }
        }

        /// <summary>
        /// Builds a new array on each call, wrapping every port in order with this decorator as
        /// parent; a port that is not a ModulePortWrapper makes the foreach cast throw.
        /// </summary>
        internal static IConnectorPort[] CreateConnectorPorts(ICollection ports, StructureItemModuleDecorator parent)
        {

            IConnectorPort[] connectorPorts = new IConnectorPort[ports.Count];
            int count = 0;
            foreach (ModulePortWrapper modulePort in ports)
            {
                connectorPorts[count] = new ConnectorPortDecorator(modulePort, parent);
                count++;
            }
            return connectorPorts;
        }

        public IList<IConnectorPort> ConnectorPorts
        {
            get
            {
                // Each read yields new decorator objects, so two reads never return the same
                // instances.
                return CreateConnectorPorts(Block.OuterPorts, this);
            }
        }

        internal static IModulePort[] CreateModulePorts(ICollection innerPorts, StructureItemModuleDecorator parent)
        {
            IModulePort[] modulePorts = new IModulePort[innerPorts.Count];
            int count = 0;
            foreach (ModulePortWrapper modulePort in innerPorts)
            {
                modulePorts[count] = new ModulePortDecorator(modulePort, parent);
                count++;
            }
            return modulePorts;
        }

        /// <summary>
        /// Reports this decorator as its own single block, so callers walking ExistingBlocks reach
        /// the decorator, while the private Block property still reads the wrapped item's blocks.
        /// </summary>
        public override IList ExistingBlocks
        {
            get { return new IBlock[] { this }; }
        }

        public string Id
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public ICollection InnerPorts
        {
            get
            {
                return CreateModulePorts(Block.InnerPorts, this);
            }
        }

        public bool IsDeletable
        {
            get { return true; }
        }

        public HWModuleInitParameter ModuleInformation
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public IList<IModulePort> ModulePorts
        {
            get
            {
                return CreateModulePorts(Block.InnerPorts, this);
            }
        }

        public string ModuleType
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public ICollection OuterPorts
        {
            get
            {
                return CreateConnectorPorts(Block.OuterPorts, this);
            }
        }

        public ISubBlock ParentBlock
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }
        public ICollection SubBlocks
        {
            get { return subBlocks; }
        }

        public ITreeItem TreeItem
        {
            get { return this; }
        }

        public bool Visible
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }
        /// <summary>
        /// Only adds a flag and never clears one, so an Invalid state taken from the block survives
        /// an installed plugin.
        /// </summary>
        private BlockState UpdatePluginInstalledState(BlockState result, Frame.ModulePosition position)
        {
            bool installed = PsscDisplayVisitor.IsPluginInstalled(position, GenericFlags);
            if (!installed)
            {
                result = result | BlockState.Invalid;
            }
            return result;
        }
        public override string ToString()
        {
            return DecoratedObject.ToString();
        }

        public IHardwareObject FindHardwareObject()
        {
            return HwSystem.InternalTopology.GetHWObject(ModulePosition);
        }

        /// <summary>
        /// Same lookup as FindHardwareObject, cast to IHWModule, which throws InvalidCastException
        /// for an object of another type.
        /// </summary>
        public IHWModule FindSCModule()
        {
            return (IHWModule)HwSystem.InternalTopology.GetHWObject(ModulePosition);
        }

        public void ReadConfiguration()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void WriteConfiguration()
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
