/*
 * Static helpers that walk up a monitoring element tree through Parent. The channel number helpers
 * return the number of the nearest element, itself or an ancestor, whose name starts with "Channel
 * ", and 0 once the walk passes the root. GetSystemMonitoringNode finds the nearest "System
 * Monitoring" or "Signal Monitoring" element. GetMonitoringNode returns that element's parent for
 * those two monitoring types, and otherwise the sender itself.
 */
using System;
using torneTec.HostCoreServer;
using torneTec.HostCoreServer.HWSystem.Log;

namespace torneTec.HostCoreServer.HWSystem.Plugin
{
    class MonitoringDataModelWrapper
    {
        internal static uint GetChannelNo(IConsistentElement element)
        {
            if (element != null)
            {
                if (element.Name.StartsWith("Channel "))
                {
                    // "Channel 3" gives 3 and "Channel 3 A" also gives 3, since only the second
                    // space-separated token is converted; a non-numeric token throws.
                    return Convert.ToUInt32(element.Name.Split(' ')[1]);
                }
                return GetChannelNo(element.Parent);
            }

            return 0;
        }

        internal static uint GetChannelNoForWorking(IWorkingElement element)
        {
            if (element != null)
            {
                if (element.Name.StartsWith("Channel "))
                {
                    // Same rule as GetChannelNo, applied to working elements.
                    return Convert.ToUInt32(element.Name.Split(' ')[1]);
                }
                return GetChannelNoForWorking(element.Parent);
            }

            return 0;
        }

        internal static IWorkingNode GetSystemMonitoringNode(IWorkingElement element)
        {
            if (element != null)
            {
                if (element.Name == "System Monitoring" || element.Name == "Signal Monitoring")
                {
                    // If the matching element is not an IWorkingNode, the result is null and the
                    // search does not continue upward.
                    return element as IWorkingNode;
                }
                return GetSystemMonitoringNode(element.Parent);
            }
            return null;
        }

        private static IWorkingNode GetMonitoringNode(object sender, string monitoringType)
        {
            IWorkingNode mNode;
            if (monitoringType == "System Monitoring" || monitoringType == "Signal Monitoring")
            {
                mNode = GetSystemMonitoringNode(sender as IWorkingElement);
                if (mNode != null)
                {
                    // The monitoring node's parent is returned; when no monitoring node is found,
                    // the result stays null.
                    mNode = mNode.Parent as IWorkingNode;
                }
            }
            else
            {
                // For any other monitoring type, the sender must itself be an IWorkingNode, or the
                // result is null.
                mNode = sender as IWorkingNode;
            }
            return mNode;
        }
    }
}
