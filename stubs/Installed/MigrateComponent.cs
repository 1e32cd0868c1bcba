// Stand-in for the host's migrate component: reads a saved layout, written in the topology file
// format of TopologyFile, and builds the plug-in's Topology through its Rack, Board, Connector,
// ComputationNode and HWModule classes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.HostCoreServer.HWSystem;
using torneTec.HostCoreServer.HWSystem.Frame.Objects;
using torneTec.HostCoreServer.HWSystem.Legacy;

namespace torneTec.HostCoreServer.Installed
{
    public class MigrateComponent : IMigrate
    {
        public object ImportTopology(string filename)
        {
            IList<LayoutRecord> records = TopologyFile.ReadRecords(filename);
            if (records.Count == 0 || records[0].Kind != "Topology")
            {
                throw new InvalidDataException(filename + " holds no topology");
            }

            var topology = new Topology(records[0].Name, ModulePositionWrapper.Convert(records[0].Position));
            foreach (LayoutRecord r in records.Skip(1))
            {
                ModulePosition position = ModulePositionWrapper.Convert(r.Position);
                IConsistentNode data = r.Properties ?? new ConsistentNode("Properties");
                object Inventory(string key) => r.Inventory.TryGetValue(key, out object value) ? value : null;
                switch (r.Kind)
                {
                    case "Rack":
                        new Rack(r.Name, topology, position, data, topology);
                        break;
                    case "Board":
                        new Board(r.Name, topology, position, Inventory("DigitalRouting") as uint[][], Inventory("AnalogRouting") as uint[][], data, topology);
                        break;
                    case "Connector":
                        new Connector(r.Name, topology, position, data, topology);
                        break;
                    case "ComputationNode":
                        new ComputationNode(r.Name, topology, position, data, topology);
                        break;
                    case "HWModule":
                        var inventory = new HWModuleInitParameter
                        {
                            AnaChnlMap = Inventory("AnaChnlMap"),
                            DigChnlMap = Inventory("DigChnlMap"),
                            IopChnlMap = Inventory("IopChnlMap"),
                            DigInMask = Inventory("DigInMask"),
                            SlotChanNo = Inventory("ChnlCnt"),
                            GenericFlags = Inventory("GenericFlags"),
                            DiagInfoMask = Inventory("DiagInfoMask"),
                            DigOutMask = Inventory("DigOutMask"),
                        };
                        new HWModule(r.Name, topology, position, data, inventory, topology);
                        break;
                    default:
                        throw new InvalidDataException("Unknown kind " + r.Kind);
                }
            }
            return topology;
        }
    }
}
