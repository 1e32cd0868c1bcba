/*
 * Checks a SmartHil system configuration against a hardware topology by delegating to the
 * system-configuration CompatibilityCheck, and reports false when the hardware item exposes no
 * topology to check against.
 */
using torneTec.HostCoreServer.SystemConfiguration;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.DeviceListProvider.ComAccess;
using torneTec.HostCoreServer.HWSystem.Configuration.Interfaces.ComAccess;

using torneTec.HostCoreServer.HWSystem.Configuration;
using torneTec.HostCoreServer.HWSystem.Frame.SmartHil;

namespace torneTec.HostCoreServer.HWSystem.Compare
{
	public class SmartHilComparer : ISmartHilCompare
	{
        public bool CheckCompatibility(ISystemConfigurationComponent treeRoot, IHardwareItem topology, IComparisonManager manager)
        {
			ITopologyGetter scGetter = topology as ITopologyGetter;
            // Stays false when the item is not a topology getter or its topology is not loaded.
            bool check = false;
			if (scGetter != null && scGetter.HWTopology != null) 
			{
                check = new CompatibilityCheck.SystemConfiguration.CompatibilityCheck().CheckCompatibility(treeRoot, manager, scGetter.HWTopology);
            }
            return check;
        }
    }
}
