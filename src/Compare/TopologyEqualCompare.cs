/*
 * Decides whether a hardware item's topology equals the topology behind a system configuration's
 * tree root. MatchApplication takes the first tree root, or null when there is none, and
 * MatchTreeRoot requires both sides to expose ITopologyGetter before comparing their topologies.
 * The comparison keys both sides' modules by position, requires equal counts and, for each shared
 * module, compares property elements in both directions while skipping elements named in
 * IgnoreNodes.
 */
using torneTec.Hcs.HWSystem.PSSC.HWConfig;

using torneTec.HostCoreServer.HWSystem.Configuration.Interfaces.ComAccess;
using torneTec.HostCoreServer.HWSystem.DataStorage;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Hardware;
using torneTec.HostCoreServer.SystemConfiguration;

using System;
using System.Collections.Generic;

namespace torneTec.HostCoreServer.HWSystem.Compare
{
  using torneTec.HostCoreServer.HWSystem.Frame;
  /// <summary>
  /// Compares two topologies for equality.
  /// </summary>
  public class TopologyEqualCompare : ITopologyEqualCompare
  {
    /// <summary>
    /// Checks if the application is a match.
    /// </summary>
    /// <param name="hwSystem">The HwSystem.</param>
    /// <param name="topology">The topology.</param>
    /// <returns>True if the application is a match for the topology.</returns>
    public bool MatchApplication(ISystemConfigurationComponent hwSystem,
      DeviceListProvider.ComAccess.IHardwareItem topology)
    {
      ITreeItem treeItemRoot = null;
      // With no tree roots, null is passed on, which MatchTreeRoot rates as no match.
      if (hwSystem.TreeRoots.Count > 0)
      {
        treeItemRoot = (ITreeItem)hwSystem.TreeRoots[0];
      }
      return MatchTreeRoot(treeItemRoot, topology);
    }

    /// <summary>
    /// Checks if the tree root is a match.
    /// </summary>
    /// <param name="treeRoot">The tree root.</param>
    /// <param name="topology">The topology.</param>
    /// <returns>True if the tree root is a match to the topology.</returns>
    public bool MatchTreeRoot(SystemConfiguration.ITreeItem treeRoot, DeviceListProvider.ComAccess.IHardwareItem topology)
    {
      ITopologyGetter topoTopologyGetter = topology as ITopologyGetter;
      ITopologyGetter treeTopologyGetter = treeRoot as ITopologyGetter;
      // Two getters whose HWTopology values are both null count as a match.
      return topoTopologyGetter != null && treeTopologyGetter != null
          && CompareTopology(topoTopologyGetter.HWTopology, treeTopologyGetter.HWTopology);
    }

    private bool CompareTopology(ITopology topo, ITopology newTopo)
    {
      if (topo == null && newTopo == null)
      {
        return true;
      }
      else if (topo != null && newTopo == null
              || topo == null && newTopo != null)
      {
        return false;
      }

      // Keying by position means that two modules at the same position throw in GetDictionary
      // rather than being compared.
      Dictionary<ModulePosition, IHardwareObject> oldElementDictionary = GetDictionary(topo.GetElements(null));
      Dictionary<ModulePosition, IHardwareObject> newElementDictionary = GetDictionary(newTopo.GetElements(null));
      if (oldElementDictionary.Count != newElementDictionary.Count)
      {
        return false;
      }

      // Equal counts plus every new position being found among the old ones mean both sides hold
      // the same set of positions.
      foreach (KeyValuePair<ModulePosition, IHardwareObject> keyValuePair in newElementDictionary)
      {
        IHardwareObject item;
        if (oldElementDictionary.TryGetValue(keyValuePair.Key, out item))
        {
          IConsistentNode newNode = GetNode(keyValuePair.Value.Properties);
          // When the new module's properties are not a data model node, that module is accepted
          // without any property comparison.
          if (newNode != null)
          {
            foreach (IConsistentElement element in newNode)
            {
              if (MustNodeBeChecked(element))
              {
                // A matching module whose properties are not a data model node differs.
                IConsistentNode oldNode = GetNode(item.Properties);
                if (oldNode == null || !oldNode.Contains(element.Name))
                {
                  return false;
                }

                // Extra elements on the other side are found by the loop below.
                if (element.GetElementDiffTo(oldNode[element.Name]) != null)
                {
                  return false;
                }
              }

            }

            IConsistentNode otherNode = GetNode(item.Properties);
            if (otherNode != null)
            {
              // Reverse pass: a checked element present only on the old side fails the match, so
              // differences in either direction are caught.
              foreach (IConsistentElement element in otherNode)
              {
                if (MustNodeBeChecked(element) && !newNode.Contains(element.Name))
                {
                  return false;
                }
              }
            }
          }
        }
        else
        {
          return false;
        }
      }
      return true;
    }

    private Dictionary<ModulePosition, IHardwareObject> GetDictionary(ICollection<IHardwareObject> elements)
    {
      var returnValue = new Dictionary<ModulePosition, IHardwareObject>();
      foreach (IHardwareObject oldObject in elements)
      {
        // Dictionary.Add throws ArgumentException when a position repeats.
        returnValue.Add(oldObject.ModulePosition, oldObject);
      }
      return returnValue;
    }

    private static IConsistentNode GetNode(INode node)
    {
      IDataModelNode dataModelNode = node as IDataModelNode;
      if (dataModelNode != null)
      {
        return dataModelNode.ConsistentNode;
      }
      return null;
    }

    private bool MustNodeBeChecked(IConsistentElement element)
    {
      // Example: an element named "Transient" is skipped while "Version" is checked; names must
      // match exactly, including case.
      bool returnValue = Array.Exists(this.IgnoreNodes, item => element.Name == item);
      return !returnValue;
    }

    /// <summary>
    /// Elements with these names are left out of both directions of the property comparison.
    /// </summary>
    private readonly string[] IgnoreNodes = { "MetaInformation", "Transient", "HARDWARE" };

  }
}
