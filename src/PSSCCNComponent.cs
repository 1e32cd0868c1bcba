/*
 * Satisfies ICNComponent with fixed values: an empty type name, unit number 0, and null channels,
 * subcomponents and properties. A caller walking the component tree therefore gets no children
 * from it.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Frame.CN;
using torneTec.HostCoreServer.HWSystem.Legacy;
using torneTec.HostCoreServer.HWSystem.Plugin;
using torneTec.HostCoreServer.IO;
using torneTec.HostCoreServer.SystemConfiguration;
using torneTec.HostCoreServer.Transfer;
using CNCorrectionInfo=torneTec.HostCoreServer.SystemConfiguration.CNCorrectionInfo;

namespace torneTec.HostCoreServer.HWSystem
{
    [ComVisible(true)]
    public class PSSCCNComponent : ICNComponent
    {
        public string TypeName
        {
            // An empty string rather than null, so string operations on it do not throw.
            get { return ""; }
        }

        public uint UnitNo
        {
            get { return 0; }
        }

        /// <summary>
        /// Null, not an empty collection, so enumerate only after a null check.
        /// </summary>
        public ICollection<ICNChannel> Channels
        {
            get { return null; }
        }

        public ICollection<ICNComponent> SubComponents
        {
            get { return null; }
        }


        public IConsistentNode Properties
        {
            get { return null; }
        }


    }
}
