/*
 * Tests HWSysSpec in two areas: its topology life cycle and its channel configuration. The life
 * cycle covers setting and removing the tree root, clearing and adding, setting from a device
 * item, writing and reading topology files, and saving and loading through ProjectStorage. The
 * configuration part covers the default configuration, marking channels used, writing to a device,
 * serialising into a project node, and deleting and rereading a block. Elements renders each
 * element as "position name" and sorts the strings, giving a fingerprint that does not depend on
 * element order; it is compared after each step.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.HostCoreServer.DeviceListProvider;
using torneTec.HostCoreServer.Host;
using torneTec.HostCoreServer.HWSystem;
using torneTec.HostCoreServer.HWSystem.Frame.Objects;
using torneTec.HostCoreServer.SystemConfiguration;
using Xunit;
using Frame = torneTec.HostCoreServer.HWSystem.Frame;

namespace torneTec.HostCoreServer.Tests
{
    public class HWSystemTests
    {
        private static HWSysSpec NewSystem() => new HWSysSpec(new HostSystemConfiguration("PSSC"));

        private static IEnumerable<string> Elements(HWSysSpec hwSystem) =>
            ((PSSCTopology)hwSystem.Topology).GetElements(null).Select(e => $"{e.ModulePosition} {e.Name}").OrderBy(e => e);

        [Fact]
        public void TheTopologyIsSetRemovedWrittenReadAndStored()
        {
            Topology migrated = Layouts.Migrate(Layouts.Sample(1));
            HWSysSpec hwSystem = NewSystem();
            var trees = new List<string>();
            // Each modified tree is recorded as its name followed by its modification type.
            hwSystem.TopologyChanged += (s, e) => trees.AddRange(e.ModifiedTrees.Select(t => $"{t.Name} {e.GetModificationType(t)}"));
            hwSystem.TreeRoot = migrated;
            var expected = Elements(hwSystem).ToList();
            // Sample 1 holds nine elements.
            Assert.Equal(9, expected.Count);

            hwSystem.RemoveTopology();
            // RemoveTopology clears both the wrapper and the tree root.
            Assert.Null(hwSystem.Topology);
            Assert.Null(hwSystem.TreeRoot);
            hwSystem.TreeRoot = new PSSCTopology(migrated.RealTopology, NewSystem());
            Assert.Equal(expected, Elements(hwSystem));
            hwSystem.ClearTopology();
            hwSystem.AddToTopology(migrated);
            Assert.Equal(expected, Elements(hwSystem));
            hwSystem.RemoveFromTopology(null);
            // The cast to IHardwareItem is part of the call.
            hwSystem.SetTopology((IHardwareItem)new DeviceListItem(migrated.RealTopology));
            Assert.Equal(expected, Elements(hwSystem));
            // Only the first three recorded events are pinned; any later ones are not checked.
            Assert.Equal(new[] { "I/O unit Added", "I/O unit Removed", "I/O unit Added" }, trees.Take(3));

            string folder = Directory.CreateTempSubdirectory().FullName;
            hwSystem.WriteTopologyFile(Path.Combine(folder, "topology.json"));
            // The written file reads back as exactly one topology.
            var read = (PSSCTopology)hwSystem.ReadTopologyFile(Path.Combine(folder, "topology.json")).Cast<object>().Single();
            Assert.Equal(expected, read.GetElements(null).Select(e => $"{e.ModulePosition} {e.Name}").OrderBy(e => e));
            hwSystem.SaveTopology(new ProjectStorage(folder));
            // A fresh system that loads from the same folder must show the same elements.
            HWSysSpec reopened = NewSystem();
            reopened.LoadTopology(new ProjectStorage(folder));
            Assert.Equal(expected, Elements(reopened));
        }

        [Fact]
        public void AFileWithoutATopologyReadsAsNull()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "no topology here");

            // Text that is not a layout reads as null, not as an empty list or an exception.
            Assert.Null(NewSystem().ReadTopologyFile(file));
        }

        [Fact]
        public void AWrittenTopologyFileHoldsTheSameElements()
        {
            HWSysSpec hwSystem = Layouts.System(Layouts.Sample(1));
            string file = Path.GetTempFileName();
            hwSystem.WriteTopologyFile(file);

            var read = (PSSCTopology)hwSystem.ReadTopologyFile(file)[0];

            var original = (PSSCTopology)hwSystem.Topology;
            Assert.Equal(original.GetElements(null).Count, read.GetElements(null).Count);
            // Each element is looked up in the copy by its ModulePosition. A null diff means equal
            // properties, and an element with no properties passes through the null-conditional
            // call. For modules, the channel count and the pin names in order must also match.
            foreach (PSSCHardwareObject element in original.GetElements(null))
            {
                var copy = (PSSCHardwareObject)read.GetHWObject(element.ModulePosition);
                Assert.Equal(element.Name, copy.Name);
                Assert.Null(element.Properties?.GetElementDiffTo(copy.Properties));
                if (element is PSSCHWModule module)
                {
                    Assert.Equal(module.Channels.Count, ((PSSCHWModule)copy).Channels.Count);
                    Assert.Equal(module.Pins.Select(p => p.Name), ((PSSCHWModule)copy).Pins.Select(p => p.Name));
                }
            }
        }

        [Fact]
        public void ASetTopologyItemThatIsNoTopologyGetterLeavesTheTopology()
        {
            HWSysSpec hwSystem = Layouts.System(Layouts.Sample(1));
            var topology = hwSystem.Topology;

            // NoTopology implements IHardwareItem only, with no topology getter, so SetTopology
            // keeps the same topology instance.
            hwSystem.SetTopology(new NoTopology());

            Assert.Same(topology, hwSystem.Topology);
        }

        [Fact]
        public void ChannelsAreConfiguredWrittenAndRead()
        {
            HWSysSpec hwSystem = Layouts.System(Layouts.Sample(1));
            var device = new RapidProDevice();
            ((FrameTopology)((Frame.ITopologyGetter)hwSystem.TreeRoot).HWTopology).HardwareAccess = device;
            var changed = new List<string>();
            var progress = new List<object>();
            hwSystem.ConfigurationChanged += (s, e) => changed.Add(((ITreeItem)e.Block).Name);
            hwSystem.Progress += (p, e) => progress.Add(p);
            hwSystem.CreateDefaultConfiguration();

            Assert.Equal("I/O unit", hwSystem.TreeRoot.Name);
            Assert.Equal("Control", ((IBoard)Layouts.Item(hwSystem.TreeRoot, "Control board")).BoardType);
            // The default configuration of sample 1 yields four channels.
            IChannel[] channels = hwSystem.AllChannels.ToArray();
            Assert.Equal(4, channels.Length);
            // Marking one channel used raises ConfigurationChanged once, for its block SC 1, and
            // puts that block into HWConfig.
            channels[1].IsUsed = true;
            Assert.Equal(new[] { "SC 1" }, changed);
            var block = (IBlock)Layouts.Item(hwSystem.TreeRoot, "SC 1");
            Assert.Equal(new[] { block }, ((IEnumerable)hwSystem.HWConfig).Cast<IBlock>());

            Assert.True(hwSystem.WriteConfiguration(channels[1]));
            // The device holds a single configuration, whose value is one uint, 2.
            Assert.Equal(new uint[] { 2 }, device.Configurations.Values.Single());
            var project = new CoreSerializeNode("HWSystem");
            hwSystem.Write(project);
            hwSystem.DeleteBlock(block);
            Assert.Empty((IEnumerable)hwSystem.HWConfig);
            // After DeleteBlock empties HWConfig, ReadConfiguration brings back the block's used
            // channel.
            Assert.True(hwSystem.ReadConfiguration(block));
            Assert.True(channels[1].IsUsed);
            // Progress reports two runs from 0 to 100 over these steps.
            Assert.Equal(new object[] { 0, 100, 0, 100 }, progress);

            HWSysSpec reopened = Layouts.System(Layouts.Sample(1));
            reopened.Read(project);
            // A new system reading the saved project gets only the second channel marked used.
            Assert.Equal(new[] { false, true, false, false }, reopened.AllChannels.Select(c => c.IsUsed));
        }

        [Fact]
        public void ReadConfigurationNeedsAnItemWithAModuleId()
        {
            // A plain string is not an item with a module id, so the call returns false rather
            // than throwing.
            Assert.False(Layouts.System(Layouts.Sample(1)).ReadConfiguration("no item"));
        }

        private class NoTopology : IHardwareItem { }
    }
}
