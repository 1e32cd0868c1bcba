// Stand-in for the host's hardware framework API (torneTec.HostCoreServer.HWSystem.Frame and its
// Builder, CN and Plugin parts): positions, the framework's hardware-object interfaces, the
// position comparer that reads an application description, and the attributes the loader matches.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using torneTec.HostCoreServer.HWSystem.Frame.CN;

namespace torneTec.HostCoreServer.HWSystem.Frame
{
    public class HardwareBusyEventArgs : EventArgs
    {
        public HardwareBusyEventArgs(object progress)
        {
            Progress = progress;
        }

        public object Progress { get; }
    }

    /// <summary>Position of a hardware object; equal when all seven parts are equal.</summary>
    public class ModulePosition
    {
        public ModulePosition(uint system, uint rack, uint layer, uint board, uint slot, uint dsNumber, string moduleType)
        {
            System = system;
            Rack = rack;
            Layer = layer;
            Board = board;
            Slot = slot;
            DSNumber = dsNumber;
            ModuleType = moduleType;
        }

        public uint System { get; }
        public uint Rack { get; }
        public uint Layer { get; }
        public uint Board { get; }
        public uint Slot { get; }
        public uint DSNumber { get; }
        public string ModuleType { get; }

        /// <summary>True when both stand at the same place and have the same type, whatever their DS numbers.</summary>
        public bool SamePlace(ModulePosition other) =>
            other.System == System && other.Rack == Rack && other.Layer == Layer && other.Board == Board && other.Slot == Slot && other.ModuleType == ModuleType;

        public override bool Equals(object obj) => obj is ModulePosition other && SamePlace(other) && other.DSNumber == DSNumber;

        public override int GetHashCode() => HashCode.Combine(System, Rack, Layer, Board, Slot, DSNumber, ModuleType);

        public override string ToString() => $"{ModuleType} {System}/{Rack}/{Layer}/{Board}/{Slot} DS{DSNumber}";
    }

    /// <summary>
    /// Answers parents, direct children and dummy parents by position, from an application
    /// description embedded in the derived class's assembly. The description nests Module elements
    /// as their types sit under each other; the Key of a type lists the position parts a module
    /// shares with a module of that type that it sits under.
    /// </summary>
    public class ModulePositionCompare : IModulePositionCompare
    {
        private readonly Dictionary<string, string> parentTypes = new Dictionary<string, string>();
        private readonly Dictionary<string, string[]> keys = new Dictionary<string, string[]>();

