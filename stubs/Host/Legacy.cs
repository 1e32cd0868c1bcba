// Stand-in for the host's older hardware-system API (torneTec.HostCoreServer.HWSystem and its
// Legacy, Plugin, Hardware, RapidProPlugin, Messages and Log parts): the tree interfaces that the
// plug-in implements, positions, and the adapters between the older API and the framework.
using System;
using System.Collections;
using System.Collections.Generic;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem
{
    public class HardwareRouting { }

    /// <summary>Inventory values of a module, as the layout gives them.</summary>
    public class HWModuleInitParameter
    {
        public object AnaChnlMap { get; set; }
        public object DigChnlMap { get; set; }
        public object IopChnlMap { get; set; }
        public object DigInMask { get; set; }
        public object SlotChanNo { get; set; }
        public object GenericFlags { get; set; }
        public object DiagInfoMask { get; set; }
        public object DigOutMask { get; set; }
    }

    public class HWSystemProgressEventArgs : EventArgs
    {
        public HWSystemProgressEventArgs(object progress, HWProgessType type)
        {
            Progress = progress;
            Type = type;
        }

        public object Progress { get; }
        public HWProgessType Type { get; }
    }

    /// <summary>Position of a hardware object in the older API.</summary>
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

        public override string ToString() => $"{ModuleType} {System}/{Rack}/{Layer}/{Board}/{Slot} DS{DSNumber}";
    }

    /// <summary>Position of a signal on a module or computation node; equal when all parts are equal.</summary>
    public class SignalPosition
    {
        public SignalPosition(uint unit, uint pinNumber, PortType portType)
        {
            Unit = unit;
            PinNumber = pinNumber;
            PortType = portType;
        }

        public uint Unit { get; }
        public uint PinNumber { get; }
        public PortType PortType { get; }

        public override bool Equals(object obj) =>
            obj is SignalPosition other && other.Unit == Unit && other.PinNumber == PinNumber && other.PortType == PortType;

        public override int GetHashCode() => HashCode.Combine(Unit, PinNumber, PortType);

        public override string ToString() => $"{PortType} {PinNumber}";
    }

    public delegate void HardwareProgressEventHandler(object progress, HWSystemProgressEventArgs args);

    public enum ConnectorPinType { CPT_UNKNOWN, CPT_SIGNAL, CPT_GROUND }

    public enum ConnectorType { air }

    public enum HWProgessType { Busy }

    /// <summary>The member names are the framework's pin-type strings.</summary>
    public enum PortType { BasePort, Analog, Digital, Connector }

    public enum ProcessorState { none, Running, Stopped }

    public interface IBoard
    {
        string BoardType { get; }
    }

    public interface ICNChannel { }
    public interface ICNComponent { }
    public interface ICNSignal { }
    public interface IComHWSystem { }
    public interface IComputationNode { }
    public interface IComTopology { }
    public interface IConnector : IHardwareObject { }
    public interface IConnectorPin
    {
        string Name { get; }
        string SignalName { get; }
        ConnectorPinType ConnectorPinType { get; }
        IPinPosition Pin { get; }
    }

    public interface IConnectorPort
    {
        IConnectorPin GetConnectorPin();
    }

    public interface IHardwareConfig { }

    /// <summary>A hardware object of the older API is also an item of the configuration tree.</summary>
    public interface IHardwareObject : ITreeItem
    {
        ModulePosition ModulePosition { get; }
    }

    public interface IHWChannel { }
    public interface IHwConfigurationComponent { }
    public interface IHWModule { }
    public interface IHWSignal { }
    public interface IHWSystem { }
    public interface IHWSystemComEventSource { }

    public interface IMigrate
    {
        object ImportTopology(string filename);
    }

    public interface IModuleBlock : IBlock, ISubBlock { }

    public interface IModuleChannel : ISubBlock, IChannel
    {
        uint ChannelNo { get; }
    }

    public interface IModulePort
    {
        IHWSignal[] GetHWSignals();
    }
    public interface IMountingParamters { }
    public interface IRack { }

    public interface ITopology
    {
        ICollection<IHardwareObject> GetElements(string elementType);
    }
}

