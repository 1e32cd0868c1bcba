/*
 * Builds the wrapper tree for one framework topology and answers lookups over it. The constructor
 * initializes the framework structure and wraps each element according to its module type. The
 * wrappers are stored by module position, and connectors and computation nodes also go into their
 * own lists. Elements of other types are left out. Init runs on each wrapper only after all of
 * them exist, and the child comparer is created last. Other members either read the framework
 * topology (device name, online, firmware and processor state) or search the stored wrappers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using torneTec.HostCoreServer.DeviceListProvider;
using torneTec.HostCoreServer.HWSystem;
using torneTec.HostCoreServer.HWSystem.Configuration;
using torneTec.HostCoreServer.HWSystem.Configuration.Interfaces;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Legacy;
using torneTec.HostCoreServer.HWSystem.Log;
using torneTec.HostCoreServer.HWSystem.Plugin;
using torneTec.HostCoreServer.HWSystem.RapidProPlugin;
using torneTec.HostCoreServer.SystemConfiguration;
using FrameTopology = torneTec.HostCoreServer.HWSystem.Frame.ITopology;


namespace torneTec.HostCoreServer.HWSystem
{
    /// <summary>
    /// Builds and indexes the wrapper tree for one framework topology, keyed by module position.
    /// </summary>
    [Serializable, ComVisible(true)]
    public class PSSCTopology : PSSCHardwareObject, ITopology, IComTopology, ITreeItemCompare, IHardwareTopology, Frame.ITopologyGetter
    {

        #region fields

        /// <summary>
        /// If two elements share a module position, Add throws and construction fails.
        /// </summary>
        private readonly Dictionary<Frame.ModulePosition, PSSCHardwareObject> hardwareObjects = new Dictionary<Frame.ModulePosition, PSSCHardwareObject>();
        private readonly List<IConnector> connectors = new List<IConnector>();
        private readonly List<PSSCComputationNode> computationNodes = new List<PSSCComputationNode>();
        private readonly FrameTopology topology;
        /// <summary>
        /// Null when the two-argument constructor is used; DeviceLink then returns null.
        /// </summary>
        private ICommonDeviceHandle deviceHandle;
        private readonly IModulePositionCompare childFinder;
        private readonly HWSysSpec sysSpec;
        #endregion
        #region constructor

        public PSSCTopology(FrameTopology topology, HWSysSpec sysSpec)
            : this(topology, sysSpec, null)
        {}

        public PSSCTopology(FrameTopology topology, HWSysSpec sysSpec, ICommonDeviceHandle deviceHandle)
            : base(topology)
        {

            this.topology = topology;
            this.deviceHandle = deviceHandle;
            topology.InitializeStructure();
            this.sysSpec = sysSpec;

            foreach (Frame.IHardwareObject hwo in topology.GetElements(null))
            {
                switch (hwo.ModulePosition.ModuleType)
                {
                    // SC, PS and TRX elements become PSSCHWModule wrappers with channels, signals
                    // and pins.
                    case "SC":
                    case "PS":
                    case "TRX":
                        hardwareObjects.Add(hwo.ModulePosition, new PSSCHWModule((Frame.IHWModule)hwo, this));
                        break;
                    case "COM":
                    case "SUP":
                    case "Unit":
                    case "CN":
                        hardwareObjects.Add(hwo.ModulePosition, new PSSCHardwareObject(hwo, this));
                        break;
                    // Connectors go both into the position map and into the connector list
                    // returned by Connectors.
                    case "CON":
                        ConnectorType cType = GetConnectorType(hwo);
                        PSSCConnector pc = new PSSCConnector((Frame.IConnector)hwo, this, cType);
                        hardwareObjects.Add(hwo.ModulePosition, pc);
                        connectors.Add(pc);
                        break;
                    case "Board":
                        hardwareObjects.Add(hwo.ModulePosition, new PSSCBoard((Frame.IBoard)hwo, this));
                        break;
                    // MC and IONode elements become computation nodes; GetRoutedCNSignal consults
                    // only the first one added.
                    case "MC":
                    case "IONode":
                        PSSCComputationNode pcn = new PSSCComputationNode((IIONode)hwo, this);
                        hardwareObjects.Add(hwo.ModulePosition, pcn);
                        computationNodes.Add(pcn);
                        break;
                    case "Rack":
                        hardwareObjects.Add(hwo.ModulePosition, new PSSCRack((Frame.IRack)hwo, this));
                        break;
                    // Unlisted module types get no wrapper, so GetElements, GetHWObject and
                    // GetBoard never return them.
                    default:
                        break;
                }
            }



            foreach (PSSCHardwareObject p in hardwareObjects.Values)
            {
                // No wrapper is initialized until every element has been wrapped.
                p.Init();
            }

            // Assigned after all Init calls, so ChildFinder is still null while the wrappers
            // initialize.
            childFinder = ModulePositionCompareFactory.GetComparer(topology.DeviceName, "Topology");

        }

        /// <summary>
        /// Defaults to air when the object has no inventory info or no ConnectorType entry; a
        /// stored value is cast to ConnectorType.
        /// </summary>
        private ConnectorType GetConnectorType(Frame.IHardwareObject obj)
        {
            Frame.IInventoryInfo iInfo = obj as Frame.IInventoryInfo;
            ConnectorType value = ConnectorType.air;
            if (iInfo != null)
            {
                object contype = iInfo.GetInventoryData("ConnectorType");
                if (contype != null)
                {
                    value = (ConnectorType)contype;
                }
            }
            return value;
        }

        #endregion
        #region properties

        /// <summary>
        /// The topology acts as its own legacy topology.
        /// </summary>
        protected override PSSCTopology LegacyTopology
        {
            get { return this; }
        }

        /// <summary>
        /// The setter discards its value and the getter always returns null.
        /// </summary>
        public IDeviceHandle CommunicationHandle
        {
            get { return null; }
            set { }
        }

        public bool FirmwareExpired
        {
            get { return this.topology.UpdateRequired; }
        }

        #endregion
        #region methods

        /// <summary>
        /// True when the other item exposes the same framework topology through ITopologyGetter;
        /// for any other item the framework topology is compared with null.
        /// </summary>
        public bool Compare(ITreeItem treeItem)
        {
            return this.topology.Equals((treeItem as Frame.ITopologyGetter)?.HWTopology);
        }

        public void InitializeStructure()
        {
            topology.InitializeStructure();
        }

        public IHardwareObject GetHWObject(Plugin.IPinPosition pos)
        {
            return null;
        }

        public string DeviceName
        {
            get { return topology.DeviceName; }
        }

        public ICollection<IComputationNode> MCModules
        {
			get
			{
				// ToArray returns a snapshot, unlike Connectors, which returns the live list.
				return this.computationNodes.ToArray();
			}
        }

        public ICollection<IHWModule> SCModules
        {
            get { return null; }
        }

        public ICollection<IConnector> Connectors
        {
            get { return this.connectors; }
        }

        /// <summary>
        /// Takes the first connection of a PSSCHWSignal, converts that pin to a signal position and
        /// looks it up among the first computation node's signals. It returns null when the signal
        /// is not a PSSCHWSignal, has no connections, when no computation node exists, or when
        /// nothing matches.
        /// </summary>
        public ICNSignal GetRoutedCNSignal(IHWSignal hwSignal)
        {
            PSSCHWSignal phsw = hwSignal as PSSCHWSignal;
            PSSCCNSignal cn = null;
            if (phsw != null && phsw.WrappedObject.Connected.Length != 0 && this.computationNodes.Count > 0)
            {
                Frame.ISignal hsig = phsw.WrappedObject.Connected[0];
                PSSCComputationNode node = computationNodes[0];
                SignalPosition sp = PSSCComputationNode.ConvertPosition(hsig.Pin);
                node.Signals.TryGetValue(sp, out cn);
            }
            return cn;
        }

        public IHWSystem HWShadowSystem
        {
            get { return sysSpec; }
        }

        public IHWSignal[] GetRoutedHWSignals(ICNSignal cnSignal)
        {
            return null;
        }

        /// <summary>
        /// Only module type and layer are compared. If several boards share the layer, the last one
        /// enumerated is returned; with none, the result is null.
        /// </summary>
        public IBoard GetBoard(ModulePosition pos)
        {
            IBoard board = null;
            foreach (KeyValuePair<Frame.ModulePosition, PSSCHardwareObject> hwo in this.hardwareObjects)
            {
                if (hwo.Key.ModuleType == "Board" && hwo.Key.Layer == pos.Layer)
                {
                    board = hwo.Value as IBoard;
                }
            }

            return board;
        }

        public void SetDevicePlugin(IDevicePlugin plugin)
        {

		}

        /// <summary>
        /// A null or empty type returns every wrapper; any other value must match ModuleType
        /// exactly. Each call builds a new list.
        /// </summary>
        public ICollection<IHardwareObject> GetElements(string elementType)
        {
            List<IHardwareObject> result = new List<IHardwareObject>();
            foreach (IHardwareObject hwo in hardwareObjects.Values)
            {
                if (elementType == hwo.ModulePosition.ModuleType || String.IsNullOrEmpty(elementType))
                {
                    result.Add(hwo);
                }
            }
            return result;
        }

        /// <summary>
        /// Linear search comparing system, rack, layer, board, slot and module type. It returns the
        /// first match, or null.
        /// </summary>
        public IHardwareObject GetHWObject(ModulePosition pos)
        {
            foreach (IHardwareObject hwo in hardwareObjects.Values)
            {
                ModulePosition mpos = hwo.ModulePosition;
                if (mpos.System == pos.System &&
                    mpos.Rack == pos.Rack &&
                    mpos.Layer == pos.Layer &&
                    mpos.Board == pos.Board &&
                    mpos.Slot == pos.Slot &&
                    mpos.ModuleType == pos.ModuleType)
                {
                    return hwo;
                }
            }
            return null;
        }

        public void CheckFirmwareVersion()
        {}

        public IDevicePlugin Plugin
        {
            get { return null; }
        }

        /// <summary>
        /// Returns none unless the framework hardware access is an IRapidProHardwareAccess.
        /// </summary>
        public ProcessorState ReadProcessorMode()
        {
            ProcessorState state = ProcessorState.none;
            IRapidProHardwareAccess hardwareAccess = topology.HardwareAccess as IRapidProHardwareAccess;
            if (hardwareAccess != null)
            {
                state = hardwareAccess.ReadProcessorMode();
            }

            return state;
        }

        public bool Online
        {
            get { return this.topology.Online; }
        }

        /// <summary>
        /// Always 0.
        /// </summary>
        public int DeviceType => 0;

        IDeviceLinkInfo IHardwareTopology.DeviceLink
        {
            get
            {
                if (this.deviceHandle != null)
                {
                    return this.deviceHandle.LinkInfo;
                }
                return null;
            }
        }

        string IHardwareTopology.SystemName
        {
            get { return this.topology.DeviceName; }
        }
        #endregion

        /// <summary>
        /// Builds "DS" plus the DSNumber of the last CN element; a DSNumber of 42 gives "DS42", and
        /// with no CN element the result is null.
        /// </summary>
        public string ProcessorType 
        {
            get
            {
                string procType = null;
                var nodes = this.topology.GetElements("CN");
                
                foreach(Frame.IHardwareObject cn in nodes)
                {
                    procType = string.Format("DS{0}", cn.DSNumber);
                }
                return procType;
            }
        }

        public FrameTopology HWTopology
        {
            get { return topology; }
        }

        internal IModulePositionCompare ChildFinder
        {
            get { return this.childFinder; }
        }

        /// <summary>
        /// Exposes the live map, so changes made through it alter every lookup above.
        /// </summary>
        internal Dictionary<Frame.ModulePosition, PSSCHardwareObject> HardwareObjects
        {
            get { return hardwareObjects; }
        }
    }
}
