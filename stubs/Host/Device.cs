// Stand-in for the host parts that hand things to the plug-in: the device with its hardware
// access, the device list's items and handles, the system configuration, the project storage and
// the project file's serialize nodes.
using System.Collections.Generic;
using torneTec.HostCoreServer.DataStoring;
using torneTec.HostCoreServer.DeviceListProvider;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.RapidProPlugin;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.Host
{
    /// <summary>The device: the values its processor and modules hold.</summary>
    public class RapidProDevice : IRapidProHardwareAccess
    {
        public HWSystem.ProcessorState ProcessorMode { get; set; }

        /// <summary>Mounting parameters by module position.</summary>
        public IDictionary<ModulePosition, IDictionary<string, object>> MountingParameters { get; } = new Dictionary<ModulePosition, IDictionary<string, object>>();

        /// <summary>The numbers of the used channels that each module is configured with.</summary>
        public IDictionary<ModulePosition, uint[]> Configurations { get; } = new Dictionary<ModulePosition, uint[]>();

        public HWSystem.ProcessorState ReadProcessorMode() => ProcessorMode;
    }

    public class DeviceHandle : ICommonDeviceHandle
    {
        public DeviceHandle(object inventory)
        {
            Inventory = inventory;
        }

        public object Inventory { get; }
        public IDeviceLinkInfo LinkInfo => null;
    }

    /// <summary>An item of the device list: a detected topology and the handle of its device.</summary>
    public class DeviceListItem : IHardwareItem, DeviceListProvider.ComAccess.IHardwareItem, IHWTopology, ITopologyGetter
    {
        public DeviceListItem(ITopology topology)
        {
            HWTopology = topology;
            DeviceHandle = new DeviceHandle(topology);
        }

        public ITopology HWTopology { get; }
        public ICommonDeviceHandle DeviceHandle { get; }
    }

    public class HostSystemConfiguration : ISystemConfiguration
    {
        public HostSystemConfiguration(string applicationType)
        {
            ApplicationType = applicationType;
        }

        public string ApplicationType { get; }
    }

    /// <summary>The project storage: a folder; a transaction writes into the same folder.</summary>
    public class ProjectStorage : IStoragePart, ITransactionToken
    {
        public ProjectStorage(string folder)
        {
            Folder = folder;
        }

        public string Folder { get; }
        public IStoragePart Part => this;
    }

    public class CoreSerializeNode : ICoreSerializeNode
    {
        public CoreSerializeNode(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public IDictionary<string, string> Values { get; } = new Dictionary<string, string>();
        public IList<ICoreSerializeNode> Children { get; } = new List<ICoreSerializeNode>();

        public ICoreSerializeNode AddChild(string name)
        {
            var child = new CoreSerializeNode(name);
            Children.Add(child);
            return child;
        }
    }
}
