// Stand-in for the host's hardware framework: the topology builder and the framework objects it
// creates (topology, racks, boards, connectors with pins, computation nodes with signals, modules
// with channels and signals), wired from the inventory data the hardware objects register with.
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.HostCoreServer.Host;
using torneTec.HostCoreServer.HWSystem.DataStorage;
using torneTec.HostCoreServer.HWSystem.Frame.Builder;
using torneTec.HostCoreServer.HWSystem.Frame.CN;

namespace torneTec.HostCoreServer.HWSystem.Frame.Objects
{
    /// <summary>
    /// Creates the framework objects of one topology; each object keeps its argument dictionary as
    /// inventory data. Connectors read their pins, and computation nodes their signals, from the
    /// "HARDWARE" node of their data.
    /// </summary>
    public class TopologyBuilder : ITopologyBuilder
    {
        private FrameTopology topology;

        public void CreateTopology(string name, ModulePosition position) => topology = new FrameTopology(name, position);

        public ITopology CreateTopology(string name) => topology;

        public void SetSystemType(string systemType) => topology.DeviceName = systemType;

        public void CreateRack(string name, ModulePosition position, INode data) =>
            topology.Add(new FrameRack(topology, "Rack", name, position, data, null));

        public void CreateBoard(string name, ModulePosition position, INode data, IDictionary<string, object> arguments) =>
            topology.Add(new FrameBoard(topology, "Board", name, position, data, arguments));

        public void CreateConnector(string name, ModulePosition position, INode data) =>
            topology.Add(new FrameConnector(topology, name, position, data));

        public void CreateIONode(string name, ModulePosition position, INode data) =>
            topology.Add(new FrameIONode(topology, name, position, data));

        public void CreateHWModule(string name, INode data, ModulePosition position, IDictionary<string, object> arguments) =>
            topology.Add(new FrameModule(topology, name, position, data, arguments));
    }

    public class FrameObject : IHardwareObject, IInventoryInfo, IHWSystemTreeItem
    {
        public FrameObject(FrameTopology topology, string kind, string name, ModulePosition position, INode data, IDictionary<string, object> arguments)
        {
            Topology = topology;
            Kind = kind;
            Name = name;
            ModulePosition = position;
            Properties = data;
            Arguments = arguments ?? new Dictionary<string, object>();
        }

        public FrameTopology Topology { get; }

        /// <summary>The builder call that created the object: Topology, Rack, Board, Connector, ComputationNode or HWModule.</summary>
        public string Kind { get; }
        public string Name { get; }
        public ModulePosition ModulePosition { get; }
        public uint DSNumber => ModulePosition.DSNumber;
        public INode Properties { get; }
        public IDictionary<string, object> Arguments { get; }
        public object ExistingBlock { get; set; }
        public bool UpdateRequired => false;

        /// <summary>The data node, or null.</summary>
        public IConsistentNode Node => (Properties as IDataModelNode)?.ConsistentNode;

        protected IEnumerable<IConsistentNode> HardwareNodes(string name) =>
            Node != null && Node.TryGetNode("HARDWARE", out IConsistentNode hardware) && hardware.TryGetNode(name, out IConsistentNode list)
                ? list.OfType<IConsistentNode>() : Enumerable.Empty<IConsistentNode>();

        protected static object Value(IConsistentNode node, string name) => (node[name] as IConsistentValue)?.Value;

        public virtual object GetInventoryData(string key) => Arguments.TryGetValue(key, out object value) ? value : null;

        protected bool SameLayer(FrameObject other) =>
            other.ModulePosition.System == ModulePosition.System && other.ModulePosition.Rack == ModulePosition.Rack && other.ModulePosition.Layer == ModulePosition.Layer;
    }

    public class FrameRack : FrameObject, IRack
    {
        public FrameRack(FrameTopology topology, string kind, string name, ModulePosition position, INode data, IDictionary<string, object> arguments)
            : base(topology, kind, name, position, data, arguments) { }
    }

    public class FrameBoard : FrameObject, IBoard
    {
        public FrameBoard(FrameTopology topology, string kind, string name, ModulePosition position, INode data, IDictionary<string, object> arguments)
            : base(topology, kind, name, position, data, arguments) { }

        /// <summary>
        /// The computation-node pin that the routing table of the signal type sends the module signal
        /// to; each row is {slot, module signal, computation-node pin}. 0 when no row fits.
        /// </summary>
        public uint RoutedPin(string signalType, uint slot, uint signal) =>
            (GetInventoryData(signalType == "Analog" ? "AnalogRouting" : "DigitalRouting") as uint[][] ?? new uint[0][])
                .Where(row => row.Length > 2 && row[0] == slot && row[1] == signal).Select(row => row[2]).FirstOrDefault();
    }

