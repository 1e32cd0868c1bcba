/*
 * Presents a "Board" structure item as an IBoard. It derives the board type from the DS number of
 * its module position and gathers the connectors on its layer from the hardware system's internal
 * topology. All other members are inherited from StructureItemDecorator.
 */
using System;
using System.Collections.Generic;
using torneTec.HostCoreServer.HWSystem.Configuration;
using torneTec.HostCoreServer.HWSystem.Hardware;
using torneTec.HostCoreServer.HWSystem.Legacy;
using torneTec.HostCoreServer.SystemConfiguration;
#pragma warning disable 618

namespace torneTec.HostCoreServer.HWSystem.PSSC.HWConfig
{

  internal class StructureItemBoardDecorator : StructureItemDecorator, IBoard
  { 

    #region internals

    internal StructureItemBoardDecorator(torneTec.HostCoreServer.HWSystem.Configuration.StructureItem structureItem, HWSysSpec hwSystem) : base(structureItem, hwSystem)
    {
    }

    #endregion

    #region IBoard Members

    public uint[][] AnalogRouting
    {
      get { throw new Exception("The method or operation is not implemented."); }
    }

    public string BoardType
    {
      get { return GetPsscBoardType(ModulePosition.DSNumber); }
    }

    /// <summary>
    /// Maps a DS number to a board type name. Example: 1621 gives "SC", and any unlisted number,
    /// including 0, gives an empty string.
    /// </summary>
    internal static string GetPsscBoardType(uint dsNumber)
    {
      switch (dsNumber)
      {
        case 1601:
          return "Control";
        case 1621:
          return "SC";
        case 1651:
          return "Power";
        default:
          return "";
      }
    }

    public ICollection<IConnector> Connectors
    {
      get {
        // Builds a new list on each read. It keeps only the topology connectors whose layer equals
        // this board's layer; for example, a board on layer 2 gets just the layer-2 connectors.
        var list = new List<IConnector>();
        foreach (IConnector connector in HwSystem.InternalTopology.Connectors)
        {
          if (connector.ModulePosition.Layer == ModulePosition.Layer)
          {
            list.Add(connector);
          }
        }
        return list;
      }
    }

    public uint DSNumber
    {
      get { throw new Exception("The method or operation is not implemented."); }
    }

    public uint[][] DigitalRouting
    {
      get { throw new Exception("The method or operation is not implemented."); }
    }

    public ITopology HWTopology
    {
      get { throw new Exception("The method or operation is not implemented."); }
    }

    public ICollection<IHWModule> SCModules
    {
      // This board reports no SC modules (null) and never requires an update.
      get { return null; }
    }

    public bool UpdateRequired
    {
      get { return false; }
    }


    public torneTec.HostCoreServer.HWSystem.Plugin.IVersionCompare VersionPlugin
    {
      get { throw new Exception("The method or operation is not implemented."); }
    }

    #endregion
  }
}
