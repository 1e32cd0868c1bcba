using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.HostCoreServer.Host;
using torneTec.HostCoreServer.HWSystem;
using torneTec.HostCoreServer.Installed;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.Tests
{
    /// <summary>The host's part for the tests: the loaded plug-ins and the layouts.</summary>
    internal static class Layouts
    {
        static Layouts() => AssemblyLoader.Load(typeof(HWSysSpec).Assembly, typeof(MigrateComponent).Assembly);

        /// <summary>Loads the plug-in and the installed plug-ins (the static constructor does).</summary>
        public static void LoadPlugins() { }

        /// <summary>The example's layout1.txt or layout2.txt.</summary>
        public static string Sample(int number) => Path.Combine(AppContext.BaseDirectory, "layouts", $"layout{number}.txt");

        /// <summary>The first sample layout, where each line that holds a key has From replaced by To, or is dropped for a null From.</summary>
        public static string Variant(params (string Key, string From, string To)[] edits)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, File.ReadAllLines(Sample(1))
                .Select(line => edits.Where(e => line.Contains(e.Key)).Aggregate(line, (l, e) => e.From == null || l == null ? null : l.Replace(e.From, e.To)))
                .Where(line => line != null));
            return file;
        }

        public static Topology Migrate(string file) => (Topology)AssemblyLoader.CreateObject<IMigrate>(null).ImportTopology(file);

        public static HWSysSpec System(string file, string application = "PSSC") =>
            new HWSysSpec(new HostSystemConfiguration(application)) { TreeRoot = Migrate(file) };

        public static IEnumerable<ITreeItem> Items(ITreeItem item) => new[] { item }.Concat(item.SubTreeItems.Cast<ITreeItem>().SelectMany(Items));

        public static ITreeItem Item(ITreeItem root, string name) => Items(root).Single(i => i.Name == name);
    }
}
