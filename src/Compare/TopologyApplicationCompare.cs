/*
 * Rates how well a live hardware topology fits a stored system specification, returning an
 * HWTCompatibility and, when a comparison manager is supplied, reporting each difference to it as
 * messages. Each entry point stores the manager, unwraps its root, checks the application type
 * (the internal overload skips this) and hands off to the private CheckCompatibility, which resets
 * the running rating and brackets CompareConfiguration with a component context. For each
 * specified block that pass looks up the module at the same position and runs the missing-module,
 * basic-information and mounting-parameter checks. These checks share the equals and manager
 * fields and only raise equals through SetEquality, so the worst finding wins and two comparisons
 * running at once on one instance would share that state.
 */
using System;
using System.Collections.Generic;

using torneTec.Hcs.HWSystem.PSSC.Configuration;
using torneTec.Hcs.HWSystem.PSSC.HWConfig;
using torneTec.HostCoreServer.DeviceListProvider.ComAccess;
using torneTec.HostCoreServer.HWSystem.Configuration;
using torneTec.HostCoreServer.HWSystem.Configuration.Interfaces.ComAccess;
using torneTec.HostCoreServer.HWSystem.DataStorage;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Hardware;
using torneTec.HostCoreServer.HWSystem.Messages;
using torneTec.HostCoreServer.HWSystem.PSSC.HWConfig;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem.Compare
{
  using torneTec.HostCoreServer.HWSystem.Frame;
  /// <summary>
  /// Compares <see cref="ITopology"/> to the <see cref="ITreeItem"/>.
  /// </summary>
  public class TopologyApplicationCompare: ITopologyApplicationCompare, ISmartHilCompare
  {
    /// <summary>
    /// Accumulated worst result across the checks of one call; only ever raised through
    /// SetEquality, and reset to Compatible when a comparison starts.
    /// </summary>
    private HWTCompatibility equals = HWTCompatibility.Compatible;

    /// <summary>
    /// Set by every entry point before the comparison runs and read by the private helpers; when
    /// null, ratings are still computed but no contexts are opened and no messages are sent.
    /// </summary>
    private IComparisonManager manager;

    /// <summary>
    /// Checks the compatibility.
    /// </summary>
    /// <param name="treeRoot">The tree root.</param>
    /// <param name="topology">The topology.</param>
    /// <param name="manager">The manager.</param>
    /// <returns><see cref="HWTCompatibility.DataMismatch"/> data is mismathing or the modules can not be found <see cref="HWTCompatibility.Compatible"/>.</returns>
    public HWTCompatibility CheckCompatibility(ITreeItem treeRoot,
      DeviceListProvider.ComAccess.IHardwareItem topology,
      IComparisonManager manager)
    {
      this.manager = manager;
      // A decorator around the wrapper is unwrapped first, otherwise the TopologyWrapper cast
      // below would give null and the result would stay Incompatible.
      if (treeRoot is TopologyDecorator)
      {
        treeRoot = ((TopologyDecorator)treeRoot).DecoratedObject;
      }
      TopologyWrapper wrapper = treeRoot as TopologyWrapper;
      // Stays Incompatible when the root is not a TopologyWrapper or the application type does not
      // match, and in those cases the manager is never called.
      HWTCompatibility returnValue = HWTCompatibility.Incompatible;
      if (wrapper != null)
      {
        if (CompareTopologyType(topology, wrapper.Application))
        {
          // No component is passed on this path, so the manager's OpenComponent and CloseComponent
          // receive null.
          returnValue = CheckCompatibility(GetTopology(topology),
            wrapper.Application, null);
        }
      }

      return returnValue;
    }

    public HWTCompatibility CheckCompatibility2(ISystemConfigurationComponent treeRoot,
      DeviceListProvider.ComAccess.IHardwareItem topology,
      IComparisonManager manager)
    {
      this.manager = manager;
      // Same flow as CheckCompatibility, but for an HWSysSpec root, which is also handed on as the
      // component that the manager opens and closes.
      HWSysSpec wrapper = treeRoot as HWSysSpec;
      HWTCompatibility returnValue = HWTCompatibility.Incompatible;
      if (wrapper != null)
      {
        if (CompareTopologyType(topology, wrapper.SystemSpecification))
        {
          returnValue = CheckCompatibility(GetTopology(topology),
            wrapper.SystemSpecification, treeRoot);
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Sets no state and sends no messages: all three nodes are compared, the diffs are discarded,
    /// and any single mismatch gives DataMismatch.
    /// </summary>
    internal static HWTCompatibility CompareBasicTopologyDataModel(PSSCHardwareObject oldBlock, PSSCHardwareObject hwModule)
    {
      bool returnValue = true;
      IElementDiff<IConsistentElement> module;
      if (!CheckDifference(oldBlock.Properties, hwModule.Properties, "Version", out module))
        returnValue = false;
      if (!CheckDifference(oldBlock.Properties, hwModule.Properties, "Info", out module))
        returnValue = false;
      if (!CheckDifference(oldBlock.Properties, hwModule.Properties, "General", out module))
        returnValue = false;
      if (!returnValue)
      {
        return HWTCompatibility.DataMismatch;
      }
      return HWTCompatibility.Compatible;
    }

    internal static HWTCompatibility GetHighestIncompatibility(HWTCompatibility returnValue,
      HWTCompatibility result)
    {
      // Picks the greater value by enum order, so a rating that ranks below the current one leaves
      // the current one in place.
      return returnValue > result ? returnValue : result;
    }

    /// <summary>
    /// Returns true when a missing context was opened for the block, so the caller knows to close
    /// it later; with no manager it still returns true on a mismatch even though nothing was
    /// opened. A mismatch rates the comparison DataMismatch.
    /// </summary>
    private bool CheckBasicInformations(IBlock oldBlock, IHardwareObject hwModule)
    {
      bool returnValue = false;
      if (!CompareBasicInformations(oldBlock, hwModule))
      {
        returnValue = true;
        SetEquality(HWTCompatibility.DataMismatch);
        if (manager != null)
        {
          manager.OpenMissing(oldBlock);
          manager.AddMessage(new MessageParameter(new ParameterChanged()));
        }
      }
      return returnValue;
    }

    private HWTCompatibility CheckCompatibility(ITopology newTopo, HWSystemSpecification parent, ISystemConfigurationComponent component)
    {
      equals = HWTCompatibility.Compatible;
      // The inner finally closes the component even when the comparison throws; the outer catch
      // then swallows any exception, including one from OpenComponent or CloseComponent, and rates
      // the result Incompatible.
      try
      {
        try
        {
          if (manager != null)
          {
            manager.OpenComponent(component, "HWSystem", 211, 13);
          }

          CompareConfiguration(manager, parent, newTopo);
        }
        finally
        {
          if (manager != null)
          {
            manager.CloseComponent(component);
          }
        }
      }
      catch (Exception)
      {
        SetEquality(HWTCompatibility.Incompatible);
      }
      return equals;
    }

    /// <summary>
    /// Outcome by where the named child node exists: in neither, true; in only one, false with diff
    /// left null; in both, false only when their diff is non-null and non-empty, and diff is then
    /// left set for the caller.
    /// </summary>
    private static bool CheckDifference(IConsistentNode oldBlock, IConsistentNode hwModule,
      string element, out IElementDiff<IConsistentElement> diff)
    {
      diff = null;
      bool returnValue = true;
      bool oldBlockHasProperties = false;

      IConsistentNode oldBlockProperties;
      if (oldBlock.TryGetNode(element, out oldBlockProperties))
      {
        oldBlockHasProperties = true;
      }

      IConsistentNode hwModuleProperties;
      if (hwModule.TryGetNode(element, out hwModuleProperties))
      {
        if (!oldBlockHasProperties)
        {
          returnValue = false;
        }
        else
        {
          diff = oldBlockProperties.GetElementDiffTo(hwModuleProperties);
          if (diff != null && diff.Count != 0)
          {
            returnValue = false;
          }
        }
      }
      else if (oldBlockHasProperties)
      {
        returnValue = false;
      }
      return returnValue;
    }

    private void CheckIfConfigurationGetsInvalid(BlockWrapper oldBlock, IHardwareObject hwModule)
    {
    }

    /// <summary>
    /// Takes and returns the flag saying a missing context is already open for this block, so an
    /// OpenMissing done by CheckBasicInformations is reused and CloseContext closes it once.
    /// </summary>
    private bool CheckMountingParameters(BlockWrapper oldBlock, IHardwareObject hwModule, bool matchContextOpened)
    {
      IElementDiff<IConsistentElement> elementDiff;
      if (!CheckDifference(oldBlock.TreeItem.Properties, GetNode(hwModule.Properties), "Mounting Parameters",
         out elementDiff))
      {
        // A mismatch only lowers the rating to Compatible_Except_BasicHwData_or_HwOptions; when
        // the node exists on one side only, elementDiff stays null, so the rating drops but no
        // messages follow.
        SetEquality(HWTCompatibility.Compatible_Except_BasicHwData_or_HwOptions);
      }


      // Only a non-empty diff between nodes present on both sides yields per-element messages, and
      // the context is opened just before them if it is not open yet.
      if (elementDiff != null && elementDiff.Count != 0)
      {
        if (!matchContextOpened && manager != null)
        {
          matchContextOpened = true;
          manager.OpenMissing(oldBlock);
        }

        TranslateComparisonElements(oldBlock, hwModule);
        RecurseDiff(elementDiff, manager);
      }
      return matchContextOpened;
    }

    private static void CloseContext(IComparisonManager manager, IBlock oldBlock, bool matchContextOpened)
    {
      // Closes the context only when one was opened for this block and a manager exists to close
      // it.
      if (manager != null & matchContextOpened)
      {
        manager.CloseMissing(oldBlock);
      }
    }

    /// <summary>
    /// Stops at the first differing node, unlike CompareBasicTopologyDataModel; General is not
    /// checked here.
    /// </summary>
    private static bool CompareBasicInformations(IBlock oldBlock, IHardwareObject hwModule)
    {
      IElementDiff<IConsistentElement> module;
      if (!CheckDifference(oldBlock.TreeItem.Properties,
        GetNode(hwModule.Properties), "Version", out module))
        return false;
      if (!CheckDifference(oldBlock.TreeItem.Properties,
        GetNode(hwModule.Properties), "Info", out module))
        return false;
      return true;
    }

    private void CompareConfiguration(IComparisonManager manager,
      HWSystemSpecification parent, ITopology newTopo)
    {
      // Iterates the specified blocks, not the topology's modules, so extra modules present only
      // in the topology produce no finding here.
      List<ModulePosition> missingModules = new List<ModulePosition>();
      foreach (BlockWrapper oldBlock in parent)
      {
        missingModules.Add(oldBlock.ModulePosition);
        // Modules are matched by position only; a block with no module at its position is rated
        // Incompatible.
        IHardwareObject hwModule = newTopo.GetHWObject(oldBlock.ModulePosition);
        if (hwModule == null)
        {
          //compare not succesfull
          RequiredModuleIsMissing(oldBlock);
        }
        else
        {
          CheckIfConfigurationGetsInvalid(oldBlock, hwModule);
          // The flag threads through both checks so that a single OpenMissing and CloseMissing
          // pair brackets every message for this block.
          bool matchContextOpened = CheckBasicInformations(oldBlock, hwModule);
          matchContextOpened = CheckMountingParameters(oldBlock, hwModule, matchContextOpened);
          CloseContext(manager, oldBlock, matchContextOpened);
        }
      }
    }

    private static bool CompareTopologyType(DeviceListProvider.ComAccess.IHardwareItem topology, HWSystemSpecification wrapper)
    {
      Comparer check = new Comparer();
      check.Application = wrapper.ApplicationType;
      // The direct cast throws InvalidCastException for a topology without ITopologyGetter, and on
      // the public paths this runs outside the try in the private CheckCompatibility, so the
      // exception reaches the caller.
      check.HardwareItem = ((ITopologyGetter)topology).HWTopology;
      return check.Compare();
    }

    /// <summary>
    /// Joins the non-null items with "; ": items 1, null, 3 give "1; 3", and an empty or all-null
    /// collection gives an empty string.
    /// </summary>
    private static string GetCollectionValue(System.Collections.ICollection oldValueCollection)
    {
      System.Text.StringBuilder oldValueBuilder = new System.Text.StringBuilder();
      foreach (object item in oldValueCollection)
      {
        if (item != null)
        {
          if (oldValueBuilder.Length != 0)
          {
            oldValueBuilder.Append("; ");
          }
          oldValueBuilder.Append(item.ToString());
        }
      }
      return oldValueBuilder.ToString();
    }

    /// <summary>
    /// Gets the display name.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns>
    /// The display name or (if not available) the name.
    /// </returns>
    private static string GetDisplayName(IConsistentElement element)
    {
      object tagValue;
      if (element.Tags.TryGetValue("DisplayName", out tagValue))
      {
        return tagValue.ToString();
      }
      else
      {
        return element.Name;
      }
    }

    /// <summary>
    /// Gets the display value.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <returns>
    /// The display value or (if not available) the value.
    /// </returns>
    private static string GetDisplayValue(IConsistentValue element)
    {
      string displayValue = "";
      object tagValue;
      if (element.Tags.TryGetValue("DisplayValue_", out tagValue))
      {
        return tagValue.ToString();
      }
      else
      {
        // Without the tag, a null value shows as an empty string, a collection value as its items
        // joined by GetCollectionValue, and any other value through ToString.
        if (element.Value != null)
        {
          System.Collections.ICollection oldValueCollection = element.Value as System.Collections.ICollection;
          if (oldValueCollection != null)
          {
            displayValue = GetCollectionValue(oldValueCollection);
          }
          else
          {
            displayValue = element.Value.ToString();
          }
        }
      }
      return displayValue;
    }

    private static IConsistentNode GetNode(INode node)
    {
      // Returns null when the properties are not an IDataModelNode, and CheckDifference then
      // receives that null as the hardware side.
      IDataModelNode dataModelNode = node as IDataModelNode;
      if (dataModelNode != null)
      {
        return dataModelNode.ConsistentNode;
      }
      return null;
    }

    private static ITopology GetTopology(object treeRoot)
    {
      // Null when the object exposes no ITopologyGetter.
      ITopologyGetter getter = treeRoot as ITopologyGetter;
      if (getter != null)
      {
        return getter.HWTopology;
      }
      return null;
    }

    private static void RecurseDiff(IElementDiff<IConsistentElement> diff, IComparisonManager manager)
    {
      // Only value-level diffs produce a message: Delete gives MountingMissing, Insert gives
      // NewMounting, and Update gives MountingChanged with old and new display values; any other
      // entry sends nothing but still has its children walked.
      if (diff != null)
      {
        IConsistentValue oldElem = diff.OldElement as IConsistentValue;
        IConsistentValue newElem = diff.NewElement as IConsistentValue;
        Messages.BaseMessage message = null;
        switch (diff.Difference)
        {
          case DifferenceKind.Delete:
            if (oldElem != null)
            {
              message = new Messages.MountingMissing(GetDisplayName(oldElem));
            }
            break;
          case DifferenceKind.Insert:
            if (newElem != null)
            {
              message = new Messages.NewMounting(GetDisplayName(newElem));
            }
            break;
          case DifferenceKind.Update:
            if (oldElem != null && newElem != null)
            {
              message = new Messages.MountingChanged(GetDisplayName(oldElem), GetDisplayValue(oldElem),
                GetDisplayValue(newElem));
            }
            break;
        }
        if (message != null && manager != null)
        {
          manager.AddMessage(new MessageParameter(message));
        }

        // Child diffs are walked depth first, so nested parameter changes are reported after their
        // parent's message.
        foreach (IElementDiff<IConsistentElement> item in diff)
        {
          RecurseDiff(item, manager);
        }

      }
    }

    private void RequiredModuleIsMissing(BlockWrapper oldBlock)
    {
      // Opens and closes its own missing context around the single ModuleMissing message, which
      // carries the block name, layer and slot, so CompareConfiguration needs no CloseContext on
      // this path.
      SetEquality(HWTCompatibility.Incompatible);
      if (manager != null)
      {
        manager.OpenMissing(oldBlock);
        manager.AddMessage(new MessageParameter(new ModuleMissing(oldBlock.Name,
          oldBlock.ModulePosition.Layer.ToString(),
          oldBlock.ModulePosition.Slot.ToString())));
        manager.CloseMissing(oldBlock);
      }
    }

    private void SetEquality(HWTCompatibility newValue)
    {
      // Raises but never lowers the running rating.
      this.equals = GetHighestIncompatibility(this.equals, newValue);
    }

    private void Translate(IAdapterPlugin adapterObject)
    {
    }

    private void TranslateComparisonElements(BlockWrapper oldBlock, IHardwareObject hwModule)
    {
    }

    #region ComAccess
    bool ISmartHilCompare.CheckCompatibility(ISystemConfigurationComponent treeRoot, DeviceListProvider.ComAccess.IHardwareItem topology, IComparisonManager manager)
    {
      // Callers of this interface get true whatever the rating; the findings reach them only
      // through messages sent to the manager.
      CheckCompatibility2(treeRoot, topology, manager);
      return true;
    }
    #endregion  // ComAccess

    internal bool CheckCompatibility(HWSysSpec hWSysSpec, ITreeItem treeRoot, IComparisonManager manager)
    {
      this.manager = manager;
      // Unlike the public overloads this skips the application-type check and reads the topology
      // from treeRoot rather than from a hardware item, and the rating is not returned, only true.
      CheckCompatibility(GetTopology(treeRoot),
        hWSysSpec.SystemSpecification, hWSysSpec);
      return true;
    }
  }
}
