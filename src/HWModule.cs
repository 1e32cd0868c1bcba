/*
 * Registers one hardware module with the topology's builder at construction and forwards its
 * inventory description. The base constructor first converts the module position and wraps the
 * data node. The constructor then copies eight fields of the HWModuleInitParameter into a
 * string-keyed map. It hands the name, data node, converted position and that map to the builder
 * in one call.
 */
using System;
using System.Collections.Generic;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Plugin;
using torneTec.HostCoreServer.SystemConfiguration;

namespace torneTec.HostCoreServer.HWSystem
{
    // COM NOT SUPPORTED

    /// <summary>
    /// Used to specify one hardware module inside the hardware configuration.
    /// </summary>
    public class HWModule : HardwareObject, IHWModule
    {
        #region Constructor

        /// <summary>
        /// This constructor only used internally. Don't call this constructor.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="pos"></param>
        /// <param name="data"></param>
        public HWModule(string name, HardwareObject parent, ModulePosition pos, IConsistentNode data,
                        HWModuleInitParameter inventoryData, Topology topology)
            : base(pos, data)
        {
            // Capacity 8 matches the eight entries added below. inventoryData must not be null, or
            // the first read throws NullReferenceException.
            var arguments = new Dictionary<string, object>(8);

            arguments.Add("AnaChnlMap", inventoryData.AnaChnlMap);
            arguments.Add("DigChnlMap", inventoryData.DigChnlMap);
            arguments.Add("IopChnlMap", inventoryData.IopChnlMap);
            arguments.Add("DigInMask", inventoryData.DigInMask);
            // The key differs from the property name: SlotChanNo is passed under "ChnlCnt", so
            // anything reading the map must use that key.
            arguments.Add("ChnlCnt", inventoryData.SlotChanNo);
            arguments.Add("GenericFlags", inventoryData.GenericFlags);
            arguments.Add("DiagInfoMask", inventoryData.DiagInfoMask);
            arguments.Add("DigOutMask", inventoryData.DigOutMask);

            // The data node comes before the position here, the reverse of the order in the board
            // and IO-node builder calls.
            topology.Builder.CreateHWModule(name, Data, RealPosition, arguments);
        }

        #endregion

        #region Public methods

        #region IHWModule Members

        public IList<IHWChannel> Channels
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }


        public int ConnPinCount
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public IList<IConnectorPin> Pins
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public IHWModulePlugin Plugin
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public IList<IHWSignal> Signals
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public IHWChannel GetHWChannel(uint channelNo)
        {
            throw new Exception("The method or operation is not implemented.");
        }


        #endregion

        #endregion
    }
}