        public ModulePositionCompare(string configurationResource)
        {
            using (var stream = GetType().Assembly.GetManifestResourceStream(configurationResource))
            {
                foreach (XElement module in XDocument.Load(stream).Descendants("Module"))
                {
                    string type = (string)module.Attribute("Type");
                    keys[type] = ((string)module.Attribute("Key") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (module.Parent.Name == "Module")
                    {
                        parentTypes[type] = (string)module.Parent.Attribute("Type");
                    }
                }
            }
        }

        /// <summary>The real parent of the child; of several, the one with the DS number the child asks for.</summary>
        public ModulePosition GetParent(IEnumerable<ModulePosition> modules, ModulePosition child)
        {
            var parents = modules.Where(m => IsRealParent(m, child)).ToList();
            uint dsNumber = parents.Count > 1 ? GetVirtualDsNumber(parents[0].ModuleType, child) : 0;
            return parents.FirstOrDefault(p => p.DSNumber == dsNumber) ?? parents.FirstOrDefault();
        }

        public virtual IList<ModulePosition> GetDirectSubelements(IEnumerable<ModulePosition> modules, ModulePosition parent) =>
            modules.Where(m => IsRealParent(parent, m)).ToList();

        /// <summary>
        /// The real parent, or else a dummy of the parent type with the child's key parts, DS number 0
        /// and the other parts 0; null when the description names no parent type.
        /// </summary>
        public virtual ModulePosition GetParentOrDummy(IEnumerable<ModulePosition> realModules, ModulePosition child)
        {
            ModulePosition parent = GetParent(realModules, child);
            if (parent != null || !parentTypes.TryGetValue(child.ModuleType, out string type))
            {
                return parent;
            }
            string[] key = keys[type];
            uint Keep(string name, uint value) => key.Contains(name) ? value : 0;
            return new ModulePosition(Keep("System", child.System), Keep("Rack", child.Rack), Keep("Layer", child.Layer),
                                      Keep("Board", child.Board), Keep("Slot", child.Slot), 0, type);
        }

        protected virtual uint GetVirtualDsNumber(string parentType, ModulePosition child) => 0;

        /// <summary>True when the description puts the module's type under the parent's and their key parts agree.</summary>
        protected virtual bool IsRealParent(ModulePosition parent, ModulePosition module)
        {
            if (!parentTypes.TryGetValue(module.ModuleType, out string type) || type != parent.ModuleType)
            {
                return false;
            }
            return keys[type].All(part => Part(parent, part) == Part(module, part));
        }

        private static uint Part(ModulePosition p, string name) =>
            name switch { "System" => p.System, "Rack" => p.Rack, "Layer" => p.Layer, "Board" => p.Board, "Slot" => p.Slot, _ => p.DSNumber };
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ModulePositionCompareAttribute : Attribute
    {
        public string Context { get; set; }
    }

    public static class ModulePositionCompareFactory
    {
        /// <summary>
        /// The loaded comparer registered for the context, or else the one registered for the
        /// device's application (RapidPro: PSSC, SmartHil: BDH); null when there is none.
        /// </summary>
        public static IModulePositionCompare GetComparer(string deviceName, string context) =>
            Find(context) ?? Find(deviceName == "RapidPro" ? "PSSC" : deviceName == "SmartHil" ? "BDH" : null);

        private static IModulePositionCompare Find(string context) =>
            context == null ? null : AssemblyLoader.CreateObjectHavingAttribute<IModulePositionCompare>(new ModulePositionCompareAttribute { Context = context });
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SerializerAttribute : Attribute
    {
        public SerializerAttribute() { }

        public SerializerAttribute(string value)
        {
            Serializer = value;
        }

        public string System { get; set; }
        public string Serializer { get; set; }
    }

    public interface IBoard : IHardwareObject { }

    public interface IConnector : IHardwareObject
    {
        ICollection<IConnectorPin> Pins { get; }
    }

    public interface IConnectorPin
    {
        IPinPosition Pin { get; }
    }

    public interface IDeserializer
    {
        ITopology Deserialize(string filename);
    }

    public interface IHardwareObject
    {
        string Name { get; }
        uint DSNumber { get; }
        ModulePosition ModulePosition { get; }
        INode Properties { get; }
        object ExistingBlock { get; }
        bool UpdateRequired { get; }
    }

    public interface IHWChannel
    {
        uint ChannelNo { get; }
        uint RelativeSlot { get; }
        object Parent { get; }
    }

    public interface IHWModule : IHardwareObject
    {
        IList<IHWChannel> Channels { get; }
        ICollection<IHWSignal> Signals { get; }
    }

    public interface IHWSignal : ISignal
    {
        string Type { get; }
        ISignal[] Connected { get; }
        object SignalPosition { get; }
    }

    public interface IHWSystemTreeItem
    {
        object ExistingBlock { get; }
    }

    public interface IInventoryInfo
    {
        object GetInventoryData(string key);
    }

    public interface IIONode : IHardwareObject
    {
        ICollection<IIOSignal> Signals { get; }
    }

    public interface IModuleConfiguration
    {
        IList<IChannelConfiguration> Channels { get; }
    }

    public interface IChannelConfiguration
    {
        string Name { get; }
    }

    public interface IModuleId
    {
        ModulePosition ModulePosition { get; }
    }

    public interface IModulePositionCompare
    {
        ModulePosition GetParent(IEnumerable<ModulePosition> modules, ModulePosition child);
        IList<ModulePosition> GetDirectSubelements(IEnumerable<ModulePosition> modules, ModulePosition parent);
    }

    public interface IMountingHWAccess
    {
        void ReadMountingParameters();
        void WriteMountingParameters();
    }

    public interface INode { }

    public interface IPinPosition
    {
        string Type { get; }
        uint PinNumber { get; }
        uint Layer { get; }
        uint Slot { get; }
    }

    public interface IRack : IHardwareObject { }

    public interface IRunTask
    {
        void Run(string taskName, IDictionary<string, object> parameters);
    }

    public interface ISignal
    {
        IPinPosition Pin { get; }
    }

    public interface IStructureItem : IModuleId { }

    public interface ITopology : IHardwareObject
    {
        string DeviceName { get; }
        bool Online { get; }
        object HardwareAccess { get; }
        void InitializeStructure();
        ICollection<IHardwareObject> GetElements(string elementType);
        IHardwareObject GetHWObject(ModulePosition position);
        void Save(string topologyFile);
    }

    public interface ITopologyGetter
    {
        ITopology HWTopology { get; }
    }
}

namespace torneTec.HostCoreServer.HWSystem.Frame.Builder
{
    /// <summary>Creates the framework objects of one topology as the hardware objects register.</summary>
    public interface ITopologyBuilder
    {
        void CreateTopology(string name, ModulePosition position);
        ITopology CreateTopology(string name);
        void SetSystemType(string systemType);
        void CreateRack(string name, ModulePosition position, INode data);
        void CreateBoard(string name, ModulePosition position, INode data, IDictionary<string, object> arguments);
        void CreateConnector(string name, ModulePosition position, INode data);
        void CreateIONode(string name, ModulePosition position, INode data);
        void CreateHWModule(string name, INode data, ModulePosition position, IDictionary<string, object> arguments);
    }
}

namespace torneTec.HostCoreServer.HWSystem.Frame.CN
{
    public interface IIOSignal
    {
        IPinPosition Pin { get; }
    }
}

namespace torneTec.HostCoreServer.HWSystem.Frame.Plugin
{
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string name, string system)
        {
            Name = name;
            System = system;
        }

        public string Name { get; }
        public string System { get; }
        public string Version { get; set; }
        public string PluginType { get; set; }
    }

    public interface IPluginInfoProvider { }
}