    /// <summary>A connector; its pins are the children of HARDWARE/Pins, each with Pin, SignalName, SignalDescription and ConnectorPinType.</summary>
    public class FrameConnector : FrameObject, IConnector
    {
        public FrameConnector(FrameTopology topology, string name, ModulePosition position, INode data)
            : base(topology, "Connector", name, position, data, null)
        {
            Pins = HardwareNodes("Pins").Select(pin => new FramePin(
                new PinPosition("Connector", Convert.ToUInt32(Value(pin, "Pin")), position.Layer, position.Slot),
                new Dictionary<string, object>
                {
                    ["Name"] = pin.Name,
                    ["SignalName"] = Value(pin, "SignalName") ?? "",
                    ["SignalDescription"] = Value(pin, "SignalDescription") ?? "",
                    ["ConnectorPinType"] = Enum.Parse<ConnectorPinType>((string)Value(pin, "ConnectorPinType") ?? "CPT_UNKNOWN"),
                })).ToList<IConnectorPin>();
        }

        public ICollection<IConnectorPin> Pins { get; }
    }

    /// <summary>A computation node; its signals are the children of HARDWARE/Signals, each with Type, Pin and Desc.</summary>
    public class FrameIONode : FrameObject, IIONode
    {
        public FrameIONode(FrameTopology topology, string name, ModulePosition position, INode data)
            : base(topology, "ComputationNode", name, position, data, null)
        {
            Signals = HardwareNodes("Signals").Select(signal => new FramePin(
                new PinPosition((string)Value(signal, "Type"), Convert.ToUInt32(Value(signal, "Pin")), position.Layer, position.Slot),
                new Dictionary<string, object> { ["Name"] = signal.Name, ["Desc"] = Value(signal, "Desc") ?? "" })).ToList<IIOSignal>();
        }

        public ICollection<IIOSignal> Signals { get; }
    }

    /// <summary>
    /// A module. Its channels are 1 to ChnlCnt; for channel c, entry c of AnaChnlMap, DigChnlMap and
    /// IopChnlMap, where not 0, gives an Analog, Digital or Connector signal of that number. An
    /// Analog or Digital signal is connected to the computation-node pin that its board's routing
    /// table names; unrouted signals, and Connector signals, are connected to the pin of that number
    /// on the connector at the module's slot, where there is one.
    /// </summary>
    public class FrameModule : FrameObject, IHWModule, IMountingHWAccess
    {
        private const string Mounting = "Mounting Parameters";

        public FrameModule(FrameTopology topology, string name, ModulePosition position, INode data, IDictionary<string, object> arguments)
            : base(topology, "HWModule", name, position, data, arguments) { }

        public IList<IHWChannel> Channels { get; private set; } = new List<IHWChannel>();
        public ICollection<IHWSignal> Signals { get; private set; } = new List<IHWSignal>();

        internal void Initialize()
        {
            uint count = Convert.ToUInt32(GetInventoryData("ChnlCnt") ?? 0);
            var channels = Enumerable.Range(1, (int)count).Select(c => new FrameChannel((uint)c, this)).ToList();
            foreach (FrameChannel channel in channels)
            {
                AddSignal(channel, "Analog", MapEntry("AnaChnlMap", channel.ChannelNo));
                AddSignal(channel, "Digital", MapEntry("DigChnlMap", channel.ChannelNo));
                AddSignal(channel, "Connector", MapEntry("IopChnlMap", channel.ChannelNo));
            }
            Channels = channels.ToList<IHWChannel>();
            Signals = channels.SelectMany(c => c.Signals).ToList<IHWSignal>();
        }

        private uint MapEntry(string key, uint channel) =>
            GetInventoryData(key) is uint[] map && channel <= map.Length ? map[channel - 1] : 0;

        private void AddSignal(FrameChannel channel, string type, uint number)
        {
            if (number != 0)
            {
                var pin = new PinPosition(type, number, ModulePosition.Layer, ModulePosition.Slot);
                channel.Signals.Add(new FrameSignal(type, pin, Connect(type, number)));
            }
        }