namespace torneTec.HostCoreServer.HWSystem.Legacy
{
    /// <summary>Shows a framework block through the older block interface.</summary>
    public class ModuleBlockWrapper : IBlock
    {
        private readonly IBlock block;

        public ModuleBlockWrapper(object frameBlock)
        {
            block = (IBlock)frameBlock;
        }

        public ITreeItem TreeItem => block.TreeItem;
        public BlockState BlockState => block.BlockState;
        public IConsistentNode ConfigData => block.ConfigData;
        public ICollection InnerPorts => block.InnerPorts;
        public ICollection OuterPorts => block.OuterPorts;
        public ICollection SubBlocks => block.SubBlocks;
    }

    public static class ModulePositionWrapper
    {
        public static Frame.ModulePosition Convert(HWSystem.ModulePosition p) =>
            p == null ? null : new Frame.ModulePosition(p.System, p.Rack, p.Layer, p.Board, p.Slot, p.DSNumber, p.ModuleType);

        public static HWSystem.ModulePosition Convert(Frame.ModulePosition p) =>
            p == null ? null : new HWSystem.ModulePosition(p.System, p.Rack, p.Layer, p.Board, p.Slot, p.DSNumber, p.ModuleType);
    }

    /// <summary>A framework signal position (a pin position) as an older signal position.</summary>
    public class SignalPositionWrapper : SignalPosition
    {
        public SignalPositionWrapper(object frameSignalPosition)
            : base(0, ((IPinPosition)frameSignalPosition).PinNumber, PortTypeOf((IPinPosition)frameSignalPosition))
        {
        }

        private static PortType PortTypeOf(IPinPosition pin) =>
            string.IsNullOrEmpty(pin.Type) ? PortType.BasePort : (PortType)Enum.Parse(typeof(PortType), pin.Type);
    }
}

namespace torneTec.HostCoreServer.HWSystem.Plugin
{
    public interface IDevicePlugin { }
    public interface IHWModulePlugin { }
    public interface IPinPosition { }
    public interface IVersionCompare { }
}

namespace torneTec.HostCoreServer.HWSystem.Hardware
{
    public interface IHWSystemTreeItem { }
}

namespace torneTec.HostCoreServer.HWSystem.RapidProPlugin
{
    /// <summary>A RapidPro position that also tells whether the module is a single unit.</summary>
    public class RapidProPosition : Frame.ModulePosition
    {
        public RapidProPosition(uint system, uint rack, uint layer, uint board, uint slot, uint dsNumber, string moduleType, bool isSingleUnit)
            : base(system, rack, layer, board, slot, dsNumber, moduleType)
        {
            IsSingleUnit = isSingleUnit;
        }

        public bool IsSingleUnit { get; }
    }

    public interface IRapidProHardwareAccess
    {
        ProcessorState ReadProcessorMode();
    }
}

namespace torneTec.HostCoreServer.HWSystem.Messages
{
    /// <summary>A comparison message: a code and the texts it names.</summary>
    public class BaseMessage
    {
        protected BaseMessage(int messageCode, string moduleName, params object[] parameters)
        {
            MessageCode = messageCode;
            ModuleName = moduleName;
            Parameters = parameters;
        }

        public int MainModuleNumber { get; }
        public int MessageCode { get; }
        public string ModuleName { get; }
        public int SubModuleNumber { get; }
        public ICollection Parameters { get; }
    }

    public class ModuleMissing : BaseMessage
    {
        public ModuleMissing(string moduleName, string layer, string slot) : base(1, moduleName, moduleName, layer, slot) { }
    }

    public class ParameterChanged : BaseMessage
    {
        public ParameterChanged() : base(2, null) { }
    }

    public class MountingMissing : BaseMessage
    {
        public MountingMissing(string name) : base(3, null, name) { }
    }

