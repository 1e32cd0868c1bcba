/*
 * Builds the plugin list from the HWSystemPluginAttribute instances that AssemblyLoader finds.
 * Each attribute becomes one HWSystemPlugin whose single domain and key prefix are both the
 * attribute's Name. Its Type is one of five plugin type objects, chosen from the attribute's
 * PluginType text.
 */
using System;
using System.Collections.Generic;
using torneTec.HostCoreServer.Plugins;
using torneTec.HostCoreServer.SystemConfiguration;
using torneTec.HostCoreServer.HWSystem.PSSC;

namespace torneTec.HostCoreServer.HWSystem
{
    public class RapidProPluginProvider : IPluginProvider
    {
        public RapidProPluginProvider()
        {

        }

        public IEnumerable<ICfgDeskPlugin> GetPlugins()
        {
            ICollection<HWSystemPluginAttribute> foundAttributes = AssemblyLoader.ShowAllInstalledAttributes<HWSystemPluginAttribute>("");
            IList<ICfgDeskPlugin> foundPlugins = new List<ICfgDeskPlugin>();

            // New type objects are created on each call, and plugins of the same category in that
            // call share one.
            var boardPlugin = new HWSystemPluginType("PluginType_BoardPlugin");
            var systemPlugin = new HWSystemPluginType("PluginType_SystemPlugin");
            var modulblockPlugin = new HWSystemPluginType("PluginType_ModulblockPlugin");
            var processorPlugin = new HWSystemPluginType("PluginType_ProzessorPlugin");
            var connectorPlugin = new HWSystemPluginType("PluginType_ConnectorPlugin");

            foreach (HWSystemPluginAttribute pluginFound in foundAttributes)
            {
                // For example, PluginType "PSSCModule" with Name "X" gives domains ["X"], key
                // prefix "X" and the type whose key is "PluginType_ModulblockPlugin".
                var foundPlugin = new HWSystemPlugin
                    (pluginFound.Version,
                    pluginFound.PluginType,
                    new string[] { pluginFound.Name },
                    pluginFound.Name);

                if (pluginFound.PluginType == "Board plugin")
                {
                    foundPlugin.Type = boardPlugin;
                }
                else if (pluginFound.PluginType == "System plugin")
                {
                    foundPlugin.Type = systemPlugin;
                }
                else if (pluginFound.PluginType == "Module block plugin"
                    || pluginFound.PluginType == "PSSCModule")
                {
                    // Two type strings, "Module block plugin" and "PSSCModule", both map to the
                    // module block category.
                    foundPlugin.Type = modulblockPlugin;
                }
                else if (pluginFound.PluginType == "Processor plugin")
                {
                    foundPlugin.Type = processorPlugin;
                }
                else if (pluginFound.PluginType == "Connector plugin")
                {
                    foundPlugin.Type = connectorPlugin;
                }

                // Added even when no branch matched; such plugins keep a null Type.
                foundPlugins.Add(foundPlugin);
            }
            return foundPlugins;
        }
    }
}
