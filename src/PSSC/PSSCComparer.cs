/*
 * Orders and parents module positions for the "PSSC" context and passes its XML file name to the
 * base comparer. Beneath a Board, which children are kept and which parents count as real depends
 * on the board's DS number together with the child's type, layer and single-unit flag. Boards
 * returned with DS number 0 are copied with a DS number derived from the child, using the same
 * rules.
 */
using System.Collections.Generic;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.RapidProPlugin;

namespace torneTec.HostCoreServer.HWSystem.PSSC
{
  using torneTec.HostCoreServer.HWSystem.Frame;
  [ModulePositionCompare(Context = "PSSC")]
  public class PsscComparer
    : ModulePositionCompare
  {
    #region constructor
    public PsscComparer()
      : base("torneTec.HostCoreServer.HWSystem.PSSCApplication.xml")
    {
      // left empty intentionally
    }
    #endregion

    #region public methods

    public override IList<ModulePosition> GetDirectSubelements(IEnumerable<ModulePosition> modules, ModulePosition parent)
    {
      // For non-board parents the base result is returned unchanged. Under a Board, each child
      // passes at most one of the checks below, because those checks differ by module type or by
      // the board's DS number, so no child is added twice.
      var subElements = base.GetDirectSubelements(modules, parent);
      IList<ModulePosition> ret;

      if (parent.ModuleType == "Board")
      {
        ret = new List<ModulePosition>();
        foreach (ModulePosition subelement in subElements)
        {
          bool isSingle = IsSingleUnit(subelement);
          if (subelement.ModuleType == "MC" && parent.DSNumber == 1601)
          {
            ret.Add(subelement);
          }
          if (subelement.ModuleType == "PS" && parent.DSNumber == 1651)
          {
            ret.Add(subelement);
          }

          if (IsScUnit(parent, subelement, isSingle))
          {
            ret.Add(subelement);
          }

          if (IsCuUnit(parent, subelement, isSingle))
          {
            ret.Add(subelement);
          }
        }
      }
      else
      {
        ret = subElements;
      }

      return ret;
    }

    protected override uint GetVirtualDsNumber(string parentType, ModulePosition child)
    {
      // Only children of a Board get a virtual DS number, taken from the same rules as
      // GetDsNumber. Any other parent type gives 0.
      if (parentType == "Board")
      {
        return GetDsNumber(child);
      }

      return 0;
    }

    protected override bool IsRealParent(ModulePosition parent, ModulePosition module)
    {
      bool isParent = false;
      // The base class must accept the pairing first. After that, the same type, layer and
      // DS-number rules as in GetDirectSubelements decide.
      if (base.IsRealParent(parent, module))
      {
        bool isSingle = IsSingleUnit(module);
        if (IsScUnit(parent, module, isSingle))
        {
          isParent = true;
        }

        if (IsCuUnit(parent, module, isSingle))
        {
          isParent = true;
        }

        if (module.ModuleType == "PS" && parent.DSNumber == 1651)
        {
          isParent = true;
        }
        if (module.ModuleType == "MC" && parent.DSNumber == 1601)
        {
          isParent = true;
        }
      }
      return isParent;
    }
    #endregion

    #region private methods

    private static bool IsSingleUnit(ModulePosition module)
    {
      RapidProPosition rapidProPosition = module as RapidProPosition;
      // Only a RapidProPosition can be a single unit; any other position counts as not single.
      return rapidProPosition != null && rapidProPosition.IsSingleUnit;
    }

    private static bool IsCuUnit(ModulePosition parent, ModulePosition module, bool singleUnit)
    {
      return NeedsCuUnit(module, singleUnit) && parent.DSNumber == 1601;
    }

    private static bool NeedsCuUnit(ModulePosition module, bool singleUnit)
    {
      // An SC on layer 1 that is not a single unit. Its parent must be board 1601.
      return module.ModuleType == "SC" && !singleUnit && module.Layer == 1;
    }

    private static bool IsScUnit(ModulePosition parent, ModulePosition module, bool singleUnit)
    {
      return parent.DSNumber == 1621 && NeedsScUnit(module, singleUnit);
    }

    private static bool NeedsScUnit(ModulePosition module, bool singleUnit)
    {
      // An SC that is a single unit on layer 1, or any SC on another layer. Example: an SC on
      // layer 2 qualifies whether single or not. This test never overlaps NeedsCuUnit.
      return module.ModuleType == "SC" && ((singleUnit && module.Layer == 1) || module.Layer != 1);
    }

    private static uint GetDsNumber(ModulePosition child)
    {
      // The result depends on the child: PS gives 1651, MC gives 1601, an SC gives 1601 or 1621 by
      // the two SC rules, and any other type gives 0. The checks exclude each other, so their
      // order does not change the result.
      bool isSingle = IsSingleUnit(child);

      uint dsNumber = 0;
      if (child.ModuleType == "PS")
      {
        dsNumber = 1651;
      }

      if (NeedsCuUnit(child, isSingle))
      {
        dsNumber = 1601;
      }

      if (NeedsScUnit(child, isSingle))
      {
        dsNumber = 1621;
      }

      if (child.ModuleType == "MC")
      {
        dsNumber = 1601;
      }

      return dsNumber;
    }

    public override ModulePosition GetParentOrDummy(IEnumerable<ModulePosition> realModules, ModulePosition child)
    {
      ModulePosition ret = base.GetParentOrDummy(realModules, child);
      // The base result is left unchanged unless it is a Board with DS number 0. In that case it
      // is replaced by a copy, so the original position object is not altered. Example: a PS child
      // turns a DS-0 board into a copy with DS number 1651.
      if (ret != null && ret.ModuleType == "Board" && ret.DSNumber == 0)
      {
        ret = Copy(ret, GetDsNumber(child));
      }

      return ret;
    }

    private static ModulePosition Copy(ModulePosition position, uint dsNumber)
    {
      // Keeps system, rack, layer, board and slot. Only the DS number changes, and the type is set
      // to "Board".
      return new ModulePosition(position.System, position.Rack, position.Layer, position.Board, position.Slot,
                                dsNumber, "Board");
    }
    #endregion
  }
}
