// Stand-in for the host's system-configuration interfaces (torneTec.HostCoreServer.SystemConfiguration):
// the configuration tree, blocks, ports, events and the comparison manager that the plug-in talks to,
// and the host's SmartHil compatibility check.
using System;
using System.Collections;
using System.Collections.Generic;

namespace torneTec.HostCoreServer.SystemConfiguration
{
    public class BlockChangedEventArgs : EventArgs
    {
        public BlockChangedEventArgs(ISubBlock block, object blockModifications)
        {
            Block = block;
            BlockModifications = blockModifications;
        }

        public ISubBlock Block { get; }
        public object BlockModifications { get; }
    }

    public class BlocksMovedEventArgs : EventArgs { }

    public class CNCorrectionInfo { }

    /// <summary>Base of the attributes that mark installed plug-ins.</summary>
    public class PluginAttribute : Attribute
    {
        public PluginAttribute(string description, int order)
        {
            Description = description;
            Order = order;
        }

        public string Description { get; }
        public int Order { get; }
    }

    public class TreesChangedEventArgs : EventArgs
    {
        private readonly IDictionary<ITreeItem, TreeModification> modifiedTrees;

        public TreesChangedEventArgs(ISystemConfigurationComponent source, IDictionary<ITreeItem, TreeModification> modifiedTrees)
        {
            Source = source;
            this.modifiedTrees = modifiedTrees;
        }

        public ISystemConfigurationComponent Source { get; }
        public ICollection<ITreeItem> ModifiedTrees => modifiedTrees.Keys;
        public TreeModification GetModificationType(ITreeItem tree) => modifiedTrees[tree];
    }

    public delegate void CheckCompatibiltyDelegate();

    public delegate void CompatibilityChecker();

    [Flags]
    public enum BlockState { Existing = 1, Active = 2, Invalid = 4 }

    public enum BlockType { }

    public enum ComponentType { CT_None, CPU, undefined }

    public enum ConfigurationStatus { }

    public enum ItemState { ISTATE_None, nS, NotAvailable, Free }

    public enum PortDirection { All }

    public enum PortState { Configured }

    public enum SignalDirection { }

    public enum TreeModification { Added, Removed }

    public interface IAdapterPlugin
    {
        void OnConfigurationStatusChanged(ConfigurationStatus status);
    }

    public interface IArrangement { }

    public interface IBlock
    {
        ITreeItem TreeItem { get; }
        BlockState BlockState { get; }
        IConsistentNode ConfigData { get; }
        ICollection InnerPorts { get; }
        ICollection OuterPorts { get; }
        ICollection SubBlocks { get; }
    }

    public interface IChannel
    {
        bool IsUsed { get; set; }
    }

    public interface IComparisonManager
    {
        void OpenComponent(ISystemConfigurationComponent component, string name, int number1, int number2);
        void CloseComponent(ISystemConfigurationComponent component);
        void OpenMissing(IBlock block);
        void CloseMissing(IBlock block);
        void AddMessage(IMessageParameters message);
    }

    public interface ICoreMessageContainer { }

    public interface ICorePort : IPort
    {
        SignalDirection Direction { get; }
        string Name { get; }
        string OwnType { get; }
        IConsistentNode Properties { get; }
        int Width { get; }
        string GetId();
    }

    public interface ICoreSerialize { }

    /// <summary>A node of the host's project file: named values and child nodes.</summary>
    public interface ICoreSerializeNode
    {
        string Name { get; }
        IDictionary<string, string> Values { get; }
        IList<ICoreSerializeNode> Children { get; }
        ICoreSerializeNode AddChild(string name);
    }

    public interface ICoreSignalChainBuilder { }
    public interface ICoreSystemConfigurationComponent { }
    public interface IDataTransferType { }
    public interface IDefaultConfiguration { }
    public interface IHWConfigCollection : IEnumerable { }
    public interface ILink { }

    public interface IMessageParameters
    {
        int MessageCode { get; }
        ICollection Parameters { get; }
    }

    public interface IPin { }

    public interface IPort
    {
        ISubBlock Parent { get; }
    }

    public interface ISignalChainElement { }

    public interface ISubBlock
    {
        ISubBlock ParentBlock { get; }
        ICollection SubBlocks { get; }
    }

    /// <summary>The system configuration that the host hands to a component.</summary>
    public interface ISystemConfiguration
    {
        /// <summary>The application the configuration is made for, "PSSC" or "BDH".</summary>
        string ApplicationType { get; }
    }

    public interface ISystemConfigurationComponent
    {
        IList TreeRoots { get; }
    }

    public interface ITopologyComponent { }

    public interface ITreeItem
    {
        string Name { get; }
        ITreeItem Parent { get; }
        IConsistentNode Properties { get; }
        IList ExistingBlocks { get; }
        ICollection SubTreeItems { get; }
    }

    public interface ITreeItemCompare { }

    public struct LayoutStruct { }
}

namespace torneTec.HostCoreServer.HWSystem.CompatibilityCheck.SystemConfiguration
{
    using global::torneTec.HostCoreServer.HWSystem.Frame;
    using global::torneTec.HostCoreServer.SystemConfiguration;

    /// <summary>
    /// The host's check for SmartHil systems: a configuration fits a topology when every hardware
    /// object of the configured topology has a hardware object at the same position in it.
    /// </summary>
    public class CompatibilityCheck
    {
        public bool CheckCompatibility(ISystemConfigurationComponent treeRoot, IComparisonManager manager, ITopology topology)
        {
            ITopology configured = treeRoot.TreeRoots.Count > 0 ? (treeRoot.TreeRoots[0] as ITopologyGetter)?.HWTopology : null;
            if (configured == null || topology == null)
            {
                return false;
            }

            foreach (IHardwareObject element in configured.GetElements(null))
            {
                if (topology.GetHWObject(element.ModulePosition) == null)
                {
                    return false;
                }
            }

            return true;
        }

        public bool CheckCompatibility(ISystemConfigurationComponent component, ITreeItem treeRoot, IComparisonManager manager) =>
            CheckCompatibility(component, manager, (treeRoot as ITopologyGetter)?.HWTopology);
    }
}
