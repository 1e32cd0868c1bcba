using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using torneTec.HostCoreServer.AssemblyLoad;
using torneTec.HostCoreServer.DataStoring;
using torneTec.HostCoreServer.DeviceListProvider;
using torneTec.HostCoreServer.HWSystem.Builder.TopologyEditing;
using torneTec.HostCoreServer.HWSystem.Configuration;
using torneTec.HostCoreServer.HWSystem.Configuration.Interfaces;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.PSSC;
using torneTec.HostCoreServer.HWSystem.PSSC.HWConfig;
using torneTec.HostCoreServer.HWSystem.PSSC.Plugin;
using torneTec.HostCoreServer.HWSystem.Log;
using torneTec.HostCoreServer.SystemConfiguration;
using torneTec.HostCoreServer.TopologyEditing;
using LegacyBlockChangedEventArgs = torneTec.HostCoreServer.SystemConfiguration.BlockChangedEventArgs;
using LegacyTreesChangedEventArgs = torneTec.HostCoreServer.SystemConfiguration.TreesChangedEventArgs;
using PluginAttribute = torneTec.HostCoreServer.SystemConfiguration.PluginAttribute;

namespace torneTec.HostCoreServer.HWSystem
{
    /// <summary>
    /// Class that wraps the <see cref="HWSystemSpecification"/> for tree interaction
    /// </summary>
    [Serializable]
    [SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1502:ElementMustNotBeOnSingleLine", Justification = "Reviewed.")]
    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(IHWSystemComEventSource))]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(ISystemConfigurationComponent))]
    public class HWSysSpec : IHWSystem, ICoreSystemConfigurationComponent, ISystemConfigurationComponent, ITopologyComponent, IHardwareConfig, IComHWSystem, ICoreSerialize, IDefaultConfiguration, Configuration.Interfaces.ITopologySetter, Configuration.Interfaces.ComAccess.ITopologySetter, Configuration.Interfaces.IHardwareComponent, Configuration.Interfaces.IHardwareSystem, IHwConfigurationComponent, Configuration.Interfaces.IConfigurationGetter
    {
        private readonly HWSystemSpecification systemSpecification;
        private readonly ILogger logger = LoggerFactory.GetLogger(typeof(HWSysSpec));

        /// <summary>
        /// Topology of the System
        /// </summary>
        private PSSCTopology topology;

        /// <summary>
        /// Builder instance for topology editing.
        /// </summary>
        private ITopologyBuilder topologyBuilder;

        internal readonly DecoratorFactory decorators;

        #region constructor

        /// <summary>
        /// force the user of the system to use the constructor with one parameter by deleting the default constructor
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="comps">The collection of comps.</param>
        public HWSysSpec(ISystemConfiguration parent, IDictionary<string, ICoreSystemConfigurationComponent> comps)
            : this(parent)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HWSysSpec"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public HWSysSpec(ISystemConfiguration parent)
        {
            // The wrapped specification is created once and owned by this instance; every property
            // and method delegates to it.
            systemSpecification = new HWSystemSpecification(parent);

            // The handlers are attached before the decorators exist, so they must not run during
            // construction.
            systemSpecification.TreesChanged += systemSpecification_TreesChanged;
            systemSpecification.BlockChanged += systemSpecification_BlockChanged;
            systemSpecification.Progress += systemSpecification_Progress;
            systemSpecification.TopologyModified += systemSpecification_TopologyModified;

            // Decorators wrap StructureItem nodes so TreeRoot and BlockChanged hand out the same
            // decorated objects.
            decorators = new DecoratorFactory(this);
        }

        #endregion

        #region events

        /// <summary>
        /// Occurs if a <see cref="IConsistenceChecker">compatibility checker</see> has been called.
        /// </summary>
        public event CompatibilityChecker CompatibilityChecked;

        /// <summary>
        /// Occurs if a <see cref="IBlock"/> has changed.
        /// </summary>
        public event EventHandler<LegacyBlockChangedEventArgs> ConfigurationChanged;

        /// <summary>
        /// Occurs if the <see cref="IConsistenceChecker"/> has to be called by a 'foreign' component.
        /// </summary>
        public event CheckCompatibiltyDelegate OnCompatibilityCheck;

        /// <summary>
        /// Occurs if the hardware is busy.
        /// </summary>
        public event HardwareProgressEventHandler Progress;

        /// <summary>
        /// Occurs after item has been deleted/added to tree.
        /// </summary>
        public event EventHandler<LegacyTreesChangedEventArgs> TopologyChanged;

        #endregion events

        #region properties

        /// <summary>
        /// Returns the channel of the system component.
        /// </summary>
        public ICollection<IChannel> AllChannels
        {
            get
            {
                // A new snapshot is built on every access by walking the whole tree; later tree
                // changes are not reflected in a copy already returned.
                return new List<IChannel>(GetChannelEnumerator(TreeRoot)).AsReadOnly();
            }
        }

        /// <summary>
        /// Gets or sets the analog routing.
        /// </summary>
        /// <value>The analog routing.</value>
        public IList<HardwareRouting> AnalogRouting
        {
            get
            {
                return null;
            }

            set
            {
            }
        }

        /// <summary>
        /// Gets the type of the component.
        /// </summary>
        public ComponentType ComponentType
        {
            get
            {
                return ComponentType.CPU;
            }
        }

        /// <summary>
        /// Gets DeviceContext.DeviceType
        /// </summary>
        public int DeviceType
        {
            // Fixed device type value reported for this component.
            get { return 44; }
        }

        /// <summary>
        /// Gets or sets the digital routing.
        /// </summary>
        /// <value>The digital routing.</value>
        public IList<HardwareRouting> DigitalRouting
        {
            get
            {
                return null;
            }

            set
            {
            }
        }

        /// <summary>
        /// Gets the pin of the given ID.
        /// </summary>
        /// <param name="id">The id of the <see cref="IPin"/></param>
        /// <returns>The <see cref="IPin"/>.</returns>
        public IPin GetPin(string id)
        {
            return systemSpecification.GetPin(id);
        }

        /// <summary>
        /// Gets or sets the filename of the system specification.
        /// </summary>
        public string Filename
        {
            get
            {
                return systemSpecification.Filename;
            }

            set
            {
                systemSpecification.Filename = value;
            }
        }

        /// <summary>
        /// Gets the system specification instance.
        /// </summary>
        public HWSystemSpecification Get
        {
            get
            {
                return systemSpecification;
            }
        }

        /// <summary>
        /// Gets the legacy hardware config item for plugins without nodes
        /// </summary>
        public IHWConfigCollection HWConfig
        {
            get
            {
                return new LegacyHWConfigCollection(systemSpecification, this);
            }
        }

        /// <summary>
        /// Gets the <see cref="ILogger"/>.
        /// </summary>
        public ILogger Logger
        {
            get
            {
                return logger;
            }
        }

        /// <summary>
        /// Gets htf file to migrate.
        /// </summary>
        /// <value>The filename of htf file that is to be migrated.</value>
        public string MigrateHtfFile
        {
            get
            {
                //// The plugin does not support migration.
                return null;
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get
            {
                return "HWSystem";
            }
        }

        /// <summary>
        /// Returns a builder object for specifying the possible building block paths.
        /// </summary>
        public ICoreSignalChainBuilder SignalChainBuilder
        {
            get
            {
                ////not needed in host manager
                return null;
            }
        }

        /// <summary>
        /// Gets the internal system specification instance.
        /// </summary>
        public HWSystemSpecification SystemSpecification
        {
            get
            {
                return systemSpecification;
            }
        }

        /// <summary>
        /// Gets the Topology
        /// </summary>
        public ITopology Topology
        {
            get
            {
                return topology;
            }
        }

        /// <summary>
        /// Gets the TopologyBuilder
        /// </summary>
        public ITopologyBuilder TopologyBuilder
        {
            get
            {
                // No builder is offered until a filename is set; once created it is cached until
                // the topology is removed.
                if (string.IsNullOrEmpty(Filename))
                {
                    return null;
                }

                return topologyBuilder ?? (topologyBuilder = new SmartHilSystemBuilder(systemSpecification));
            }
        }

        /// <summary>
        /// Gets or sets the tree root of the system component.
        /// </summary>
        public ITreeItem TreeRoot
        {
            get
            {
                // Only a PSSC tree is returned through a decorator; any other application type
                // gets the raw root.
                if (systemSpecification.ApplicationType == "PSSC" && systemSpecification.TreeRoot != null)
                {
                    return decorators.Get((StructureItem)systemSpecification.TreeRoot);
                }

                return systemSpecification.TreeRoot;
            }

            set
            {
                this.SetTreeItem(value);
            }
        }

        private void SetTreeItem(ITreeItem value)
        {
            // A PSSCTopology is stored as is, while a Topology is rewrapped below, so the checks
            // must keep this order.
            PSSCTopology newTopology = value as PSSCTopology;
            if (newTopology != null)
            {
                systemSpecification.SetTopology(newTopology.HWTopology);
                topology = newTopology;
                return;
            }

            // In the Manager there is no topology. It will wrapped within a Topology object.
            // For Interface compatibility reasons (GetRoutedHWSignal/GetRoutedCNSignal/AllChannels) we have to wrap this topology!
            Topology topologyWrapper = value as Topology;
            if (topologyWrapper != null)
            {
                this.SetInternalTopology(topologyWrapper.RealTopology);
                return;
            }

            // Anything that is neither kind of topology becomes the specification's tree root
            // directly, with the cached topology left untouched.
            systemSpecification.TreeRoot = value;
        }

        /// <summary>
        /// Gets the tree roots.
        /// <remarks>!!! Not used !!!</remarks>
        /// </summary>
        public IList TreeRoots
        {
            get
            {
                return TreeRoot != null ? new ITreeItem[] { TreeRoot } : new ITreeItem[] { };
            }
        }

        #endregion properties

        #region methods

        /// <summary>
        /// Adds a grouped <see cref="ITreeItem"/> to the topology tree.
        /// </summary>
        /// <param name="rootItem">The grouped <see cref="ITreeItem"/>.</param>
        public void AddToTopology(ITreeItem rootItem)
        {
            this.SetTreeItem(rootItem);
        }

        /// <summary>
        /// Applies the given <paramref name="data"/> to the given <paramref name="entity"/>
        /// </summary>
        /// <param name="entity">The <see cref="ISignalChainElement"/></param>
        /// <param name="data">The <see cref="IConsistencyDataSet"/> to apply.</param>
        public void ApplyDataSet(ISignalChainElement entity, IConsistentNode data)
        {
            ////not needed in manager
        }

        /// <summary>
        /// Checks the compatibility
        /// </summary>
        /// <param name="treeRoot">The ITreeItem given to check</param>
        /// <param name="manager">The  check manager which reports reasons and warnings</param>
        /// <returns>returns false if it is incompatible, true if compatible</returns>
        public bool CheckCompatibility(ITreeItem treeRoot, IComparisonManager manager)
        {
            CompareProxy proxy = new CompareProxy();
            return proxy.CheckCompatibility(this, treeRoot, manager);
        }

        /// <summary>
        /// Checkes the compatiblity.
        /// </summary>
        /// <param name="treeRoots">The tree roots.</param>
        /// <param name="manager">The manager.</param>
        /// <returns>true if compatible</returns>
        public bool CheckCompatibility(System.Collections.IList treeRoots, IComparisonManager manager)
        {
            // Only the first root is checked; a null or empty list counts as incompatible.
            return treeRoots != null && treeRoots.Count > 0 ? CheckCompatibility((ITreeItem)treeRoots[0], manager) : false;
        }

        /// <summary>
        /// Clears the topology.
        /// </summary>
        public void ClearTopology()
        {
            this.RemoveTopology();
        }

        /// <summary>
        /// Creates a <see cref="IBlock"/> from the specified tree item
        /// </summary>
        /// <param name="treeItem">The tree item.</param>
        /// <returns>The newly created block.</returns>
        public IBlock CreateBlock(ITreeItem treeItem)
        {
            //// Not needed in HostManager.
            return null;
        }

        /// <summary>
        /// Creates the default configuration for the HWSystem
        /// </summary>
        public void CreateDefaultConfiguration()
        {
            systemSpecification.CreateDefaultConfiguration();
            // Walks the new tree so each item's SubTreeItems is enumerated after the default
            // configuration is built.
            UpdateTree(this.TreeRoot);
        }

        /// <summary>
        /// update all tree items to the currently setted content.
        /// </summary>
        /// <param name="tree">The tree.</param>
        private static void UpdateTree(ITreeItem tree)
        {
            if (tree != null)
            {
                // Recursion only reads SubTreeItems; any refresh comes from enumerating them.
                foreach (ITreeItem subTree in tree.SubTreeItems)
                {
                    UpdateTree(subTree);
                }
            }
        }

        /// <summary>
        /// Deletes the given arrangement from the HardwareSystem
        /// </summary>
        /// <param name="arrangement">The affected arrangement</param>
        public void DeleteArrangement(IArrangement arrangement)
        {
        }

        /// <summary>
        /// deletes the defined block from the provided arrangement.
        /// </summary>
        /// <param name="block">The block.</param>
        /// <param name="arrangement">The arrangement.</param>
        /// <returns>The BlockID of the removed block</returns>
        public int DeleteBlock(IBlock block, IArrangement arrangement)
        {
            //// Not needed in HostManager.
            return 0;
        }

        /// <summary>
        /// deletes the defined block.
        /// </summary>
        /// <param name="block">The block.</param>
        public void DeleteBlock(IBlock block)
        {
            // Assumes the block is an ISubBlock whose sub-blocks are all channels; otherwise the
            // cast throws.
            foreach (IChannel channel in ((ISubBlock)block).SubBlocks)
            {
                channel.IsUsed = false;
            }
        }

        /// <summary>
        /// Executes the data transfer.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="reference">The reference.</param>
        /// <param name="transferType">Type of the transfer.</param>
        public void ExecuteDataTransfer(ICollection<ISignalChainElement> entities, ISignalChainElement reference, IDataTransferType transferType)
        {
            ////not needed in manager
        }

        /// <summary>
        /// Fills the consistency data set with the values of the given entity.
        /// </summary>
        /// <param name="entity">The entity from which the data should be extracted.</param>
        /// <param name="data">The empty <see cref="IConsistencyDataSet"/> which contains only the required properties
        /// and the types.</param>
        public void FillDataSet(ISignalChainElement entity, IConsistentNode data)
        {
            ////not needed in manager
        }

        /// <summary>
        /// Returns a block with the specified ID.
        /// </summary>
        /// <param name="id">Unique ID of the block.</param>
        /// <returns>The block with the specified ID.</returns>
        public IBlock GetBlock(string id)
        {
            //// Not needed in HostManager.
            return null;
        }

        /// <summary>
        /// Gets all channels for the given tree recursively
        /// </summary>
        /// <param name="root">The tree root</param>
        /// <returns>A collection of channels</returns>
        public IEnumerable<IChannel> GetChannelEnumerator(ITreeItem root)
        {
            if (root != null)
            {
                // A channel root is yielded and still searched for blocks and sub-items below it.
                if (root is IChannel)
                {
                    yield return root as IChannel;
                }

                if (root.ExistingBlocks != null)
                {
                    foreach (IBlock element in root.ExistingBlocks)
                    {
                        // Every non-null block must implement ISubBlock or the cast throws; only
                        // its direct channel sub-blocks are yielded, not deeper ones.
                        if (element != null && ((ISubBlock)element).SubBlocks != null)
                        {
                            foreach (ISubBlock subElement in ((ISubBlock)element).SubBlocks)
                            {
                                if (subElement is IChannel)
                                {
                                    yield return subElement as IChannel;
                                }
                            }
                        }
                    }
                }

                if (root.SubTreeItems != null)
                {
                    foreach (ITreeItem item in  root.SubTreeItems)
                    {
                        foreach (IChannel channel in GetChannelEnumerator(item))
                        {
                            yield return channel;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns an internal port with the specified ID.
        /// </summary>
        /// <param name="ID">Unique ID of the port.</param>
        /// <returns>The port with the specified ID.</returns>
        public ICorePort GetInnerPort(string ID)
        {
            //// Not needed in HostManager.
            return null;
        }

        /// <summary>
        /// Returns an external port with the specified ID.
        /// </summary>
        /// <param name="ID">Unique ID of the port.</param>
        /// <returns>The port with the specified ID.</returns>
        public ICorePort GetOuterPort(string ID)
        {
            //// Not needed in HostManager.
            return null;
        }

        /// <summary>
        /// Gets the provided transfer types.
        /// </summary>
        /// <param name="entities">The entities which has to be keeped in sync with the <paramref name="reference"/>.</param>
        /// <param name="reference">The reference.</param>
        /// <returns>
        /// IEnumerable of <see cref="IDataTransferType" />.
        /// </returns>
        public IEnumerable<IDataTransferType> GetProvidedTransferTypes(ICollection<ISignalChainElement> entities, ISignalChainElement reference)
        {
            ////not needed in manager
            return new IDataTransferType[] { };
        }

        /// <summary>
        /// Gets the routed HW signal for the given CN signal
        /// </summary>
        /// <param name="hwSignal">The given HW signal</param>
        /// <returns>The routed CN signal</returns>
        public ICNSignal GetRoutedCNSignal(IHWSignal hwSignal)
        {
            return null;
        }

        /// <summary>
        /// Gets the routed CN signal for the given HW signal
        /// </summary>
        /// <param name="cnSignal">The given CN signal</param>
        /// <returns>The routed HW signal</returns>
        public IHWSignal[] GetRoutedHWSignals(ICNSignal cnSignal)
        {
           return null;
        }

        /// <summary>
        /// This method is called every time the host service is startet. It replaces constructor.
        /// Only one parameter bool is required - it tells you, whether the last shutdown was in normal mode
        /// what you can use to decide whether you have to load stored files.
        /// </summary>
        public void Init()
        {
            //// Not needed in HostManager.
        }

        /// <summary>
        /// Loads the Topology from the store.
        /// </summary>
        /// <param name="context">The context.</param>
        public void LoadTopology(IStoragePart context)
        {
            // The wrapper is rebuilt after loading, so the cached topology always matches the
            // loaded one.
            systemSpecification.LoadTopology(context);
            this.topology = new PSSCTopology(systemSpecification.Topology, this);
        }

        /// <summary>
        /// Reads configuration data from a given <see cref="ICoreSerializeNode">node</see>.
        /// </summary>
        /// <param name="node">The node.</param>
        public void Read(ICoreSerializeNode node)
        {
            systemSpecification.Read(node);
            UpdateTree(TreeRoot);
        }

        /// <summary>
        /// Reads the configuration of all plugins without parent item.
        /// </summary>
        public void ReadConfiguration()
        {
            systemSpecification.ReadConfiguration();
        }

        /// <summary>
        /// Reads the configuration.
        /// </summary>
        /// <param name="hwItem">The hw item.</param>
        /// <returns>
        /// <c>true</c> if success; otherwise <c>false</c>.
        /// </returns>
        public bool ReadConfiguration(object hwItem)
        {
            // True only means a module id was found and the task was started, not that reading
            // succeeded.
            var result = false;
            var moduleId = GetModuleId(hwItem);

            if (moduleId != null)
            {
                result = true;
                WriteOrReadConfiguration(moduleId, "Read.Configuration");
            }

            return result;
        }

        /// <summary>
        /// Reads the topology file and returns the ITopology instances in a collection or null of no
        /// ITopology could be found in the file.
        /// </summary>
        /// <param name="topologyFile">The topology file.</param>
        /// <returns>An IList of ITopology instances.</returns>
        public IList ReadTopologyFile(string topologyFile)
        {
            // Null is returned instead of an empty list when the file holds no topology.
            var topology = systemSpecification.LoadTopology(topologyFile);
            if (topology != null)
            {
                return new object[] { new PSSCTopology(topology, this) };
            }

            return null;
        }

        /// <summary>
        /// Removes the topology from the given tree
        /// </summary>
        /// <param name="rootItem">The root item of the topology that should be removed</param>
        public void RemoveFromTopology(ITreeItem rootItem)
        {
            // The root item argument is ignored; the whole topology is removed, same as
            // RemoveTopology.
            ITreeItem treeRoot = TreeRoot;
            topology = null;
            topologyBuilder = null;
            systemSpecification.SetTopology((Frame.ITopology)null);
        }

        /// <summary>
        /// Removes the topology.
        /// </summary>
        public void RemoveTopology()
        {
            var treeRoot = TreeRoot;
            this.topology = null;
            this.topologyBuilder = null;
            systemSpecification.SetTopology((Frame.ITopology)null);
        }

        /// <summary>
        /// Saves the Topology.
        /// </summary>
        /// <param name="transactionToken">The transaction token.</param>
        public void SaveTopology(ITransactionToken transactionToken)
        {
            systemSpecification.SaveTopology(transactionToken);
        }

        /// <summary>
        /// Sets the topology.
        /// </summary>
        /// <param name="topology">The topology.</param>
        public void SetTopology(DeviceListProvider.IHardwareItem topology)
        {
            HWSystem.Frame.ITopologyGetter myTopology = topology as HWSystem.Frame.ITopologyGetter;
            if (myTopology == null)
            {
                Logger.Warn("Cannot get Topology. The given object does not implement Interface ITopologyGetter");
            }
            // Without an HWTopology nothing changes; the current topology is kept.
            if (myTopology != null && myTopology.HWTopology != null)
            {
                // Assumes every ITopologyGetter passed in is also an IHWTopology, or this cast
                // throws.
                this.SetInternalTopology(myTopology.HWTopology, ((DeviceListProvider.IHWTopology)topology).DeviceHandle);
            }
        }

        /// <summary>
        /// Sets the topology.
        /// </summary>
        /// <param name="topology">The topology.</param>
        public void SetTopology(DeviceListProvider.ComAccess.IHardwareItem topology)
        {
            this.SetTopology(topology as DeviceListProvider.IHardwareItem);
        }

        /// <summary>
        /// Sets the topology.
        /// </summary>
        /// <param name="treeItem">The tree item.</param>
        public void SetTopology(ITreeItem treeItem)
        {
            ////not implemented in manager
        }

        /// <summary>
        /// Shows the installed plugins.
        /// </summary>
        /// <returns>ICollection of <see cref="PluginAttribute"/>.</returns>
        public ICollection ShowInstalledPlugins()
        {
            torneTec.HostCoreServer.HWSystem.PSSC.Plugin.PluginInfo pluginInfos = new torneTec.HostCoreServer.HWSystem.PSSC.Plugin.PluginInfo();
            List<PluginAttribute> coreAttribs = new List<PluginAttribute>();
            foreach (Frame.Plugin.PluginAttribute info in pluginInfos.GetInfo())
            {
                coreAttribs.Add(torneTec.HostCoreServer.HWSystem.PSSC.Plugin.PluginAttributeConverter.Convert(info));
            }

            return coreAttribs;
        }

        /// <summary>
        /// Writes the configuration to a given <see cref="ICoreSerializeNode">node</see>.
        /// </summary>
        /// <param name="node">The node.</param>
        public void Write(ICoreSerializeNode node)
        {
            systemSpecification.Write(node);
        }

        /// <summary>
        /// Writes the configuration.
        /// </summary>
        public void WriteConfiguration()
        {
            systemSpecification.WriteConfiguration();
        }

        /// <summary>
        /// Writes the configuration of a node with parent.
        /// </summary>
        /// <param name="hwItem">The hw item.</param>
        /// <returns>
        /// <c>true</c> if success; otherwise <c>false</c>.
        /// </returns>
        public bool WriteConfiguration(object hwItem)
        {
            var result = false;
            var moduleId = GetModuleId(hwItem);

            if (moduleId != null)
            {
                result = true;
                WriteOrReadConfiguration(moduleId, "Write.Configuration");
            }

            return result;
        }

        /// <summary>
        /// Writes the HWTopology to a file.
        /// </summary>
        /// <param name="topologyFile">The topology file.</param>
        public void WriteTopologyFile(string topologyFile)
        {
            // Throws if no topology has been set or loaded.
            this.topology.HWTopology.Save(topologyFile);
        }

        /// <summary>
        /// Gets the Topology
        /// </summary>
        Configuration.Interfaces.IHardwareTopology Configuration.Interfaces.IHardwareComponent.Topology
        {
            get
            {
                return this.topology;
            }
        }

        internal PSSCTopology InternalTopology
        {
            get
            {
                return this.topology;
            }
        }

        #endregion methods

        internal StructureItemDecorator GetDecorator(StructureItem structureItem)
        {
            return decorators.Get(structureItem);
        }

        private void plugin_Progress(object source, HWSystem.Frame.HardwareBusyEventArgs args)
        {
            if (Progress != null)
            {
                // Relays only the progress value with null arguments, unlike
                // systemSpecification_Progress.
                Progress(args.Progress, null);
            }
        }

        /// <summary>
        /// APR event from HW system
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments</param>
        private void systemSpecification_BlockChanged(object sender, LegacyBlockChangedEventArgs e)
        {
            // The raw event is translated only when someone listens and the block maps to a
            // decorated sub-block; otherwise it is dropped.
            if (ConfigurationChanged != null)
            {
                var myBlock = e.Block as Configuration.BlockWrapper;
                if (myBlock != null)
                {
                    var item = systemSpecification.GetTreeItem(myBlock.ModulePosition) as StructureItem;
                    if (item != null)
                    {
                        var decoratedBlock = GetDecorator(item) as ISubBlock;
                        if (decoratedBlock != null)
                        {
                            var blockEvent = new LegacyBlockChangedEventArgs(decoratedBlock, e.BlockModifications);
                            ConfigurationChanged(this, blockEvent);
                        }
                    }
                }
            }
        }

        private void systemSpecification_Progress(object sender, HWSystem.Frame.HardwareBusyEventArgs e)
        {
            if (Progress != null)
            {
                Progress(e.Progress, new HWSystemProgressEventArgs(e.Progress, HWProgessType.Busy));
            }
        }

        /// <summary>
        /// APR event from HW system
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments</param>
        private void systemSpecification_TreesChanged(object sender, LegacyTreesChangedEventArgs e)
        {
            this.FireTreesEvent(e);
        }

        /// <summary>
        /// Converts the APR event into the event expected by the HostManager
        /// </summary>
        /// <param name="args">Event arguments</param>
        private void FireTreesEvent(LegacyTreesChangedEventArgs args)
        {
            if (this.TopologyChanged != null)
            {
                // Rebuilt with this component as source so listeners see the wrapper, not the
                // inner specification.
                var trees = new Dictionary<ITreeItem, TreeModification>(args.ModifiedTrees.Count);
                foreach (ITreeItem tree in args.ModifiedTrees)
                {
                    trees.Add(tree, args.GetModificationType(tree));
                }

                this.TopologyChanged(this, new LegacyTreesChangedEventArgs(this, trees));
            }
        }

        private static IModuleId GetModuleId(object hwItem)
        {
            IModuleId moduleId;
            ISubBlock subBlock = null;

            // A channel is resolved to its parent block's module id; any other item must carry a
            // module id itself.
            if (hwItem is IChannel)
            {
                subBlock = hwItem as ISubBlock;
            }

            if (subBlock != null)
            {
                moduleId = subBlock.ParentBlock as IModuleId;
            }
            else
            {
                moduleId = hwItem as IModuleId;
            }

            return moduleId;
        }

        private void SetInternalTopology(Frame.ITopology topology, ICommonDeviceHandle deviceHandle)
        {
            // The wrapper is replaced before the specification is updated, so the TopologyModified
            // handler may rebuild it again without the device handle.
            this.topology = new PSSCTopology(topology, this, deviceHandle);
            systemSpecification.SetTopology(topology);
        }

        private void SetInternalTopology(Frame.ITopology topology)
        {
            this.SetInternalTopology(topology, null);
        }

        private void systemSpecification_TopologyModified(object sender, EventArgs e)
        {
            // Rebuilding here drops any device handle held by the previous wrapper.
            this.topology = new PSSCTopology(systemSpecification.Topology, this);
        }

        private void WriteOrReadConfiguration(IModuleId treeItem, string taskName)
        {
            // Does nothing when the position has no config element; assumes a topology is set and
            // its block runs tasks.
            var configElement = systemSpecification.GetConfigElement(treeItem.ModulePosition);
            if (configElement != null)
            {
                ((IRunTask)configElement.Block).Run(taskName, ParameterCreator.Create.Add("HardwareAccess", ((ITopologyGetter)this.topology.WrappedObject).HWTopology.HardwareAccess).Finish);
            }
        }
        #region CNSUpdateGuiDataMessage handling and analysis

        /// <summary>
        /// Gets the status information messages (warnings and errors).
        /// </summary>
        /// <param name="element">The signal chain element.</param>
        /// <returns>The status information messages.</returns>
        /// <remarks>This Implementation is not required for HWSystem.</remarks>
        public IEnumerable<ICoreMessageContainer> GetStatusInformation(ISignalChainElement element)
        {
            // Always empty; this component reports no status messages.
            return new ICoreMessageContainer[0];
        }
        #endregion
    }
}
