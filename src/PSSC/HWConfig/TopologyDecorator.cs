/*
 * Exposes a structure item's hardware topology by unwrapping the internal topology of its hardware
 * system spec one level through ITopologyGetter; it returns null when the spec, its internal
 * topology or that topology's HWTopology is missing.
 */
using torneTec.HostCoreServer;
using torneTec.HostCoreServer.HWSystem.Configuration;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem.PSSC.HWConfig
{
    internal class TopologyDecorator : StructureItemDecorator, ITopologyGetter
    {
        internal TopologyDecorator(StructureItem item, HWSysSpec hwSystem)
            : base(item, hwSystem)
        {
        }

        public Frame.ITopology HWTopology
        {
            get { return HwSystem != null && HwSystem.InternalTopology != null && HwSystem.InternalTopology.HWTopology != null ? ((ITopologyGetter)HwSystem.InternalTopology.HWTopology).HWTopology : null; }
        }
    }
}
