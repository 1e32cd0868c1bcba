/*
 * Wraps a framework module (SC, PS or TRX in PSSCTopology) and builds its channel wrappers, signal
 * wrappers and connector pins in DoInit. DoInit splits the module's signals. Non-connector signals
 * become PSSCHWSignal entries, linked to a pin of a PSSCConnector from HWTopology when their first
 * connection is a connector pin. Connector signals become PSSCConnectorPin entries filled from
 * inventory data. Both maps are keyed by signal position and serve the internal lookups. Writing
 * mounting parameters is gated by a read-only flag, which MakeWriteable and SetReadOnly switch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using torneTec.HostCoreServer.HWSystem;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Legacy;
using torneTec.HostCoreServer.HWSystem.Log;
using torneTec.HostCoreServer.HWSystem.Plugin;
using torneTec.HostCoreServer.SystemConfiguration;
using torneTec.HostCoreServer.HWSystem.PSSC;

#pragma warning disable 0618

namespace torneTec.HostCoreServer.HWSystem
{
	[Serializable, ComVisible(true)]
	public class PSSCHWModule : PSSCHardwareObject, IHWModule, IMountingParamters
	{

		#region fields
		private Frame.IHWModule module;
		private PSSCHWChannel[] channels;
		/// <summary>
		/// Starts read-only, so WriteMountingParameters does nothing until MakeWriteable is called.
		/// </summary>
		private bool mountingReadOnly = true;
		/// <summary>
		/// Taken whenever the read-only flag is changed.
		/// </summary>
		private readonly object syncRoot = new object();

		/// <summary>
		/// Connector-type signals of this module, keyed by position.
		/// </summary>
		private readonly Dictionary<SignalPosition, IConnectorPin> pins = new Dictionary<SignalPosition, IConnectorPin>();
		/// <summary>
		/// All other signals of this module, keyed by position.
		/// </summary>
		private readonly Dictionary<SignalPosition, PSSCHWSignal> signals = new Dictionary<SignalPosition, PSSCHWSignal>();

		#endregion
		#region constructor

		public PSSCHWModule(Frame.IHWModule module, PSSCTopology topology)
			: base(module, topology)
		{
			this.module = module;
		}
		#endregion

		#region methods

		/// <summary>
		/// Channel numbers are 1-based. 0 returns null, 1 returns channels[0], and a number above
		/// the channel count throws. The array exists only after DoInit.
		/// </summary>
		public IHWChannel GetHWChannel(uint channelNo)
		{
			if (channelNo == 0)
			{
				return null;
			}

			return this.channels[(int) channelNo-1];
		}

		public void MakeWriteable()
		{
			lock (this.syncRoot)
			{
				this.mountingReadOnly = false;
			}
		}

		/// <summary>
		/// The wrapped module must implement IMountingHWAccess or the cast throws.
		/// </summary>
		public void ReadMountingParameters()
		{
			((IMountingHWAccess)this.module).ReadMountingParameters();
		}

		public void SetReadOnly()
		{
			lock (this.syncRoot)
			{
				this.mountingReadOnly = true;
			}
		}

		/// <summary>
		/// While the flag is read-only, the call is skipped without any error.
		/// </summary>
		public void WriteMountingParameters()
		{
			if (!this.mountingReadOnly)
			{
				((IMountingHWAccess)this.module).WriteMountingParameters();
			}
		}

		#endregion
        #region protected methods

        protected override void DoInit()
		{
			// create channels
			if(this.module.Channels != null)
			{
				// One wrapper for each framework channel, in the same order, so index i holds
				// channel i + 1 for GetHWChannel and the channel name lookup.
				this.channels = new PSSCHWChannel[this.module.Channels.Count];
				for(int i = 0; i < this.channels.Length; i++)
				{
					this.channels[i] = new PSSCHWChannel(this.module.Channels[i], this);
				}
			}
			else
			{
				// An empty array rather than null, so Channels and SubTreeItems stay usable for
				// modules without channels.
				this.channels = new PSSCHWChannel[0];
			}

            foreach (Frame.IHWSignal signal in this.module.Signals)
            {
                if (signal.Type != "Connector")
                {
                    IConnectorPin rearConnectorPin = null;
                    // Only the first connected signal is examined, and only when its pin type is
                    // "Connector".
                    if (signal.Connected.Length != 0 && signal.Connected[0].Pin.Type == "Connector")
                    {
                        var connector = signal.Connected[0];
                        // Matches the connector by layer and slot, then its pin by pin number. The
                        // break leaves only the pin loop, so if several connectors share the layer
                        // and slot, the last match wins.
                        foreach (PSSCConnector con in this.HWTopology.GetElements("CON"))
                        {
                            if (con.ModulePosition.Layer == connector.Pin.Layer)
                            {
                                if (con.ModulePosition.Slot == connector.Pin.Slot)
                                {
                                    foreach (PSSCConnectorPin cPin in con.Pins)
                                    {
                                        if (cPin.Pin.PinNumber == connector.Pin.PinNumber)
                                        {
                                            rearConnectorPin = cPin;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Dictionary.Add throws if two signals share a position, which ends DoInit.
                    this.signals.Add(new SignalPositionWrapper(signal.SignalPosition), new PSSCHWSignal(signal, this, rearConnectorPin));
                }
                else
                {
                    string name = "";
                    string signalName = "";
                    ConnectorPinType cType = 0;
                    string description = "";
                    // Without inventory info on the first connected signal, the pin keeps empty
                    // strings and pin type 0.
                    if (signal.Connected.Length != 0 && signal.Connected[0] is Frame.IInventoryInfo)
                    {
                        Frame.IInventoryInfo pi = signal.Connected[0] as Frame.IInventoryInfo;
                        name = (string)pi.GetInventoryData("Name");
                        signalName = (string)pi.GetInventoryData("SignalName");
                        cType = (ConnectorPinType)pi.GetInventoryData("ConnectorPinType");
                        description = (string)pi.GetInventoryData("SignalDescription");
                    }

                    this.pins.Add(new SignalPositionWrapper(signal.SignalPosition), new PSSCConnectorPin(name, signalName, description, cType, signal.Pin));
                }
            }
        }

        #endregion
        #region properties

        public IList<IHWChannel> Channels
		{
			get { return this.channels; }
		}

		/// <summary>
		/// Returns 8 for PS, 9 for SC and 0 for any other module type, TRX included.
		/// </summary>
		public int ConnPinCount
		{
			get
			{
				int value = 0;
				switch (this.ModulePosition.ModuleType)
				{
					case "PS":
						value = 8;
						break;
					case "SC":
						value = 9;
						break;
					default:
						break;
				}
				return value;
			}
		}

        public IList<IConnectorPin> Pins
        {
            // Each call returns a new list, so changes to it do not reach the module's pin map.
            get { return new List<IConnectorPin>(this.pins.Values); }
        }

        public IHWModulePlugin Plugin
		{
			get { return null; }
		}

        public override IConsistentNode Properties
        {
            get
            {
                return base.Properties;
            }
        }

        /// <summary>
        /// Returns null; the built signals are reached through InternalSignals and GetHWSignal
        /// instead.
        /// </summary>
        public IList<IHWSignal> Signals
        {
            get { return null; }
        }

        /// <summary>
        /// The tree children are the channel wrappers built in DoInit.
        /// </summary>
        public override ICollection SubTreeItems
        {
            get { return this.channels; }
        }		

		#endregion


        internal Dictionary<SignalPosition, PSSCHWSignal> InternalSignals
        {
            get { return signals; }
        }

        /// <summary>
        /// Returns null when no connector pin has that position.
        /// </summary>
        internal IConnectorPin GetConnectorPin(SignalPosition position)
        {
            IConnectorPin cp;
            pins.TryGetValue(position, out cp);
            return cp;
        }

        /// <summary>
        /// Returns null when no signal has that position.
        /// </summary>
        internal IHWSignal GetHWSignal(SignalPosition signalPosition)
        {
            PSSCHWSignal hwSignal;
            signals.TryGetValue(signalPosition, out hwSignal);
            return hwSignal;
        }
    }
}
