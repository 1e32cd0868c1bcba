// Stand-in for the host's hardware-system specification (torneTec.HostCoreServer.HWSystem.Configuration):
// it holds the topology, the StructureItem tree built from it, and the configuration: a block per
// module with a channel per module channel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.HostCoreServer.DataStoring;
using torneTec.HostCoreServer.Host;
using torneTec.HostCoreServer.HWSystem.DataStorage;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Frame.Objects;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem.Configuration
{
    public class HWSystemSpecification : IEnumerable
    {
        private const string TopologyPart = "Topology.json";
        private readonly ISystemConfiguration parent;
        private readonly List<BlockWrapper> blocks = new List<BlockWrapper>();
        private readonly Dictionary<Frame.ModulePosition, StructureItem> items = new Dictionary<Frame.ModulePosition, StructureItem>();
        private StructureItem root;

        public HWSystemSpecification(ISystemConfiguration parent)
        {
            this.parent = parent;
        }

        public event EventHandler<TreesChangedEventArgs> TreesChanged;
        public event EventHandler<BlockChangedEventArgs> BlockChanged;
        public event EventHandler<HardwareBusyEventArgs> Progress;
        public event EventHandler TopologyModified;

        /// <summary>The application of the system configuration, "PSSC" or "BDH".</summary>
        public string ApplicationType => parent?.ApplicationType;
        public string Filename { get; set; }
        public Frame.ITopology Topology { get; private set; }

        public ITreeItem TreeRoot
        {
            get => root;
            set => SetTopology((value as ITopologyGetter)?.HWTopology);
        }

        /// <summary>Takes the topology, builds its tree and default configuration, and reports the changed trees.</summary>
        public void SetTopology(Frame.ITopology topology)
        {
            var trees = new Dictionary<ITreeItem, TreeModification>();
            if (root != null)
            {
                trees.Add(root, TreeModification.Removed);
            }
            Topology = topology;
            BuildTree();
            if (root != null)
            {
                trees.Add(root, TreeModification.Added);
            }
            if (trees.Count > 0)
            {
                TreesChanged?.Invoke(this, new TreesChangedEventArgs(null, trees));
            }
        }

        /// <summary>
        /// The root is the topology; each hardware object sits under the parent, or dummy parent, that
        /// the position comparer of the device and application gives, or else under the root. A dummy
        /// with DS number 0 stands for the item at the same place, where there is one.
        /// </summary>
        private void BuildTree()
        {
            items.Clear();
            root = null;
            if (Topology != null)
            {
                Topology.InitializeStructure();
                var hardware = Topology.GetElements(null).ToDictionary(e => e.ModulePosition);
                var positions = hardware.Keys.Append(Topology.ModulePosition).ToList();
                var comparer = ModulePositionCompareFactory.GetComparer(Topology.DeviceName, ApplicationType) as ModulePositionCompare;
                root = new TopologyWrapper(this, Topology);
                items.Add(Topology.ModulePosition, root);
                foreach (var element in hardware)
                {
                    items.Add(element.Key, new StructureItem(element.Key, element.Value));
                }

                void Attach(StructureItem item)
                {
                    Frame.ModulePosition position = comparer?.GetParentOrDummy(positions, item.ModulePosition);
                    StructureItem parent = position == null ? root : items.Values.FirstOrDefault(i =>
                        i.ModulePosition.Equals(position) || position.DSNumber == 0 && i.ModulePosition.SamePlace(position));
                    if (parent == null)
                    {
                        parent = new StructureItem(position, null);
                        items.Add(position, parent);
                        Attach(parent);
                    }
                    parent.Add(item);
                }

                foreach (Frame.ModulePosition position in hardware.Keys)
                {
                    Attach(items[position]);
                }
            }
            CreateDefaultConfiguration();
        }

        /// <summary>A new block for every module, with no channel used.</summary>
        public void CreateDefaultConfiguration()
        {
            blocks.Clear();
            foreach (StructureItem item in items.Values)
            {
                item.ExistingBlocks.Clear();
                if (item.Hardware is Frame.IHWModule module)
                {
                    var block = new BlockWrapper(this, item, module);
                    blocks.Add(block);
                    item.ExistingBlocks.Add(block);
                    ((FrameObject)module).ExistingBlock = block;
                }
            }
        }

        public ConfigElement GetConfigElement(Frame.ModulePosition position)
        {
            BlockWrapper block = blocks.FirstOrDefault(b => b.ModulePosition.Equals(position));
            return block == null ? null : new ConfigElement(block);
        }

        public IEnumerator GetEnumerator() => blocks.GetEnumerator();

        /// <summary>This stand-in has no pins.</summary>
        public IPin GetPin(string id) => null;

        public object GetTreeItem(Frame.ModulePosition position) => items.GetValueOrDefault(position);

        public Frame.ITopology LoadTopology(string topologyFile) => TopologyFile.Read(topologyFile);

        /// <summary>Takes the topology kept in the project storage; a loaded topology is reported as modified.</summary>
        public void LoadTopology(IStoragePart context)
        {
            SetTopology(TopologyFile.Read(Path.Combine(context.Folder, TopologyPart)));
            if (Topology != null)
            {
                TopologyModified?.Invoke(this, EventArgs.Empty);
            }
        }

        public void SaveTopology(ITransactionToken transactionToken) => Topology.Save(Path.Combine(transactionToken.Part.Folder, TopologyPart));

        /// <summary>Takes the used channels of each stored block whose module is in the topology.</summary>
        public void Read(ICoreSerializeNode node)
        {
            foreach (ICoreSerializeNode child in node.Children.Where(c => c.Name == "Block"))
            {
                BlockWrapper block = blocks.FirstOrDefault(b => b.ModulePosition.ToString() == child.Values["Position"]);
                if (block != null)
                {
                    var used = child.Values["Used"].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(uint.Parse).ToList();
                    foreach (ModuleChannelWrapper channel in block.SubBlocks)
                    {
                        channel.IsUsed = used.Contains(channel.Channel.ChannelNo);
                    }
                }
            }
        }

        public void Write(ICoreSerializeNode node)
        {
            foreach (BlockWrapper block in blocks)
            {
                ICoreSerializeNode child = node.AddChild("Block");
                child.Values["Position"] = block.ModulePosition.ToString();
                child.Values["Used"] = string.Join(",", block.UsedChannels);
            }
        }

        public void ReadConfiguration() => RunOnAll("Read.Configuration");

        public void WriteConfiguration() => RunOnAll("Write.Configuration");

        private void RunOnAll(string task)
        {
            foreach (BlockWrapper block in blocks)
            {
                block.Run(task, new Dictionary<string, object> { ["HardwareAccess"] = Topology.HardwareAccess });
            }
        }

        internal void OnBlockChanged(BlockWrapper block, object modification) => BlockChanged?.Invoke(this, new BlockChangedEventArgs(block, modification));

        internal void OnProgress(object progress) => Progress?.Invoke(this, new HardwareBusyEventArgs(progress));
    }

    public class StructureItem : ITreeItem, IStructureItem
    {
        private readonly List<IStructureItem> subItems = new List<IStructureItem>();

        internal StructureItem(Frame.ModulePosition position, Frame.IHardwareObject hardware)
        {
            ModulePosition = position;
            Hardware = hardware;
        }

        /// <summary>The hardware object at the position; null for a dummy item.</summary>
        public Frame.IHardwareObject Hardware { get; }
        public ComponentType Component => ComponentType.CT_None;
        public IDictionary<string, IConsistentElement> Contexts { get; } = new Dictionary<string, IConsistentElement>();
        public string DisplayContext => TreeItemType;
        public IList ExistingBlocks { get; } = new ArrayList();
        public string InternalName => ModulePosition.ToString();
        public bool IsConfigurable => ExistingBlocks.Count > 0;
        public IEnumerable<LayoutStruct> Layouts => new LayoutStruct[0];
        public Frame.ModulePosition ModulePosition { get; }
        public string Name => Hardware?.Name ?? ModulePosition.ModuleType;
        public ITreeItem Parent { get; private set; }
        public string PreSelectionId => null;
        public IConsistentNode Properties => (Hardware?.Properties as IDataModelNode)?.ConsistentNode;
        public IList<IStructureItem> SubItems => subItems;
        public ICollection SubTreeItems => subItems;
        public string TreeItemType => ModulePosition.ModuleType;

        public bool CanConfigure(object selectedItem) => IsConfigurable;
        public bool IsBlockCreatable() => false;
        public void OnConfigurationStatusChanged(ConfigurationStatus status) { }
        public void OnPropertyHide(IWorkingValue workingValue) { }
        public void OnPropertyShow(IWorkingValue workingValue) { }

        internal void Add(StructureItem child)
        {
            child.Parent = this;
            subItems.Add(child);
        }

        public override string ToString() => Name;
    }

    /// <summary>The root item of a topology.</summary>
    public class TopologyWrapper : StructureItem, ITopologyGetter
    {
        internal TopologyWrapper(HWSystemSpecification application, Frame.ITopology topology)
            : base(topology.ModulePosition, topology)
        {
            Application = application;
        }

        public HWSystemSpecification Application { get; }
        public Frame.ITopology HWTopology => Application.Topology;
    }

    /// <summary>The configuration block of a module; it runs the Read.Configuration and Write.Configuration tasks against the device.</summary>
    public class BlockWrapper : IBlock, ISubBlock, IModuleConfiguration, IRunTask
    {
        private readonly List<ModuleChannelWrapper> channels;
        private readonly StructureItem item;

        internal BlockWrapper(HWSystemSpecification specification, StructureItem item, Frame.IHWModule module)
        {
            Specification = specification;
            this.item = item;
            channels = module.Channels.Select(c => new ModuleChannelWrapper(this, c)).ToList();
        }

        internal HWSystemSpecification Specification { get; }
        internal IEnumerable<uint> UsedChannels => channels.Where(c => c.IsUsed).Select(c => c.Channel.ChannelNo);
        public Frame.ModulePosition ModulePosition => item.ModulePosition;
        public string Name => item.Name;
        public ITreeItem TreeItem => item;
        public BlockState BlockState => BlockState.Existing | BlockState.Active;
        public IConsistentNode ConfigData { get; } = new ConsistentNode("Configuration");
        public ICollection InnerPorts => channels.SelectMany(c => c.InnerPorts.Cast<ModulePortWrapper>()).ToList();
        public ICollection OuterPorts => channels.SelectMany(c => c.OuterPorts.Cast<ModulePortWrapper>()).ToList();
        public ICollection SubBlocks => channels;
        public ISubBlock ParentBlock => null;
        public IList<IChannelConfiguration> Channels => channels.ToList<IChannelConfiguration>();

        /// <summary>Reads the used channels from the device in "HardwareAccess", or writes them to it.</summary>
        public void Run(string taskName, IDictionary<string, object> parameters)
        {
            var device = (RapidProDevice)parameters["HardwareAccess"];
            Specification.OnProgress(0);
            switch (taskName)
            {
                case "Read.Configuration":
                    uint[] used = device.Configurations.TryGetValue(ModulePosition, out uint[] stored) ? stored : new uint[0];
                    foreach (ModuleChannelWrapper channel in channels)
                    {
                        channel.IsUsed = used.Contains(channel.Channel.ChannelNo);
                    }
                    break;
                case "Write.Configuration":
                    device.Configurations[ModulePosition] = UsedChannels.ToArray();
                    break;
                default:
                    throw new NotSupportedException(taskName);
            }
            Specification.OnProgress(100);
        }
    }

    /// <summary>A channel of a module block; the host's channels are sub-blocks of their block.</summary>
    public class ModuleChannelWrapper : IChannel, IChannelConfiguration, ISubBlock
    {
        private readonly BlockWrapper block;
        private bool used;

        internal ModuleChannelWrapper(BlockWrapper block, Frame.IHWChannel channel)
        {
            this.block = block;
            Channel = channel;
        }

        public Frame.IHWChannel Channel { get; }
        public IConsistentNode ConfigData { get; } = new ConsistentNode("Configuration");

        /// <summary>A port for each Analog or Digital signal of the channel.</summary>
        public ICollection InnerPorts => Ports(s => s.Type != "Connector");

        /// <summary>A port for each Connector signal of the channel.</summary>
        public ICollection OuterPorts => Ports(s => s.Type == "Connector");
        public bool IsConfigurable => true;
        public bool IsDeletable => false;
        public string Name => "Channel " + Channel.ChannelNo;
        public ISubBlock ParentBlock => block;
        public ICollection SubBlocks => Array.Empty<ISubBlock>();

        /// <summary>A change is reported as a change of the block.</summary>
        public bool IsUsed
        {
            get => used;
            set
            {
                if (used != value)
                {
                    used = value;
                    block.Specification.OnBlockChanged(block, this);
                }
            }
        }

        public bool CanConfigure(object selectedItem) => IsConfigurable;

        private ICollection Ports(Func<FrameSignal, bool> kind) =>
            ((FrameChannel)Channel).Signals.Where(kind).Select(s => new ModulePortWrapper(s.Pin, block, $"{s.Type} {s.Pin.PinNumber}")).ToList();
    }

    /// <summary>A port of a module channel: the position of one of its signals.</summary>
    public class ModulePortWrapper : ICorePort
    {
        internal ModulePortWrapper(IPinPosition position, ISubBlock parent, string name)
        {
            Position = position;
            Parent = parent;
            Name = name;
        }

        public object Position { get; }
        public ISubBlock Parent { get; }
        public SignalDirection Direction => default;
        public string Name { get; }
        public string OwnType => ((IPinPosition)Position).Type;
        public IConsistentNode Properties => null;
        public int Width => 1;
        public string GetId() => Name;
    }

    public class ConfigElement
    {
        public ConfigElement(object block)
        {
            Block = block;
        }

        public object Block { get; }
    }
}
