/*
 * Presents a board from the frame-level hardware model through the legacy IBoard interface. Both
 * routing tables are reported as null, and the board type is looked up from the board's DS number.
 * The connector and module lists come from scanning every hardware object in the legacy topology
 * for the right module type on the same layer as this board.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Frame.CN;
using torneTec.HostCoreServer.HWSystem.Legacy;
using torneTec.HostCoreServer.HWSystem.PSSC.HWConfig;
using torneTec.HostCoreServer.HWSystem.Plugin;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem
{
    [Serializable]
    [ComVisible(true)]
    public class PSSCBoard : PSSCHardwareObject, IBoard
    {
        public PSSCBoard(Frame.IBoard board, PSSCTopology topology)
            : base(board, topology)
        {
        }

        #region IBoard Members

        public uint[][] AnalogRouting
        {
            get { return null; }
        }

        public string BoardType
        {
            get { return StructureItemBoardDecorator.GetPsscBoardType(ModulePosition.DSNumber); }
        }

        public ICollection<IConnector> Connectors
        {
            get
            {
                List<IConnector> connectors = new List<IConnector>();
                // Builds a new list on each read. Keys are frame-level positions, while this
                // board's layer comes from its converted ModulePosition. For example, with the
                // board on layer 2, a CON entry on layer 2 is kept and one on layer 3 is skipped.
                foreach (KeyValuePair<torneTec.HostCoreServer.HWSystem.Frame.ModulePosition, PSSCHardwareObject> val in LegacyTopology.HardwareObjects)
                {
                    if (val.Key.ModuleType == "CON")
                    {
                        if (val.Key.Layer == this.ModulePosition.Layer)
                        {
                            // The cast throws InvalidCastException if an entry typed CON is not an
                            // IConnector.
                            connectors.Add((IConnector) val.Value);
                        }
                    }
                }
                return connectors;
            }
        }

        public uint[][] DigitalRouting
        {
            get { return null; }
        }

        public ICollection<IHWModule> SCModules
        {
            get
            {
                List<IHWModule> modules = new List<IHWModule>();
                foreach (KeyValuePair<torneTec.HostCoreServer.HWSystem.Frame.ModulePosition, PSSCHardwareObject> val in LegacyTopology.HardwareObjects)
                {
                    // Both SC and PS module types count as modules here, with the same layer rule
                    // as Connectors.
                    if (val.Key.ModuleType == "SC" || val.Key.ModuleType == "PS")
                    {
                        if (val.Key.Layer == this.ModulePosition.Layer)
                        {
                            modules.Add((IHWModule) val.Value);
                        }
                    }
                }
                return modules;
            }
        }


        #endregion
    }
}
