/*
 * Wraps a frame-level IO node as a computation node and indexes its signals by position. The
 * constructor walks the node's signals and keeps only those whose pin type text names a PortType
 * member. It converts each kept pin to a SignalPosition and stores a PSSCCNSignal under it. The
 * resulting dictionary is exposed as Signals.
 */
using System;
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
    [Serializable]
    [ComVisible(true)]
    [DebuggerDisplay("Computation node with {components.Count} CNComponents ({channels.Count} channels)")]
    public class PSSCComputationNode : PSSCHardwareObject, IComputationNode
    {
        private readonly IIONode module;
        private readonly Dictionary<SignalPosition, PSSCCNSignal> signals;

        public PSSCComputationNode(IIONode module, PSSCTopology topology)
            : base(module, topology)
        {
            this.module = module;
            // Sized for every signal, even though filtered ones are skipped. Add throws
            // ArgumentException if two kept signals map to equal positions.
            signals = new Dictionary<SignalPosition, PSSCCNSignal>(module.Signals.Count);
            foreach (IIOSignal s in module.Signals)
            {
                // Null and unknown type names are skipped, so the Enum.Parse calls in
                // ConvertPosition and PSSCCNSignal.SigType cannot fail for kept signals.
                if (s.Pin.Type != null && Enum.IsDefined(typeof (PortType), s.Pin.Type))
                {
                    SignalPosition pos = ConvertPosition(s.Pin);
                    signals.Add(pos, new PSSCCNSignal(s));
                }
            }
        }

        #region IComputationNode Members

        public ICollection<ICNComponent> Components
        {
            get { return null; }
        }


        public int FindBackPlanePinNumber(string converterType, uint unitNo,
                                                 uint localChannelNo)
        {
            return 0;
        }

        public void FindCNSignalPosition(int backplaneNumber, out uint unitNo,
                                               out uint localChannelNo, out string converterType)
        {
            unitNo = 0;
            localChannelNo = 0;
            converterType = "";
        }


        #endregion


        internal static SignalPosition ConvertPosition(Frame.IPinPosition signal)
        {
            // The first SignalPosition argument is always 0. A null or empty type falls back to
            // BasePort, a case the constructor's filter never reaches.
            return new SignalPosition(0, signal.PinNumber, (String.IsNullOrEmpty(signal.Type)) ? PortType.BasePort : (PortType) Enum.Parse(typeof (PortType), signal.Type));
        }

        #region IComputationNode Members


        /// <summary>
        /// Returns the live dictionary, so changes made by a caller affect this node.
        /// </summary>
        public Dictionary<SignalPosition, PSSCCNSignal> Signals
        {
            get { return signals; }
        }

        #endregion


    }
}
