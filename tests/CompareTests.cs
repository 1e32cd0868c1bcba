/*
 * Tests the host's hardware comparison: whether an application type fits some hardware, how a
 * configured HWSysSpec is rated against detected hardware, and when two topologies count as equal.
 * Each test starts from a sample layout from Layouts.Sample, either migrated to a frame topology
 * or loaded as a system, and makes variants by text edits through Layouts.Variant. WithDevice adds
 * a Device entry so that the same layout can stand for other hardware. RecordingManager turns the
 * comparison callbacks into strings, so a test can assert their exact order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.HostCoreServer.ApplicationID;
using torneTec.HostCoreServer.AssemblyLoad;
using torneTec.HostCoreServer.Host;
using torneTec.HostCoreServer.HWSystem;
using torneTec.HostCoreServer.HWSystem.Compare;
using torneTec.HostCoreServer.HWSystem.Configuration;
using torneTec.HostCoreServer.HWSystem.Configuration.Interfaces.ComAccess;
using torneTec.HostCoreServer.SystemConfiguration;
using Xunit;
using Frame = torneTec.HostCoreServer.HWSystem.Frame;

namespace torneTec.HostCoreServer.Tests
{
    public class CompareTests
    {
        /// <summary>
        /// The application type is passed to ApplicationCompare.Match as an int, so the enum values
        /// are kept as int constants.
        /// </summary>
        private const int Pssc = (int)ApplicationTypes.Pssc;
        private const int Bdh = (int)ApplicationTypes.Bdh;
        /// <summary>
        /// The quotes are part of the value, so that an edit finds the module's name as it is
        /// written in the layout text.
        /// </summary>
        private const string Sc1 = "\"SC 1\"";
        private const string Sc2 = "\"SC 2\"";

        /// <summary>
        /// The edit that WithDevice appends comes after the caller's edits. It targets the quoted
        /// "Topology" text and turns "System"] into "System"],"Device":"&lt;device&gt;". For
        /// example, WithDevice("SmartHil") gives a layout file that carries "Device":"SmartHil".
        /// </summary>
        private static string WithDevice(string device, params (string, string, string)[] edits) =>
            Layouts.Variant(edits.Append(("\"Topology\"", "\"System\"]", $"\"System\"],\"Device\":\"{device}\"")).ToArray());

        /// <summary>
        /// Returns the frame-level RealTopology of the migrated layout rather than its wrapper,
        /// because the compare classes take this object as detected hardware.
        /// </summary>
        private static Frame.ITopology Hardware(string file) => Layouts.Migrate(file).RealTopology;

        /// <summary>
        /// ReadTopologyFile returns a list; the first entry is taken and cast to the PSSC wrapper.
        /// </summary>
        private static PSSCTopology Tree(string topologyFile) =>
            (PSSCTopology)new HWSysSpec(new HostSystemConfiguration("PSSC")).ReadTopologyFile(topologyFile)[0];

        /// <summary>
        /// Match is fed three forms of hardware: a frame topology, a DeviceHandle around it, and a
        /// layout file path. Sample 1 fits the PSSC type and not the BDH type, and the SmartHil
        /// variant fits the other way round.
        /// </summary>
        [Fact]
        public void ApplicationsMatchTheirHardware()
        {
            var match = new ApplicationCompare();
            Frame.ITopology rapidPro = Hardware(Layouts.Sample(1));
            string smartHil = WithDevice("SmartHil");

            Assert.True(match.Match(rapidPro, Pssc));
            Assert.False(match.Match(rapidPro, Bdh));
            Assert.True(match.Match(new DeviceHandle(rapidPro), Pssc));
            Assert.False(match.Match(new DeviceHandle(rapidPro), Bdh));
            Assert.True(match.Match(smartHil, Bdh));
            Assert.False(match.Match(smartHil, Pssc));
        }

        /// <summary>
        /// A layout whose device is "Other" matches neither type. Inputs that carry no usable
        /// hardware still match: an empty temp file, a handle around a null device item, and type
        /// number 7.
        /// </summary>
        [Fact]
        public void UnknownHardwareMatchesNoApplicationAndTooLittleInformationMatchesAny()
        {
            var match = new ApplicationCompare();
            string other = WithDevice("Other");
            string noTopology = Path.GetTempFileName();

            Assert.False(match.Match(other, Pssc));
            Assert.False(match.Match(other, Bdh));
            Assert.True(match.Match(noTopology, Pssc));
            Assert.True(match.Match(new DeviceHandle(new DeviceListItem(null)), Pssc));
            Assert.True(match.Match(Hardware(Layouts.Sample(1)), 7));
        }

        /// <summary>
        /// The detected hardware is sample 2, wrapped with an HWSysSpec that has no configuration.
        /// </summary>
        [Fact]
        public void TheConfigurationIsCheckedAgainstDetectedHardware()
        {
            HWSysSpec hwSystem = Layouts.System(Layouts.Sample(1));
            var manager = new RecordingManager();
            var detected = new PSSCTopology(Hardware(Layouts.Sample(2)), new HWSysSpec(null));

            // The boolean result is true even though differences are reported through the manager.
            Assert.True(hwSystem.CheckCompatibility(detected, manager));

            // The list is compared in order. It holds the component call with 211 and 13, the
            // messages under SC 1 with codes 2, 5, 3 and 4, and one message with code 1 under SC
            // 2. Changing the order in which differences are reported breaks this assertion.
            Assert.Equal(new[]
            {
                "open component HWSystem 211 13", "open SC 1", "2: ", "5: Gain factor, 2, 4", "3: Offset (V)", "4: Input range (V)",
                "close SC 1", "open SC 2", "1: SC 2, 2, 1", "close SC 2", "close component",
            }, manager.Calls);
            // The same pair of topologies rated through TopologyApplicationCompare, with a null
            // manager, gives Incompatible, so this rating and the boolean from CheckCompatibility
            // are separate results.
            Assert.Equal(HWTCompatibility.Incompatible,
                         new TopologyApplicationCompare().CheckCompatibility(hwSystem.TreeRoot, new DeviceListItem(detected.HWTopology), null));
        }

        /// <summary>
        /// Each case edits sample 1 in one spot and checks the rating against the unchanged system.
        /// The edit anchored at SC 2 gives Incompatible, "=":2 to "=":4 in SC 1 gives the
        /// basic-data rating, "1.2" to "1.3" in SC 1 gives DataMismatch, and no edit gives
        /// Compatible.
        /// </summary>
        [Fact]
        public void TheRatingIsTheWorstDifference()
        {
            HWSysSpec hwSystem = Layouts.System(Layouts.Sample(1));
            var compare = new TopologyApplicationCompare();
            HWTCompatibility Rating(string file) => compare.CheckCompatibility2(hwSystem, new DeviceListItem(Hardware(file)), null);

            Assert.Equal(HWTCompatibility.Incompatible, Rating(Layouts.Variant((Sc2, null, null))));
            Assert.Equal(HWTCompatibility.Compatible_Except_BasicHwData_or_HwOptions, Rating(Layouts.Variant((Sc1, "\"=\":2,", "\"=\":4,"))));
            Assert.Equal(HWTCompatibility.DataMismatch, Rating(Layouts.Variant((Sc1, "1.2", "1.3"))));
            Assert.Equal(HWTCompatibility.Compatible, Rating(Layouts.Sample(1)));
        }

        [Fact]
        public void AnApplicationThatDoesNotFitTheHardwareIsIncompatibleWithoutComparing()
        {
            HWSysSpec bdh = Layouts.System(Layouts.Sample(1), "BDH");
            var manager = new RecordingManager();

            // The system is read as BDH while the hardware layout carries no SmartHil device.
            HWTCompatibility rating = new TopologyApplicationCompare().CheckCompatibility2(bdh, new DeviceListItem(Hardware(Layouts.Sample(2))), manager);

            Assert.Equal(HWTCompatibility.Incompatible, rating);
            // No callbacks were recorded, so the rating returned before any element comparison was
            // reported.
            Assert.Empty(manager.Calls);
        }

        /// <summary>
        /// The SmartHil variant passes with a BDH system, and the variant with the additional SC 2
        /// edit fails. CompareProxy gives the same two answers as HWSysSpec.CheckCompatibility.
        /// </summary>
        [Fact]
        public void SmartHilHardwareGoesToTheSmartHilCheck()
        {
            HWSysSpec bdh = Layouts.System(Layouts.Sample(1), "BDH");
            PSSCTopology smartHil = Tree(WithDevice("SmartHil"));
            PSSCTopology smartHilWithoutSc2 = Tree(WithDevice("SmartHil", (Sc2, null, null)));

            Assert.True(bdh.CheckCompatibility(smartHil, new RecordingManager()));
            Assert.False(bdh.CheckCompatibility(smartHilWithoutSc2, new RecordingManager()));
            Assert.False(new CompareProxy().CheckCompatibility(bdh, new DeviceListItem(smartHilWithoutSc2.HWTopology), new RecordingManager()));
            Assert.True(new CompareProxy().CheckCompatibility(bdh, new DeviceListItem(smartHil.HWTopology), new RecordingManager()));
        }

        [Fact]
        public void TopologiesAreEqualWhenTheirElementsAndPropertiesAre()
        {
            HWSysSpec hwSystem = Layouts.System(Layouts.Sample(1));
            Frame.ITopology same = Hardware(Layouts.Sample(1));
            Frame.ITopology other = Hardware(Layouts.Sample(2));
            var equal = new TopologyEqualCompare();
            // The comparer is created by its type name and gets its inputs as named properties
            // through PropertySetter, so a rename of the class or of First and Second breaks this
            // test at run time, not at compile time.
            var comparer = AssemblyLoader.CreateObject<IComparer>("torneTec.HostCoreServer.HWSystem.Compare.TopologyComparer");

            Assert.True(equal.MatchApplication(hwSystem, new DeviceListItem(same)));
            Assert.False(equal.MatchTreeRoot(hwSystem.TreeRoot, new DeviceListItem(other)));
            PropertySetter.Set(comparer, new Dictionary<string, object> { ["First"] = same, ["Second"] = ((Frame.ITopologyGetter)hwSystem.TreeRoot).HWTopology });
            Assert.True(comparer.Compare());
            // Only Second is passed in this call.
            PropertySetter.Set(comparer, new Dictionary<string, object> { ["Second"] = other });
            Assert.False(comparer.Compare());
        }

        /// <summary>
        /// Extra MetaInformation and Transient nodes under SC 1's properties leave the system equal
        /// to sample 1's hardware, while an extra Calibration node makes it unequal. This holds
        /// whichever side carries the extra node.
        /// </summary>
        [Fact]
        public void IgnoredNodesDoNotCountForEquality()
        {
            var item = new DeviceListItem(Hardware(Layouts.Sample(1)));
            string ignored = Layouts.Variant((Sc1, "\"Properties\":{", "\"Properties\":{\"MetaInformation\":{\"Created\":\"today\"},\"Transient\":{\"Busy\":true},"));
            string counted = Layouts.Variant((Sc1, "\"Properties\":{", "\"Properties\":{\"Calibration\":{\"Created\":\"today\"},"));

            Assert.True(new TopologyEqualCompare().MatchTreeRoot(Layouts.System(ignored).TreeRoot, item));
            Assert.False(new TopologyEqualCompare().MatchTreeRoot(Layouts.System(counted).TreeRoot, item));
            Assert.False(new TopologyEqualCompare().MatchTreeRoot(Layouts.System(Layouts.Sample(1)).TreeRoot, new DeviceListItem(Hardware(counted))));
        }

        [Fact]
        public void ExactlyOneNullTopologyIsNotEqual()
        {
            IComparer Comparer(object first, object second)
            {
                var comparer = AssemblyLoader.CreateObject<IComparer>("torneTec.HostCoreServer.HWSystem.Compare.TopologyComparer");
                PropertySetter.Set(comparer, new Dictionary<string, object> { ["First"] = first, ["Second"] = second });
                return comparer;
            }
            Frame.ITopology topology = Hardware(Layouts.Sample(1));

            // When exactly one side is null the result is false, and when both are null it is
            // true.
            Assert.False(Comparer(topology, null).Compare());
            Assert.False(Comparer(null, topology).Compare());
            Assert.True(Comparer(null, null).Compare());
        }

        /// <summary>
        /// Records each callback as one string, in call order. For messages it records the code, a
        /// colon, and the parameters joined by ", ", so a message without parameters shows as "2:
        /// ".
        /// </summary>
        private class RecordingManager : IComparisonManager
        {
            public List<string> Calls { get; } = new List<string>();
            public void OpenComponent(ISystemConfigurationComponent component, string name, int number1, int number2) => Calls.Add($"open component {name} {number1} {number2}");
            public void CloseComponent(ISystemConfigurationComponent component) => Calls.Add("close component");
            public void OpenMissing(IBlock block) => Calls.Add("open " + block.TreeItem.Name);
            public void CloseMissing(IBlock block) => Calls.Add("close " + block.TreeItem.Name);
            public void AddMessage(IMessageParameters message) => Calls.Add($"{message.MessageCode}: {string.Join(", ", message.Parameters.Cast<object>())}");
        }
    }
}
