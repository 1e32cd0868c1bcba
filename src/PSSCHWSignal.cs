/*
 * Wraps one non-connector framework signal of a PSSCHWModule. It exposes the signal's position,
 * the port type taken from that position, and the rear connector pin matched when the module
 * initialized. The framework signal stays reachable through WrappedObject, which PSSCTopology
 * follows to computation node signals.
 */
using System;
using torneTec.HostCoreServer.HWSystem;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Legacy;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem
{
    [Serializable]
    public class PSSCHWSignal : IHWSignal
    {
        private readonly PSSCHWModule parent;
        private readonly SignalPosition position;
        private readonly IConnectorPin rearConnectorPin;

        private readonly Frame.IHWSignal wrappedObject;

        internal Frame.IHWSignal WrappedObject
        {
            get { return wrappedObject; }
        }

        internal PSSCHWSignal(Frame.IHWSignal wrappedObject, PSSCHWModule parent, IConnectorPin rearConnectorPin)
        {
            this.parent = parent;
            this.wrappedObject = wrappedObject;
            // The position is converted once here and reused by SignalPosition and Type.
            position = new SignalPositionWrapper(wrappedObject.SignalPosition);
            this.rearConnectorPin = rearConnectorPin;
        }

        public IHWModule Parent
        {
            // The stored module is not exposed; Parent is always null.
            get { return null; }
        }

        public IConnectorPin RearConnectorPin
        {
            // Null when the module found no matching connector pin.
            get { return rearConnectorPin; }
        }

        public SignalPosition SignalPosition
        {
            get { return position; }
        }

        public PortType Type
        {
            get { return position.PortType; }
        }
    }
}
