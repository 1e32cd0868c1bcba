// The start: a short host program that loads the plug-in and does the host's part for each of its
// jobs on a saved layout, and, given a second layout, compares the two.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.HostCoreServer;
using torneTec.HostCoreServer.ApplicationID;
using torneTec.HostCoreServer.AssemblyLoad;
using torneTec.HostCoreServer.Host;
using torneTec.HostCoreServer.HWSystem;
using torneTec.HostCoreServer.HWSystem.Compare;
using torneTec.HostCoreServer.HWSystem.Configuration.Interfaces.ComAccess;
using torneTec.HostCoreServer.HWSystem.Frame.Objects;
using torneTec.HostCoreServer.HWSystem.Migrate;
using torneTec.HostCoreServer.Installed;
using torneTec.HostCoreServer.SystemConfiguration;
using torneTec.HostCoreServer.Translation;
using Frame = torneTec.HostCoreServer.HWSystem.Frame;

internal static class Program
{
    /// <summary>
    /// Runs the host's steps in a fixed sequence on the layout file named first and prints each
    /// result. It returns 2 without loading anything when no file is given, and 0 after all steps.
    /// The compatibility and equality part runs only when a second layout file is given.
    /// </summary>
    private static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: Example <layout file> [<second layout file>]");
            return 2;
        }
        // Registers the assemblies of HWSysSpec and MigrateComponent with the AssemblyLoader
        // before the AssemblyLoader.CreateObject calls below, which ask the same loader for an
        // IMigrate and for a comparer by type name.
        AssemblyLoader.Load(typeof(HWSysSpec).Assembly, typeof(MigrateComponent).Assembly);

        Console.WriteLine("== Installed plug-ins");
        var provider = new RapidProPluginProvider();
        foreach (HWSystemPlugin plugin in provider.GetPlugins())
        {
            // Casting a null Type gives null, so ?. and ?? print "(none)" for a plug-in without a
            // kind; the second part prints "-" for the same case instead of translating a null.
            Console.WriteLine($"{plugin.KeyPrefix} {plugin.ProductVersion} kind {((HWSystemPluginType)plugin.Type)?.Key ?? "(none)"}: " +
                              $"{Texts(plugin)}; kind {(plugin.Type == null ? "-" : Texts(plugin.Type))}");
        }
        Console.WriteLine($"provider: {Texts(provider)}");

        Console.WriteLine("== Migrate " + args[0]);
        // Deserializes the first layout straight into a framework topology, kept apart from the
        // one the HW system gets below; it is reused later as the device-list topology, the
        // application-match input and the first side of the comparisons.
        Frame.ITopology migrated = new Deserializer().Deserialize(args[0]);
        Console.WriteLine($"{migrated.DeviceName} topology with {migrated.GetElements(null).Count} elements");
        // The handlers are attached before TreeRoot is set and the configuration is built, so any
        // event those steps raise reaches the console.
        var hwSystem = new HWSysSpec(new HostSystemConfiguration("PSSC"));
        hwSystem.TopologyChanged += (s, e) => Console.WriteLine($"event TopologyChanged: {string.Join(", ", e.ModifiedTrees.Select(t => t.Name + " " + e.GetModificationType(t)))}");
        hwSystem.ConfigurationChanged += (s, e) => Console.WriteLine($"event ConfigurationChanged: {e.Block}");
        hwSystem.Progress += (p, e) => Console.WriteLine($"event Progress: {p}");
        // Imports the same file a second time through the loader's IMigrate; the cast result's
        // RealTopology is the framework topology that receives the device as hardware access next.
        var topology = (Topology)AssemblyLoader.CreateObject<IMigrate>(null).ImportTopology(args[0]);
        hwSystem.TreeRoot = topology;
        // RapidProDevice.ReadProcessorMode returns ProcessorMode, and the same device object is
        // where written mounting parameters land.
        var device = new RapidProDevice { ProcessorMode = ProcessorState.Running };
        ((FrameTopology)topology.RealTopology).HardwareAccess = device;

        Console.WriteLine("== Hardware tree");
        // A direct cast, so this throws InvalidCastException if the HW system holds a topology of
        // another type.
        var pssc = (PSSCTopology)hwSystem.Topology;
        Console.WriteLine($"processor {pssc.ProcessorType}, mode {pssc.ReadProcessorMode()}");
        // Sorting by the position's text rather than its numbers means numeric parts compare as
        // strings, so a part 10 sorts before a part 2.
        foreach (PSSCHardwareObject element in pssc.GetElements(null).Cast<PSSCHardwareObject>().OrderBy(e => e.ModulePosition.ToString()))
        {
            string children = string.Join(", ", element.SubTreeItems.Cast<ITreeItem>().Select(c => c.Name));
            // An element with no tree parent prints "-".
            Console.WriteLine($"{element.ModulePosition} {element.Name}, parent {((ITreeItem)element).Parent?.Name ?? "-"}, children [{children}]");
            // These checks are separate ifs, not else-ifs, so an element of several of these types
            // prints every matching detail line.
            if (element is PSSCBoard board)
            {
                Console.WriteLine($"  board type {board.BoardType}, connectors [{string.Join(", ", board.Connectors.Select(c => ((ITreeItem)c).Name))}], " +
                                  $"modules [{string.Join(", ", board.SCModules.Select(m => ((ITreeItem)m).Name))}]");
            }
            if (element is PSSCConnector connector)
            {
                Console.WriteLine($"  pins {string.Join(", ", connector.Pins.Select(p => $"{p.Name} {p.SignalName} {p.ConnectorPinType}"))}");
            }
            if (element is PSSCComputationNode node)
            {
                Console.WriteLine($"  signals {string.Join(", ", node.Signals.Values.Select(s => $"{s.Name} {s.SigType} pin {s.BackplanePinNumber}"))}");
            }
            if (element is PSSCHWModule module)
            {
                Console.WriteLine($"  channels {string.Join(", ", module.Channels.Cast<ITreeItem>().Select(c => c.Name))}; " +
                                  $"pins {string.Join(", ", module.Pins.Select(p => $"{p.Pin.PinNumber} {p.Name}"))}");
            }
        }

        Console.WriteLine("== Signal routing");
        // Items walks the tree root and all its descendants, so routing covers module blocks at
        // any depth, not only direct children.
        foreach (IModuleBlock block in Items(hwSystem.TreeRoot).OfType<IModuleBlock>())
        {
            // Cast<PSSCHWSignal> throws on any hardware signal of another type.
            foreach (PSSCHWSignal signal in block.InnerPorts.Cast<IModulePort>().SelectMany(p => p.GetHWSignals()))
            {
                // A direct cast lets a null result through, and that case prints "-".
                var routed = (PSSCCNSignal)pssc.GetRoutedCNSignal(signal);
                Console.WriteLine($"{((ITreeItem)block).Name} {signal.SignalPosition}: routed to {routed?.Name ?? "-"}, rear connector pin {signal.RearConnectorPin?.Name ?? "-"}");
            }
        }
        // Takes the first module whose properties hold a non-empty Mounting Parameters node; when
        // none has one, the whole mounting round trip is skipped.
        var mounted = pssc.GetElements(null).OfType<PSSCHWModule>()
            .FirstOrDefault(m => m.Properties.TryGetNode("Mounting Parameters", out IConsistentNode node) && node.Any());
        if (mounted != null)
        {
            mounted.MakeWriteable();
            mounted.WriteMountingParameters();
            // First() throws when the write stored nothing on the device; with several modules
            // stored, it takes whichever entry the dictionary yields first.
            var mounting = device.MountingParameters.Values.First();
            Console.WriteLine($"mounting parameters of {((ITreeItem)mounted).Name} written to the device: {string.Join(", ", mounting.Select(m => m.Key + "=" + m.Value))}");
            string name = ((IConsistentNode)mounted.Properties["Mounting Parameters"]).First().Name;
            object original = mounting[name];
            // Changes the first parameter on the device side. A string gets " (changed)" appended;
            // anything else is converted to double and multiplied by 4, e.g. 2.5 becomes 10. A
            // null becomes 0.
            mounting[name] = original is string text ? text + " (changed)" : Convert.ToDouble(original) * 4;
            // Reading back after the device-side change shows whether the module takes the
            // device's value.
            mounted.ReadMountingParameters();
            Console.WriteLine($"read back after the device changed {name}: {((IConsistentValue)((IConsistentNode)mounted.Properties["Mounting Parameters"])[name]).Value}");
            // Restores the original value and reads again, so the module leaves this step with the
            // value it wrote.
            mounting[name] = original;
            mounted.ReadMountingParameters();
        }

        Console.WriteLine("== Configuration tree");
        // The default configuration must exist before channels are listed; channels[0] below
        // throws ArgumentOutOfRangeException when there are none.
        hwSystem.CreateDefaultConfiguration();
        PrintTree(hwSystem.TreeRoot, "");
        // ToList fixes the channel list, so channels[0] is the same object through the later
        // delete and read steps.
        var channels = hwSystem.AllChannels.ToList();
        Console.WriteLine($"{channels.Count} channels");
        // The first channel is marked used before HWConfig is printed, so the printed blocks
        // reflect any change this causes.
        channels[0].IsUsed = true;
        Console.WriteLine($"configured blocks: {string.Join(", ", ((IEnumerable)hwSystem.HWConfig).Cast<ITreeItem>().Select(b => b.Name))}");
        // The parent block is kept as object so it can go to WriteConfiguration and
        // ReadConfiguration, and, cast to IBlock, to DeleteBlock.
        object moduleBlock = ((ISubBlock)channels[0]).ParentBlock;
        // Write, then delete, then read the same block; the printed IsUsed shows whether the
        // channel's used flag comes back through this round trip.
        hwSystem.WriteConfiguration(moduleBlock);
        hwSystem.DeleteBlock((IBlock)moduleBlock);
        Console.WriteLine($"after DeleteBlock: {((IEnumerable)hwSystem.HWConfig).Cast<object>().Count()} configured blocks");
        hwSystem.ReadConfiguration(moduleBlock);
        Console.WriteLine($"after ReadConfiguration: channel 1 used {channels[0].IsUsed}");
        // Writes the whole component into a fresh serialize node, then reads it into a second
        // HWSysSpec that shares the PSSC topology, and counts the used channels it ends up with.
        var project = new CoreSerializeNode("HWSystem");
        hwSystem.Write(project);
        // TreeRoot is set in the initializer, so it is in place before Read runs.
        var reopened = new HWSysSpec(new HostSystemConfiguration("PSSC")) { TreeRoot = pssc };
        reopened.Read(project);
        Console.WriteLine($"read into a new component: {reopened.AllChannels.Count(c => c.IsUsed)} used channel(s)");

        Console.WriteLine("== Topology in the HW system");
        string folder = Directory.CreateTempSubdirectory().FullName;
        hwSystem.WriteTopologyFile(Path.Combine(folder, "topology.json"));
        // ReadTopologyFile returns a collection; only its first item is taken and cast.
        var read = (PSSCTopology)hwSystem.ReadTopologyFile(Path.Combine(folder, "topology.json"))[0];
        Console.WriteLine($"written and read back: {read.GetElements(null).Count} elements");
        // Save, remove and load go through the same folder, so the load sees only what the save
        // left there, even though it uses a new ProjectStorage object.
        hwSystem.SaveTopology(new ProjectStorage(folder));
        hwSystem.RemoveTopology();
        Console.WriteLine($"removed: topology {(hwSystem.Topology == null ? "none" : "set")}");
        hwSystem.LoadTopology(new ProjectStorage(folder));
        Console.WriteLine($"loaded from the project storage: {((PSSCTopology)hwSystem.Topology).GetElements(null).Count} elements");
        // The cast picks which of DeviceListItem's two IHardwareItem interfaces the call is bound
        // to.
        hwSystem.SetTopology((torneTec.HostCoreServer.DeviceListProvider.IHardwareItem)new DeviceListItem(migrated));
        Console.WriteLine($"set from the device list: {hwSystem.Topology.GetElements(null).Count} elements");

        Console.WriteLine("== Application match");
        var match = new ApplicationCompare();
        // Each application type is matched three ways: against the topology object, against a
        // DeviceHandle whose inventory is that topology, and against the topology file written
        // above. The enum is passed as its int value.
        foreach (var application in new[] { ApplicationTypes.Pssc, ApplicationTypes.Bdh })
        {
            Console.WriteLine($"{application}: topology {match.Match(migrated, (int)application)}, device {match.Match(new DeviceHandle(migrated), (int)application)}, " +
                              $"file {match.Match(Path.Combine(folder, "topology.json"), (int)application)}");
        }

        if (args.Length > 1)
        {
            Console.WriteLine("== Compatibility with " + args[1]);
            // Sets TreeRoot back to the imported topology after the topology steps above, so the
            // comparison starts from it.
            hwSystem.TreeRoot = topology;
            Frame.ITopology second = new Deserializer().Deserialize(args[1]);
            // The second layout is wrapped in a PSSCTopology owned by its own HWSysSpec, which
            // keeps the compared tree apart from hwSystem.
            var secondTree = new PSSCTopology(second, new HWSysSpec(new HostSystemConfiguration("PSSC")));
            // PrintingManager receives the comparison's callbacks and prints each as it comes.
            Console.WriteLine($"compatible: {hwSystem.CheckCompatibility(secondTree, new PrintingManager())}");
            var item = new DeviceListItem(second);
            // Two ratings of the same device-list item: the first compares from the tree root, the
            // second from the whole HW system.
            Console.WriteLine($"rating: {new TopologyApplicationCompare().CheckCompatibility(hwSystem.TreeRoot, item, null)}, " +
                              $"{new TopologyApplicationCompare().CheckCompatibility2(hwSystem, item, null)}");

            Console.WriteLine("== Topology equality");
            var equal = new TopologyEqualCompare();
            Console.WriteLine($"with itself: {equal.MatchApplication(hwSystem, new DeviceListItem(migrated))}, with the second: {equal.MatchTreeRoot(hwSystem.TreeRoot, item)}");
            // The comparer is created by its full type name and its properties are set by name.
            // The first comparison pairs the deserialized layout with the imported one of the same
            // file; the second Set call names only Second.
            var comparer = AssemblyLoader.CreateObject<torneTec.HostCoreServer.HWSystem.Compare.IComparer>("torneTec.HostCoreServer.HWSystem.Compare.TopologyComparer");
            PropertySetter.Set(comparer, new Dictionary<string, object> { ["First"] = migrated, ["Second"] = topology.RealTopology });
            Console.Write($"topology comparer with itself: {comparer.Compare()}");
            PropertySetter.Set(comparer, new Dictionary<string, object> { ["Second"] = second });
            Console.WriteLine($", with the second: {comparer.Compare()}");
        }
        return 0;
    }

    /// <summary>
    /// Joins four translations with " | " in a fixed order: name, description, icon, Windows
    /// message.
    /// </summary>
    private static string Texts(object entity) =>
        string.Join(" | ", new[] { TranslatableProperty.Name, TranslatableProperty.Description, TranslatableProperty.Icon, TranslatableProperty.WindowsMessage }
            .Select(p => TranslationService.Translate(entity, p)));

    /// <summary>
    /// Yields the item itself first, then every descendant in pre-order by recursing into each
    /// child.
    /// </summary>
    private static IEnumerable<ITreeItem> Items(ITreeItem item) => new[] { item }.Concat(item.SubTreeItems.Cast<ITreeItem>().SelectMany(Items));

    /// <summary>
    /// Prints each item's display name and resource icon name in pre-order, indenting two more
    /// spaces per level.
    /// </summary>
    private static void PrintTree(ITreeItem item, string indent)
    {
        Console.WriteLine($"{indent}{TranslationService.Translate(item, TranslatableProperty.DisplayName)} " +
                          $"[{TranslationService.Translate(item, TranslatableProperty.ResourceIconName)}]");
        foreach (ITreeItem child in item.SubTreeItems)
        {
            PrintTree(child, indent + "  ");
        }
    }

    /// <summary>The host's comparison manager: prints each call.</summary>
    private class PrintingManager : IComparisonManager
    {
        public void OpenComponent(ISystemConfigurationComponent component, string name, int number1, int number2) => Console.WriteLine($"open component {name} {number1} {number2}");
        public void CloseComponent(ISystemConfigurationComponent component) => Console.WriteLine("close component");
        public void OpenMissing(IBlock block) => Console.WriteLine($"open {block.TreeItem.Name}");
        public void CloseMissing(IBlock block) => Console.WriteLine($"close {block.TreeItem.Name}");
        /// <summary>
        /// Parameters is enumerated as objects, so any element type prints through its ToString,
        /// joined by commas.
        /// </summary>
        public void AddMessage(IMessageParameters message) => Console.WriteLine($"  message {message.MessageCode}: {string.Join(", ", message.Parameters.Cast<object>())}");
    }
}
