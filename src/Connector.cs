using System;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Plugin;

namespace torneTec.HostCoreServer.HWSystem
{
    // COM NOT SUPPORTED

    /// <summary>
    /// Specifies a connector to which devices (modules) may be connected.
    /// </summary>
    public class Connector : HardwareObject, IConnector
    {
        #region Constructor

        /// <summary>
        /// This constructor only used internally. Don't call this constructor.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="pos"></param>
        /// <param name="data"></param>
        public Connector(string name,
                         HardwareObject parent,
                         ModulePosition pos,
                         IConsistentNode data,
                         Topology topology)
            : base(pos, data)
        {
            // Constructing the connector registers it with the builder at the converted position.
            topology.Builder.CreateConnector(name, RealPosition, Data);
        }

        #endregion

        #region IConnector Members

        /// <summary>
        /// Both IConnector members throw, so this type serves only to register the connector.
        /// </summary>
        public ConnectorType ConnectorType
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public System.Collections.Generic.IList<IConnectorPin> Pins
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        #endregion
    }
}
