/*
 * Tests the PSSC wrappers that HWSysSpec builds over a migrated frame topology. It covers
 * deserialising a layout from a file or a stream, and the board, module, channel, pin and
 * computation-node views of sample 1. It also covers how module signals are routed to the
 * computation node or to a rear connector pin, how elements of unknown type are dropped, and how
 * mounting parameters move between a module and a RapidProDevice.
 */
using System.IO;
using System.Linq;
using torneTec.HostCoreServer.Host;
using torneTec.HostCoreServer.HWSystem;
using torneTec.HostCoreServer.HWSystem.Frame.Objects;
using torneTec.HostCoreServer.HWSystem.Migrate;
using torneTec.HostCoreServer.SystemConfiguration;
using Xunit;
using Frame = torneTec.HostCoreServer.HWSystem.Frame;

namespace torneTec.HostCoreServer.Tests
{
    public class HardwareTreeTests
    {
        /// <summary>
        /// Lists the module types of sample 1's nine elements in GetElements order; Board and SC
        /// each appear twice.
        /// </summary>
        private static readonly string[] SampleTypes = { "Rack", "CN", "Board", "MC", "SC", "CON", "Board", "SC", "PS" };

        [Fact]
        public void DeserializerMigratesALayoutFileOrStream()
        {
            var deserializer = new Deserializer();
            Frame.ITopology fromFile = deserializer.Deserialize(Layouts.Sample(1));
            using (var stream = File.OpenRead(Layouts.Sample(1)))
            {
                Frame.ITopology fromStream = deserializer.Deserialize(stream);
                Assert.Equal(SampleTypes, fromStream.GetElements(null).Select(e => e.ModulePosition.ModuleType));
            }
            // Both sources must give the same type sequence, and the file gives the device name
            // "RapidPro".
            Assert.Equal("RapidPro", fromFile.DeviceName);
            Assert.Equal(SampleTypes, fromFile.GetElements(null).Select(e => e.ModulePosition.ModuleType));
        }

        [Fact]
        public void TheHardwareTreeWrapsTheMigratedTopology()
        {
            Topology migrated = Layouts.Migrate(Layouts.Sample(1));
            var device = new RapidProDevice { ProcessorMode = ProcessorState.Running };
            ((FrameTopology)migrated.RealTopology).HardwareAccess = device;
            var hwSystem = new HWSysSpec(new HostSystemConfiguration("PSSC")) { TreeRoot = migrated };
            var topology = (PSSCTopology)hwSystem.Topology;

            Assert.Equal("DS1007", topology.ProcessorType);
            // The topology wrapper is its own HWTopology.
            Assert.Same(topology, ((PSSCHardwareObject)topology).HWTopology);
            Assert.True(topology.Compare(hwSystem.TreeRoot));
            Assert.Equal(ProcessorState.Running, topology.ReadProcessorMode());
            var control = (PSSCBoard)topology.GetElements("Board").First();
            Assert.Equal("Control", control.BoardType);
            Assert.Equal(new[] { "Rear connector 1" }, control.Connectors.Select(c => c.Name));
            Assert.Equal(new[] { "SC 1" }, control.SCModules.Cast<ITreeItem>().Select(m => m.Name));
            // The sub-tree of the control board lists the computation node and SC 1 but not the
            // rear connector, which appears only under Connectors.
            Assert.Equal(new[] { "Computation node", "SC 1" }, control.SubTreeItems.Cast<ITreeItem>().Select(i => i.Name));

            var sc = (PSSCHWModule)topology.GetElements("SC").First();
            Assert.Same(control, ((ITreeItem)sc).Parent);
            Assert.Equal(new[] { "Channel 1", "Channel 2" }, sc.Channels.Cast<ITreeItem>().Select(c => c.Name));
            Assert.Equal(new[] { "X1.1 AIN 1", "X1.3 GND" }, sc.Pins.Select(p => p.Name + " " + p.SignalName));
            var node = (PSSCComputationNode)topology.GetElements("MC").Single();
            Assert.Equal(new[] { "ADC 1", "ADC 2", "DIO 1" }, node.Signals.Values.Select(s => s.Name));

            // Before MakeWriteable, writing the mounting parameters leaves the device empty.
            sc.WriteMountingParameters();
            Assert.Empty(device.MountingParameters);
            sc.MakeWriteable();
            sc.WriteMountingParameters();
            // Changing Gain on the device to 8 and reading back shows 8 in the module's "Mounting
            // Parameters" node.
            device.MountingParameters.Values.Single()["Gain"] = 8;
            sc.ReadMountingParameters();
            Assert.Equal(8, ((IConsistentValue)((IConsistentNode)sc.Properties["Mounting Parameters"])["Gain"]).Value);
        }

