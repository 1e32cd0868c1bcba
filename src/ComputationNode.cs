/*
 * Registers a computation node with the topology's builder, as an IO node, at construction. The
 * base constructor first converts the module position and wraps the data node, so RealPosition and
 * Data are set when the builder call runs. The name goes straight to the builder and is not kept
 * on the object.
 */
using System;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Plugin;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem
{
    // COM NOT SUPPORTED

    /// <summary>
    /// Specifies a computation node (compute device).
    /// </summary>
    public class ComputationNode : HardwareObject, IComputationNode
    {
        #region Constructor

        /// <summary>
        /// This constructor only used internally. Don't call this constructor.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="pos"></param>
        /// <param name="data"></param>
        public ComputationNode(string name,
                               HardwareObject parent,
                               ModulePosition pos,
                               IConsistentNode data,
                               Topology topology)
            : base(pos, data)
        {
            // Calls CreateIONode, not a separate computation-node call. Unlike the board and
            // module calls, it passes no argument map: only the name, converted position and data
            // node.
            topology.Builder.CreateIONode(name, RealPosition, Data);
        }

        #endregion

        #region IComputationNode Members

        public System.Collections.Generic.ICollection<ICNComponent> Components
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public int FindBackPlanePinNumber(string converterType, uint unitNo, uint localChannelNo)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void FindCNSignalPosition(int backplaneNumber, out uint unitNo, out uint localChannelNo,
                                         out string converterType)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
