/*
 * Wraps one IO signal as a CN signal. Name and description are read from the signal's inventory
 * data once, at construction. The pin number and port type are read from the wrapped signal's pin
 * on every access.
 */
using System;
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
    [Serializable]
    public class PSSCCNSignal : ICNSignal
    {
        private readonly string desc;
        private readonly string name;
        private readonly IIOSignal signal;

        internal PSSCCNSignal(IIOSignal signal)
        {
            this.signal = signal;
            // The signal must also implement IInventoryInfo, or this cast throws
            // InvalidCastException. Both stored values must be strings or null.
            IInventoryInfo info = (IInventoryInfo) signal;
            name = (string) info.GetInventoryData("Name");
            desc = (string) info.GetInventoryData("Desc");
        }

        #region ICNSignal Members

        public int BackplanePinNumber
        {
            get { return (int) signal.Pin.PinNumber; }
        }

        public string Desc
        {
            get { return desc; }
        }

        public string Name
        {
            get { return name; }
        }

        public IConsistentNode Properties
        {
            get { return null; }
        }

        public PortType SigType
        {
            // Parses the pin type text on each read. Enum.Parse throws for a null or unknown name,
            // and PSSCComputationNode filters those out before it creates these objects.
            get { return (PortType) Enum.Parse(typeof (PortType), signal.Pin.Type); }
        }


        #endregion
    }
}
