/*
 * Presents a frame-level connector through the legacy IConnector interface. The connector type is
 * fixed at construction. The pin list is built lazily on the first Pins read and cached from then
 * on. Each frame pin is wrapped in a PSSCConnectorPin, taking name, signal name, description and
 * pin type from the pin's inventory data when it has any.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Frame.CN;
using torneTec.HostCoreServer.HWSystem.Legacy;
using torneTec.HostCoreServer.HWSystem.Plugin;
using torneTec.HostCoreServer.IO;
using torneTec.HostCoreServer.SystemConfiguration;

using CNCorrectionInfo=torneTec.HostCoreServer.SystemConfiguration.CNCorrectionInfo;

namespace torneTec.HostCoreServer.HWSystem
{
    [Serializable]
    [ComVisible(true)]
    public class PSSCConnector : PSSCHardwareObject, IConnector
    {
        private readonly ConnectorType connectorType;
        /// <summary>
        /// Null until Pins is first read, and never reset afterwards.
        /// </summary>
        private List<IConnectorPin> pins;

        internal PSSCConnector(Frame.IConnector connector, PSSCTopology topology, ConnectorType connectorType)
            : base(connector, topology)
        {
            this.connectorType = connectorType;
        }

        #region IConnector Members

        public ConnectorType ConnectorType
        {
            get { return connectorType; }
        }


        public IList<IConnectorPin> Pins
        {
            get
            {
                // Built only once. Later reads return the same list, so pins added to the wrapped
                // connector afterwards do not appear, and edits a caller makes to the list
                // persist.
                if (pins == null)
                {
                    pins = new List<IConnectorPin>();

                    // The cast holds because the constructor accepts only a Frame.IConnector.
                    foreach (Frame.IConnectorPin pin in ((Frame.IConnector) WrappedObject).Pins)
                    {
                        PSSCConnectorPin pscPin;
                        
                        IInventoryInfo pinInfo = pin as IInventoryInfo;
                        if (pinInfo != null)
                        {
                            var connPinType = pinInfo.GetInventoryData("ConnectorPinType");
                            // A null value becomes CPT_UNKNOWN. A value of any other type makes
                            // the unboxing cast throw InvalidCastException.
                            ConnectorPinType ptype = connPinType != null ? (ConnectorPinType) connPinType : ConnectorPinType.CPT_UNKNOWN;
                            string signalName = (string) pinInfo.GetInventoryData("SignalName");
                            string name = (string) pinInfo.GetInventoryData("Name");
                            string signalDescription = (string) pinInfo.GetInventoryData("SignalDescription");
                            pscPin = new PSSCConnectorPin(name, signalName, signalDescription, ptype, pin.Pin);
                        }
                        else
                        {
                            // Pins without inventory data get empty strings rather than null, plus
                            // an unknown pin type; only their position is kept.
                            pscPin = new PSSCConnectorPin("", "", "", ConnectorPinType.CPT_UNKNOWN, pin.Pin);
                        }
                        pins.Add(pscPin);
                    }
                }
                return pins;
            }
        }

        #endregion
    }

    /// <summary>
    /// An immutable holder for one pin, with every field set in the constructor. Connected returns
    /// null and Type returns the default PortType value, whatever the pin.
    /// </summary>
    internal class PSSCConnectorPin : IConnectorPin
    {
        private readonly string name;
        private readonly ConnectorPinType pinType;
        private readonly Frame.IPinPosition position;
        private readonly string signalDescription;
        private readonly string signalName;

        internal PSSCConnectorPin(string name, string signalName, string signalDescription, ConnectorPinType pinType,
                                 Frame.IPinPosition position)
        {
            this.name = name;
            this.signalName = signalName;
            this.signalDescription = signalDescription;
            this.pinType = pinType;
            this.position = position;
        }

        #region IConnectorPin Members

        public Frame.ISignal[] Connected
        {
            get { return null; }
        }

        public ConnectorPinType ConnectorPinType
        {
            get { return pinType; }
        }

        public string Name
        {
            get { return name; }
        }

        public Frame.IPinPosition Pin
        {
            get { return position; }
        }

        public string SignalDescription
        {
            get { return signalDescription; }
        }

        public string SignalName
        {
            get { return signalName; }
        }

        public PortType Type
        {
            get { return default(PortType); }
        }

        #endregion
    }
}
