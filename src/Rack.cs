using torneTec.HostCoreServer.HWSystem.Frame;

namespace torneTec.HostCoreServer.HWSystem
{
    // COM NOT SUPPORTED

    /// <summary>
    /// Specifies a rack inside the current hardware configuration.
    /// </summary>
    public class Rack : HardwareObject, IRack
    {
        #region Constructor

        /// <summary>
        /// This constructor only used internally. Don't call this constructor.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="system"></param>
        /// <param name="pos"></param>
        /// <param name="data"></param>
        public Rack(string name,
                    HardwareObject system,
                    ModulePosition pos,
                    IConsistentNode data,
                    Topology topology)
            : base(pos, data)
        {
            // Registers the rack with the builder; the system argument is not used.
            topology.Builder.CreateRack(name, RealPosition, Data);
        }

        #endregion
    }
}
