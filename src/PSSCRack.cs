/*
 * Wraps a framework rack as an IRack; all behaviour comes from PSSCHardwareObject, and the
 * internal constructor limits creation to this assembly, as PSSCTopology does for Rack elements.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem
{
    [Serializable, ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class PSSCRack : PSSCHardwareObject, IRack
    {
        internal PSSCRack(Frame.IRack rack, PSSCTopology topology) : 
			base(rack, topology)
        {
        }
    }
}
