/*
 * Decides whether a hardware topology suits an application. ApplicationCompare.Match puts the
 * topology and the numeric application type into a dictionary keyed "Topology" and "Application",
 * hands it to PropertySetter to fill the Comparer's write-only properties, and compares only when
 * both an application name and a hardware name were set. Several setters share each parameter
 * name, each taking a different input shape, and the setters write only to the two private string
 * fields that CanCompare and Compare read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using torneTec.HostCoreServer.HWSystem.Frame;
using torneTec.HostCoreServer.HWSystem.Messages;
using torneTec.HostCoreServer.SystemConfiguration;
using torneTec.HostCoreServer.AssemblyLoad;
using torneTec.HostCoreServer.ApplicationID;
using torneTec.HostCoreServer.HWSystem.Log;
using torneTec.HostCoreServer.DeviceListProvider;

namespace torneTec.HostCoreServer.HWSystem.Compare
{
	using torneTec.HostCoreServer.HWSystem.Frame;
	public class ApplicationCompare : torneTec.HostCoreServer.HWSystem.Configuration.Interfaces.ComAccess.IApplicationCompare
	{
		public bool Match(Object topology, int applicationType)
		{
			IComparer comparer = new Comparer();
			Dictionary<String, Object> parameters = new Dictionary<String, Object>(2);
			parameters.Add("Topology", topology);
			parameters.Add("Application", applicationType);
			PropertySetter.Set(comparer, parameters);
			// Defaults to true, so a topology or application type that yields no names counts as a
			// match rather than a mismatch.
			bool result = true;
			if (comparer.CanCompare())
			{
				result = comparer.Compare();
			}

			return result;
		}
	}



	public class Comparer : IComparer
	{
		private const string ApplicationHil = "BDH";
		private const string ApplicationPssc = "PSSC";

		private string applicationType;
		private string hardwareType;

		[torneTec.HostCoreServer.AssemblyLoad.Parameter("Application")]
		public string Application
		{
			set
			{
				applicationType = value;
			}
		}

		[torneTec.HostCoreServer.AssemblyLoad.Parameter("Application")]
		public int ApplicationType
		{
			set
			{
				// Values other than Pssc and Bdh leave any earlier application name in place.
				switch (value)
				{
					case (int)ApplicationTypes.Pssc:
						applicationType = ApplicationPssc;
						break;
					case (int)ApplicationTypes.Bdh:
						applicationType = ApplicationHil;
						break;
				}
			}
		}

		[torneTec.HostCoreServer.AssemblyLoad.Parameter("Topology")]
		public ICommonDeviceHandle DeviceHandle
		{
			set
			{
				// A null handle makes this throw; an inventory without a topology getter or without
				// a loaded topology leaves the hardware type unset.
				if (value.Inventory != null)
				{
					ITopologyGetter topologyGetter = value.Inventory as ITopologyGetter;
					if (topologyGetter != null && topologyGetter.HWTopology != null)
					{
						HardwareItem = topologyGetter.HWTopology;
					}
				}
			}
		}


		[torneTec.HostCoreServer.AssemblyLoad.Parameter("Topology")]
		public ITopology HardwareItem
		{
			set
			{
				hardwareType = value.DeviceName;
			}
		}

		[torneTec.HostCoreServer.AssemblyLoad.Parameter("Topology")]
		public string TopologyFile
		{
			set
			{
				GetTypeFromFile(value);
			}
		}

		public bool CanCompare()
		{
			bool canCompare = !String.IsNullOrEmpty(applicationType) && !String.IsNullOrEmpty(hardwareType);
			if (!canCompare)
			{
				LoggerFactory.GetLogger(typeof(Comparer)).Debug("Cannot compare. Too less information is given");
			}
			return canCompare;
		}

		/// <summary>
		/// Throws rather than guessing when a name is missing; Match calls CanCompare first, so it
		/// never reaches this throw.
		/// </summary>
		public bool Compare()
		{
			if (!CanCompare())
			{
				throw new NotSupportedException("The comparer is not initialized correctly");
			}

			bool result = false;

			// Only two device names are known: RapidPro matches the Pssc application and SmartHil
			// the Bdh one; e.g. RapidPro with Bdh, or any other device name, gives false.
			switch (hardwareType)
			{
				case "RapidPro":
					result = applicationType == ApplicationPssc;
					break;
				case "SmartHil":
					result = applicationType == ApplicationHil;
					break;
			}
			return result;
		}

		private void GetTypeFromFile(string file)
		{
			// The deserializer is found by its Topology serializer attribute; with none loaded, or
			// a result that is not an ITopology, the hardware type stays unset.
			IDeserializer deserializer = AssemblyLoader.CreateObjectHavingAttribute<IDeserializer>(new SerializerAttribute("Topology"));
			if (deserializer != null)
			{
				ITopology description = deserializer.Deserialize(file) as ITopology;
				if (description != null)
				{
					hardwareType = description.DeviceName;
				}
			}
		}
	}
}
