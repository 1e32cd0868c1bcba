// Stand-in for the host's topology files and the topology deserializer registered for "Topology":
// the file format that FrameTopology.Save writes and that layouts are written in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using torneTec.HostCoreServer.HWSystem.DataStorage;

namespace torneTec.HostCoreServer.HWSystem.Frame.Objects
{
    /// <summary>One hardware object of a topology file, as the builder registers it.</summary>
    public class LayoutRecord
    {
        public string Kind { get; set; }
        public string Name { get; set; }
        public ModulePosition Position { get; set; }
        public string Device { get; set; }
        public IDictionary<string, object> Inventory { get; set; }
        public ConsistentNode Properties { get; set; }
    }

    /// <summary>
    /// A topology file holds one JSON object a line, the topology first:
    /// {"Kind": "Board", "Name": "...", "Position": [system, rack, layer, board, slot, ds, "type"],
    /// "Device": "RapidPro" (topology only), "Inventory": {...}, "Properties": {...}}. Kind is the
    /// builder call: Topology, Rack, Board, Connector, ComputationNode or HWModule. In Properties an
    /// object is a node and anything else a value; an object with a "=" member is a value whose
    /// other members are its tags. Whole numbers read as int, lists of numbers as uint[] and lists
    /// of lists as uint[][]. Empty lines and lines starting with # are skipped.
    /// </summary>
    public static class TopologyFile
    {
        public static IList<LayoutRecord> ReadRecords(string file) =>
            File.ReadLines(file).Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#")).Select(ReadRecord).ToList();

        /// <summary>The topology of the file, built through a new builder; null when the file holds none.</summary>
        public static ITopology Read(string file)
        {
            IList<LayoutRecord> records;
            try
            {
                records = ReadRecords(file);
            }
            catch (JsonException)
            {
                return null;
            }
            if (records.Count == 0 || records[0].Kind != "Topology")
            {
                return null;
            }

            var builder = new TopologyBuilder();
            builder.CreateTopology(records[0].Name, records[0].Position);
            builder.SetSystemType(records[0].Device);
            ITopology topology = builder.CreateTopology(records[0].Name);
            foreach (LayoutRecord r in records.Skip(1))
            {
                INode data = new DataNodeCreator().CreateNode(r.Properties);
                switch (r.Kind)
                {
                    case "Rack": builder.CreateRack(r.Name, r.Position, data); break;
                    case "Board": builder.CreateBoard(r.Name, r.Position, data, r.Inventory); break;
                    case "Connector": builder.CreateConnector(r.Name, r.Position, data); break;
                    case "ComputationNode": builder.CreateIONode(r.Name, r.Position, data); break;
                    case "HWModule": builder.CreateHWModule(r.Name, data, r.Position, r.Inventory); break;
                    default: throw new InvalidDataException("Unknown kind " + r.Kind);
                }
            }
            return topology;
        }

        public static void Write(FrameTopology topology, string file)
        {
            var lines = new[] { (FrameObject)topology }.Concat(topology.Elements).Select(e =>
            {
                var p = e.ModulePosition;
                var json = new JsonObject
                {
                    ["Kind"] = e.Kind,
                    ["Name"] = e.Name,
                    ["Position"] = new JsonArray(p.System, p.Rack, p.Layer, p.Board, p.Slot, p.DSNumber, p.ModuleType),
                };
                if (e == topology)
                {
                    json["Device"] = topology.DeviceName;
                }
                if (e.Arguments.Count > 0)
                {
                    json["Inventory"] = new JsonObject(e.Arguments.Where(a => a.Value != null)
                        .Select(a => KeyValuePair.Create(a.Key, WriteValue(a.Value))));
                }
                if (e.Node != null)
                {
                    json["Properties"] = WriteNode(e.Node);
                }
                return json.ToJsonString();
            });
            File.WriteAllLines(file, lines);
        }

        private static LayoutRecord ReadRecord(string line)
        {
            JsonObject json = JsonNode.Parse(line).AsObject();
            JsonArray p = json["Position"].AsArray();
            return new LayoutRecord
            {
                Kind = (string)json["Kind"],
                Name = (string)json["Name"],
                Position = new ModulePosition((uint)p[0], (uint)p[1], (uint)p[2], (uint)p[3], (uint)p[4], (uint)p[5], (string)p[6]),
                Device = (string)json["Device"],
                Inventory = (json["Inventory"]?.AsObject() ?? new JsonObject()).ToDictionary(m => m.Key, m => ReadValue(m.Value)),
                Properties = json["Properties"] is JsonObject properties ? ReadNode("Properties", properties) : null,
            };
        }

        private static ConsistentNode ReadNode(string name, JsonObject json)
        {
            var node = new ConsistentNode(name);
            foreach (var member in json)
            {
                if (member.Value is JsonObject child && child.ContainsKey("="))
                {
                    var value = node.Set(new ConsistentValue(member.Key, ReadValue(child["="])));
                    foreach (var tag in child.Where(t => t.Key != "="))
                    {
                        value.Tags[tag.Key] = ReadValue(tag.Value);
                    }
                }
                else if (member.Value is JsonObject childNode)
                {
                    node.Set(ReadNode(member.Key, childNode));
                }
                else
                {
                    node.Set(new ConsistentValue(member.Key, ReadValue(member.Value)));
                }
            }
            return node;
        }

        private static JsonObject WriteNode(IConsistentNode node)
        {
            var json = new JsonObject();
            foreach (IConsistentElement element in node)
            {
                if (element is IConsistentNode child)
                {
                    json[element.Name] = WriteNode(child);
                }
                else if (element.Tags.Count == 0)
                {
                    json[element.Name] = WriteValue(((IConsistentValue)element).Value);
                }
                else
                {
                    var value = new JsonObject { ["="] = WriteValue(((IConsistentValue)element).Value) };
                    foreach (var tag in element.Tags)
                    {
                        value[tag.Key] = WriteValue(tag.Value);
                    }
                    json[element.Name] = value;
                }
            }
            return json;
        }

        private static object ReadValue(JsonNode json)
        {
            switch (json)
            {
                case null:
                    return null;
                case JsonArray list when list.Count > 0 && list.All(i => i is JsonArray):
                    return list.Select(i => i.AsArray().Select(n => (uint)n).ToArray()).ToArray();
                case JsonArray list:
                    return list.Select(n => (uint)n).ToArray();
                default:
                    var value = json.AsValue();
                    if (value.TryGetValue(out int number)) return number;
                    if (value.TryGetValue(out double real)) return real;
                    if (value.TryGetValue(out bool flag)) return flag;
                    return (string)value;
            }
        }

        private static JsonNode WriteValue(object value) => value switch
        {
            null => null,
            string text => JsonValue.Create(text),
            IEnumerable list => new JsonArray(list.Cast<object>().Select(WriteValue).ToArray()),
            _ => JsonValue.Create(JsonSerializer.SerializeToElement(value)),
        };
    }

    /// <summary>Reads topology files for the host's comparers.</summary>
    [Serializer("Topology")]
    public class TopologyDeserializer : IDeserializer
    {
        public ITopology Deserialize(string filename) => TopologyFile.Read(filename);
    }
}
