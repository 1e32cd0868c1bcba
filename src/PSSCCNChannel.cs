/*
 * Satisfies ICNChannel with fixed values: channel number 0, and null for both the signal
 * collection and the properties. Callers must therefore allow for null collections.
 */
using System.Collections.Generic;
using System.Diagnostics;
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
    [DebuggerDisplay("{name} (Ch {ChannelNumber})")]
    public class PSSCCNChannel : ICNChannel
    {
        /// <summary>
        /// Returns 0 for every instance; nothing in the class holds a channel number.
        /// </summary>
        public uint ChannelNumber
        {
            get { return 0; }
        }

        public ICollection<ICNSignal> Signals
        {
            get { return null; }
        }

        public IConsistentNode Properties
        {
            get { return null; }
        }


    }
}
