/*
 * Creates and holds the topology builder through which Board, HWModule, ComputationNode, Connector
 * and Rack register themselves. The constructor obtains an ITopologyBuilder from AssemblyLoader,
 * registers the topology under its name and converted position, and sets the system type. It then
 * asks the builder for the frame-level topology, which it keeps as RealTopology. Those
 * constructors take a Topology and call its Builder, so it must be constructed before them.
 * InitializeStructure is forwarded to the frame-level topology.
 */
using System;
using System.Collections.Generic;
using torneTec.HostCoreServer.HWSystem.DataStorage;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Frame.Builder;
using torneTec.HostCoreServer.HWSystem.Plugin;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem
{
    // COM NOT SUPPORTED

    /// <summary>
    /// Specifies one hardware setup inside HW configuration.
    /// </summary>
    public class Topology : HardwareObject, ITopology
    {
        #region Constructor

        /// <summary>
        /// This constructor only used internally. Don't call this constructor.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="position"></param>
        public Topology(string name,
                        ModulePosition position)
            : base(position)
        {
            // Uses the position-only base constructor, so RealPosition is set but Data stays null.
            this.builder = AssemblyLoader.CreateObject<ITopologyBuilder>(null);
            // The return value of this overload is not kept. The name-only overload is called
            // after SetSystemType, and its result becomes RealTopology.
            this.builder.CreateTopology(name, RealPosition);
            // The system type is fixed to "RapidPro" for every topology built here.
            this.builder.SetSystemType("RapidPro");
            this.topology = this.builder.CreateTopology(name);
        }
        #endregion

        #region ITopology Members

        /// <summary>
        /// The frame-level topology returned by the builder, fixed for the object's lifetime.
        /// </summary>
        public Frame.ITopology RealTopology
        {
            get { return topology; }
        }

        public ICollection<IConnector> Connectors
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public string DeviceName
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public IHWSystem HWShadowSystem
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public ICollection<IComputationNode> MCModules
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public bool Online
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public ICollection<IHWModule> SCModules
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public void CheckFirmwareVersion()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IBoard GetBoard(ModulePosition pos)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public ICollection<IHardwareObject> GetElements(string elementType)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IHardwareObject GetHWObject(ModulePosition pos)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IHardwareObject GetHWObject(Plugin.IPinPosition pos)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public ICNSignal GetRoutedCNSignal(IHWSignal hwSignal)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public IHWSignal[] GetRoutedHWSignals(ICNSignal cnSignal)
        {
            throw new Exception("The method or operation is not implemented.");
        }


        public void InitializeStructure()
        {
            // Delegates to the frame-level topology, which the constructor set from the builder's
            // result.
            topology.InitializeStructure();
        }

        public ProcessorState ReadProcessorMode()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void SetDevicePlugin(IDevicePlugin plugin)
        {
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Derived hardware objects reach the builder only through this property of the Topology
        /// passed to their constructors.
        /// </summary>
        public ITopologyBuilder Builder
        {
            get { return builder; }
        }

        #endregion

        #region Private members

        /// <summary>
        /// Both fields are readonly and assigned only in the constructor.
        /// </summary>
        private readonly ITopologyBuilder builder;
        private readonly Frame.ITopology topology;

        #endregion
    }
}
