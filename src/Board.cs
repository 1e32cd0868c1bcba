/*
 * Registers a board with the topology's builder when it is constructed. The base constructor first
 * converts the module position and wraps the data node. The board then packs its analog and
 * digital routing tables into a keyed argument map and passes them to the builder with its name,
 * converted position and data node. The Topology handed in must already exist, because its Builder
 * is what receives the board.
 */
using System;
using torneTec.HostCoreServer.HWSystem.DataStorage;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Frame.CN;
using torneTec.HostCoreServer.HWSystem.Frame.Builder;
using torneTec.HostCoreServer.HWSystem.Legacy;
using torneTec.HostCoreServer.HWSystem.Plugin;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem
{
    public class Board : HardwareObject, IBoard
    {
        #region Constructor

        public Board(string name, HardwareObject parent, ModulePosition pos, uint[][] digitalRouting,
                     uint[][] analogRouting, IConsistentNode dmData, Topology topology)
            : base(pos, dmData)
        {
            // Capacity 2 matches the two routing entries added next. The tables reach the builder
            // only through this map, keyed by these names.
            var arguments = new System.Collections.Generic.Dictionary<string, object>(2);
            arguments.Add("AnalogRouting", analogRouting);
            arguments.Add("DigitalRouting", digitalRouting);
            // RealPosition and Data are already set, because the base constructor ran before this
            // body.
            topology.Builder.CreateBoard(name, RealPosition, Data, arguments);
        }

        #endregion

        #region Public Properties

        public uint[][] AnalogRouting
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public string BoardType
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public System.Collections.Generic.ICollection<IConnector> Connectors
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public uint[][] DigitalRouting
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public System.Collections.Generic.ICollection<IHWModule> SCModules
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        #endregion

        #region Public methods

        #endregion
    }
}