        [Fact]
        public void ModuleSignalsAreRoutedToTheComputationNode()
        {
            HWSysSpec hwSystem = Layouts.System(Layouts.Sample(1));
            // Takes the first hardware signal of SC 1, which is routed to the computation node's
            // ADC 1 as an analog signal and has no rear connector pin.
            PSSCHWSignal analog1 = Signals(hwSystem, "SC 1").First();

            var routed = (PSSCCNSignal)((PSSCTopology)hwSystem.Topology).GetRoutedCNSignal(analog1);

            Assert.Equal("ADC 1", routed.Name);
            Assert.Equal(PortType.Analog, routed.SigType);
            Assert.Null(analog1.RearConnectorPin);
        }

        [Fact]
        public void AnUnroutedSignalHasTheRearConnectorPinOfItsSlotWhereThereIsOne()
        {
            HWSysSpec hwSystem = Layouts.System(Layouts.Sample(1));
            // An SC 1 signal at SignalPosition(0, 2, Analog) is not routed but has rear pin X1.2.
            // The single signal of SC 2 has neither a route nor a rear pin.
            PSSCHWSignal atConnector = Signals(hwSystem, "SC 1").Single(s => s.SignalPosition.Equals(new SignalPosition(0, 2, PortType.Analog)));
            PSSCHWSignal withoutConnector = Signals(hwSystem, "SC 2").Single();

            Assert.Equal("X1.2", atConnector.RearConnectorPin.Name);
            Assert.Null(((PSSCTopology)hwSystem.Topology).GetRoutedCNSignal(atConnector));
            Assert.Null(withoutConnector.RearConnectorPin);
            Assert.Null(((PSSCTopology)hwSystem.Topology).GetRoutedCNSignal(withoutConnector));
        }

        [Fact]
        public void ElementsOfAnUnknownTypeAreLeftOut()
        {
            // The first edit turns PS 1's type into XYZ, and the second adds a "No type" entry
            // with Pin 5 before DIO 1.
            string file = Layouts.Variant(("\"PS 1\"", "\"PS\"]", "\"XYZ\"]"), ("\"DIO 1\"", "\"DIO 1\":{", "\"No type\":{\"Pin\":5},\"DIO 1\":{"));

            var hwSystem = Layouts.System(file);
            var topology = (PSSCTopology)hwSystem.Topology;

            Assert.DoesNotContain(topology.GetElements(null), e => e.Name == "PS 1");
            // PS 1 is dropped from the elements, leaving eight, and the "No type" entry is not
            // among the node's signals. AllChannels still holds a channel whose parent block is PS
            // 1.
            Assert.Equal(8, topology.GetElements(null).Count);
            Assert.Equal(new[] { "ADC 1", "ADC 2", "DIO 1" }, ((PSSCComputationNode)topology.GetElements("MC").Single()).Signals.Values.Select(s => s.Name));
            Assert.Contains(hwSystem.AllChannels, c => ((IBlock)((ISubBlock)c).ParentBlock).TreeItem.Name == "PS 1");
        }

        [Fact]
        public void ChannelNumbersStartAtOne()
        {
            var sc = (PSSCHWModule)Layouts.System(Layouts.Sample(1)).Topology.GetElements("SC").First();

            // Channel 0 gives null and channel 1 is "Channel 1".
            Assert.Null(sc.GetHWChannel(0));
            Assert.Equal("Channel 1", ((ITreeItem)sc.GetHWChannel(1)).Name);
        }

        /// <summary>
        /// Finds the named block through Layouts.Item and collects the hardware signals of all its
        /// inner ports, port by port.
        /// </summary>
        private static PSSCHWSignal[] Signals(HWSysSpec hwSystem, string module) =>
            ((IBlock)Layouts.Item(hwSystem.TreeRoot, module)).InnerPorts.Cast<IModulePort>().SelectMany(p => p.GetHWSignals()).Cast<PSSCHWSignal>().ToArray();
    }
}