        private ISignal[] Connect(string type, uint number)
        {
            if (type != "Connector")
            {
                uint cnPin = Topology.Elements.OfType<FrameBoard>().Where(SameLayer)
                    .Select(b => b.RoutedPin(type, ModulePosition.Slot, number)).FirstOrDefault(p => p != 0);
                IIOSignal target = Topology.Elements.OfType<FrameIONode>().SelectMany(n => n.Signals)
                    .FirstOrDefault(s => cnPin != 0 && s.Pin.Type == type && s.Pin.PinNumber == cnPin);
                if (target != null)
                {
                    return new[] { (ISignal)target };
                }
            }
            return Topology.Elements.OfType<FrameConnector>().Where(c => SameLayer(c) && c.ModulePosition.Slot == ModulePosition.Slot)
                .SelectMany(c => c.Pins).Where(p => p.Pin.PinNumber == number).Cast<ISignal>().Take(1).ToArray();
        }

        /// <summary>Takes the device's mounting parameters of this module into the data node.</summary>
        public void ReadMountingParameters()
        {
            if (((RapidProDevice)Topology.HardwareAccess).MountingParameters.TryGetValue(ModulePosition, out var values))
            {
                var node = MountingNode();
                foreach (var name in node.Select(e => e.Name).Where(n => !values.ContainsKey(n)).ToList())
                {
                    node.Remove(name);
                }
                foreach (var value in values)
                {
                    if (node[value.Key] is ConsistentValue known)
                    {
                        known.Value = value.Value;
                    }
                    else
                    {
                        node.Set(new ConsistentValue(value.Key, value.Value));
                    }
                }
            }
        }

        /// <summary>Hands the mounting parameters of the data node to the device.</summary>
        public void WriteMountingParameters() =>
            ((RapidProDevice)Topology.HardwareAccess).MountingParameters[ModulePosition] =
                MountingNode().OfType<IConsistentValue>().ToDictionary(v => v.Name, v => v.Value);

        private ConsistentNode MountingNode() =>
            (ConsistentNode)Node[Mounting] ?? ((ConsistentNode)Node).Set(new ConsistentNode(Mounting));
    }

    public class FrameTopology : FrameObject, ITopology, ITopologyGetter
    {
        private readonly List<FrameObject> elements = new List<FrameObject>();

        public FrameTopology(string name, ModulePosition position) : base(null, "Topology", name, position, null, null) { }

        public string DeviceName { get; set; }

        /// <summary>The device the topology is connected to; null while offline.</summary>
        public object HardwareAccess { get; set; }
        public bool Online => HardwareAccess != null;
        public IEnumerable<FrameObject> Elements => elements;
        public ITopology HWTopology => this;

        public void Add(FrameObject element) => elements.Add(element);

        public void InitializeStructure()
        {
            foreach (FrameModule module in elements.OfType<FrameModule>())
            {
                module.Initialize();
            }
        }

        public ICollection<IHardwareObject> GetElements(string elementType) =>
            elements.Where(e => string.IsNullOrEmpty(elementType) || e.ModulePosition.ModuleType == elementType).ToList<IHardwareObject>();

        public IHardwareObject GetHWObject(ModulePosition position) => elements.FirstOrDefault(e => e.ModulePosition.SamePlace(position));

        public void Save(string topologyFile) => TopologyFile.Write(this, topologyFile);
    }

    public class PinPosition : IPinPosition
    {
        public PinPosition(string type, uint pinNumber, uint layer, uint slot)
        {
            Type = type;
            PinNumber = pinNumber;
            Layer = layer;
            Slot = slot;
        }

        public string Type { get; }
        public uint PinNumber { get; }
        public uint Layer { get; }
        public uint Slot { get; }
    }

    /// <summary>A connector pin or a computation-node signal with its inventory data.</summary>
    public class FramePin : IConnectorPin, ISignal, IIOSignal, IInventoryInfo
    {
        private readonly IDictionary<string, object> inventory;

        public FramePin(IPinPosition pin, IDictionary<string, object> inventory)
        {
            Pin = pin;
            this.inventory = inventory;
        }

        public IPinPosition Pin { get; }

        public object GetInventoryData(string key) => inventory.TryGetValue(key, out object value) ? value : null;
    }

    public class FrameSignal : IHWSignal
    {
        public FrameSignal(string type, IPinPosition pin, ISignal[] connected)
        {
            Type = type;
            Pin = pin;
            Connected = connected;
        }

        public string Type { get; }
        public IPinPosition Pin { get; }
        public ISignal[] Connected { get; }
        public object SignalPosition => Pin;
    }

    public class FrameChannel : IHWChannel
    {
        public FrameChannel(uint channelNo, FrameModule parent)
        {
            ChannelNo = channelNo;
            Parent = parent;
        }

        public uint ChannelNo { get; }
        public uint RelativeSlot => 0;
        public object Parent { get; }
        public List<FrameSignal> Signals { get; } = new List<FrameSignal>();
    }
}
