/*
 * Routes compatibility checks to the comparer that fits the hardware's device name: SmartHil goes
 * to the system-configuration compatibility check and RapidPro to TopologyApplicationCompare. Both
 * overloads read the device name through ITopologyGetter and answer false when no topology is
 * available or the name is neither of the two.
 */
using torneTec.HostCoreServer.DeviceListProvider.ComAccess;
using torneTec.HostCoreServer.HWSystem.Configuration.Interfaces.ComAccess;
using torneTec.HostCoreServer.HWSystem.Version;
using torneTec.HostCoreServer.SystemConfiguration;
using torneTec.HostCoreServer.HWSystem.HWApplication;
using torneTec.HostCoreServer.Plugin;

using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.Translator.Export;
using torneTec.HostCoreServer.HWSystem.Compare;

namespace torneTec.HostCoreServer.HWSystem.Configuration
{
	public class CompareProxy : ISmartHilCompare
	{

        public bool CheckCompatibility(ISystemConfigurationComponent treeRoot, IHardwareItem topology, IComparisonManager manager)
        {
			ISmartHilCompare scCompare = null;
            ITopologyGetter topologyGetter = topology as ITopologyGetter;
			if (topologyGetter != null && topologyGetter.HWTopology != null)
			{
				switch (topologyGetter.HWTopology.DeviceName)
				{
					case "SmartHil":
						scCompare = new SmartHilComparer();
						break;
					case "RapidPro":
						{
							scCompare = new TopologyApplicationCompare();
						}
						break;
					default:
						break;
				}
			}

			// Covers both a missing topology and any device name other than SmartHil or RapidPro.
			if (scCompare == null)
				return false;

			// Passes the hardware item itself; SmartHilComparer unwraps its topology again through
			// ITopologyGetter.
			return scCompare.CheckCompatibility(treeRoot, topology, manager);
        }

        internal bool CheckCompatibility(HWSysSpec hWSysSpec, ITreeItem treeRoot, IComparisonManager manager)
        {
            bool check = false;
            // Here the tree root itself must expose the topology, unlike the public overload where
            // a separate hardware item does.
            ITopologyGetter topologyGetter = treeRoot as ITopologyGetter;
            if (topologyGetter != null && topologyGetter.HWTopology != null)
            {
                if (topologyGetter.HWTopology.DeviceName == "RapidPro")
                {
                    TopologyApplicationCompare topologyApplicationCompare = new TopologyApplicationCompare();
                    check = topologyApplicationCompare.CheckCompatibility(hWSysSpec, treeRoot, manager);
                }
                if (topologyGetter.HWTopology.DeviceName == "SmartHil")
                {
                    CompatibilityCheck.SystemConfiguration.CompatibilityCheck compatibilityCheck = new CompatibilityCheck.SystemConfiguration.CompatibilityCheck();
                    // The hardware system spec is cast to ISystemConfigurationComponent, so a spec
                    // that does not implement it throws InvalidCastException.
                    check = compatibilityCheck.CheckCompatibility((ISystemConfigurationComponent)hWSysSpec, treeRoot, manager);
                }
            }

            return check;
        }
    }
}