    public class NewMounting : BaseMessage
    {
        public NewMounting(string name) : base(4, null, name) { }
    }

    public class MountingChanged : BaseMessage
    {
        public MountingChanged(string name, string oldValue, string newValue) : base(5, null, name, oldValue, newValue) { }
    }
}

namespace torneTec.HostCoreServer.HWSystem.Log
{
    public interface ILogger
    {
        void Debug(string message);
        void Warn(string message);
    }

    /// <summary>Loggers that write to the trace listeners, with the type's name in front.</summary>
    public static class LoggerFactory
    {
        public static ILogger GetLogger(Type type) => new TraceLogger(type.Name);

        private class TraceLogger : ILogger
        {
            private readonly string name;

            public TraceLogger(string name)
            {
                this.name = name;
            }

            public void Debug(string message) => System.Diagnostics.Trace.WriteLine(message, name);
            public void Warn(string message) => System.Diagnostics.Trace.TraceWarning(name + ": " + message);
        }
    }
}

namespace torneTec.HostCoreServer.HWSystem.Builder.TopologyEditing
{
    /// <summary>The host's topology editor for SmartHil systems; this stand-in only holds the specification.</summary>
    public class SmartHilSystemBuilder : global::torneTec.HostCoreServer.TopologyEditing.ITopologyBuilder
    {
        public SmartHilSystemBuilder(Configuration.HWSystemSpecification specification)
        {
            Specification = specification;
        }

        public Configuration.HWSystemSpecification Specification { get; }
    }
}

namespace torneTec.HostCoreServer.TopologyEditing
{
    public interface ITopologyBuilder { }
}

namespace torneTec.HostCoreServer.ApplicationID
{
    public enum ApplicationTypes { Pssc, Bdh }
}

namespace torneTec.HostCoreServer.Plugins
{
    public interface ICfgDeskPlugin { }
    public interface ICfgDeskPluginType { }
    public interface IPluginProvider { }
}

namespace torneTec.HostCoreServer.DataStoring
{
    /// <summary>A part of the project storage: a folder that holds its files.</summary>
    public interface IStoragePart
    {
        string Folder { get; }
    }

    /// <summary>A write transaction on a storage part.</summary>
    public interface ITransactionToken
    {
        IStoragePart Part { get; }
    }
}

namespace torneTec.HostCoreServer.DeviceListProvider
{
    public interface ICommonDeviceHandle
    {
        object Inventory { get; }
        IDeviceLinkInfo LinkInfo { get; }
    }

    public interface IDeviceHandle { }
    public interface IDeviceLinkInfo { }
    public interface IHardwareItem { }

    public interface IHWTopology
    {
        ICommonDeviceHandle DeviceHandle { get; }
    }
}

namespace torneTec.HostCoreServer.DeviceListProvider.ComAccess
{
    public interface IHardwareItem { }
}

namespace torneTec.HostCoreServer.HWSystem.Configuration.Interfaces
{
    public interface IConfigurationGetter { }

    public interface IHardwareComponent
    {
        IHardwareTopology Topology { get; }
    }

    public interface IHardwareSystem { }

    public interface IHardwareTopology
    {
        DeviceListProvider.IDeviceLinkInfo DeviceLink { get; }
        string SystemName { get; }
    }

    public interface ITopologySetter { }
}

namespace torneTec.HostCoreServer.HWSystem.Configuration.Interfaces.ComAccess
{
    /// <summary>Ordered from most to least compatible: a larger value is a worse rating.</summary>
    public enum HWTCompatibility { Compatible, Compatible_Except_BasicHwData_or_HwOptions, DataMismatch, Incompatible }

    public interface IApplicationCompare { }

    public interface ISmartHilCompare
    {
        bool CheckCompatibility(ISystemConfigurationComponent treeRoot, DeviceListProvider.ComAccess.IHardwareItem topology, IComparisonManager manager);
    }

    public interface ITopologyApplicationCompare { }
    public interface ITopologyEqualCompare { }
    public interface ITopologySetter { }
}
