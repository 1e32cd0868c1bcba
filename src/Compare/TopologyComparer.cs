/*
 * Decides whether two topologies hold the same modules with the same properties. The topologies
 * are injected through the First and Second parameter setters before Compare runs; two nulls count
 * as equal and a single null as unequal. Otherwise the element counts must match, and every module
 * of the first must have a module at the same position in the second whose properties give no
 * diff, stopping at the first failure.
 */
using torneTec.Hcs.HWSystem.PSSC.Configuration;
using torneTec.Hcs.HWSystem.PSSC.HWConfig;

using torneTec.HostCoreServer.AssemblyLoad;
using torneTec.HostCoreServer.HWSystem.DataStorage;
using torneTec.HostCoreServer.HWSystem.Frame;
using System.Collections.Generic;

namespace torneTec.HostCoreServer.HWSystem.Compare
{
  using torneTec.HostCoreServer.HWSystem.Frame;
  internal class TopologyComparer : IComparer
  {
    /// <summary>First topology.</summary>
    private ITopology first;

    /// <summary>Second topology.</summary>
    private ITopology second;

    [torneTec.HostCoreServer.AssemblyLoad.Parameter("First")]
    public ITopology FirstTopology
    {
      set
      {
        first = value;
      }
    }

    [torneTec.HostCoreServer.AssemblyLoad.Parameter("Second")]
    public ITopology SecondTopology
    {
      set
      {
        second = value;
      }
    }

    public bool CanCompare()
    {
      return true;
    }

    public bool Compare()
    {
      if (first == null && second == null)
      {
        return true;
      }
      else if (first != null && second == null)
      {
        return false;
      }
      else if (first == null && second != null)
      {
        return false;
      }
      return CompareTopology();
    }

    private bool CompareTopology()
    {
      ICollection<IHardwareObject> oldElements = first.GetElements(null);
      ICollection<IHardwareObject> newElements = second.GetElements(null);
      // Equal counts plus every first-side position being found in the second mean that no module
      // exists on one side only, provided that positions do not repeat.
      if (oldElements.Count != newElements.Count)
      {
        return false;
      }
      bool returnValue = true;
      foreach (IHardwareObject oldObject in oldElements)
      {
        IHardwareObject newObject = second.GetHWObject(oldObject.ModulePosition);
        if (newObject == null)
        {
          returnValue = false;
          break;
        }
        IConsistentNode oldNode = GetNode(oldObject.Properties);
        IConsistentNode newNode = GetNode(newObject.Properties);
        // Properties that are not data model nodes on either side count as a mismatch.
        if (oldNode == null || newNode == null)
        {
          returnValue = false;
          break;
        }
        IElementDiff<IConsistentElement> diff = oldNode.GetElementDiffTo(newNode);
        // Any non-null diff counts as a difference, whatever its size.
        if (diff != null)
        {
          returnValue = false;
          break;
        }
      }

      return returnValue;
    }

    private IConsistentNode GetNode(INode node)
    {
      IDataModelNode dataModelNode = node as IDataModelNode;
      IConsistentNode returnValue = null;
      if (dataModelNode != null)
      {
        returnValue = dataModelNode.ConsistentNode;
      }
      return returnValue;
    }

  }
}
