using System;

namespace torneTec.HostCoreServer.HWSystem.PSSC
{
    /// <summary>
    /// Marks a class as an installed plug-in of the RapidPro hardware system; the host lists these
    /// attributes as the installed plug-ins.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class HWSystemPluginAttribute : SystemConfiguration.PluginAttribute
    {
        public HWSystemPluginAttribute(string pluginType, string description, int order)
            : base(description, order)
        {
            PluginType = pluginType;
        }

        public string Name { get; set; }

        public string Version { get; set; }

        /// <summary>
        /// The plug-in kind, e.g. "Board plugin", "System plugin", "Module block plugin",
        /// "PSSCModule", "Processor plugin" or "Connector plugin".
        /// </summary>
        public string PluginType { get; }
    }
}
