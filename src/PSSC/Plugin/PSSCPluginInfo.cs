/*
 * Converts between the PSSC plugin attribute and the frame and system-configuration plugin
 * attributes. It also lists every installed PSSC plugin attribute as frame attributes.
 */
using System;
using System.Collections.Generic;
using torneTec.HostCoreServer.HWSystem.Frame.Plugin;
using PLUGIN_ATTRIBUTE_CONVERTER = torneTec.HostCoreServer.HWSystem.PSSC.Plugin.PluginAttributeConverter;
using HWSYSTEM_PLUGIN_ATTRIBUTE = torneTec.HostCoreServer.HWSystem.PSSC.HWSystemPluginAttribute;
using PLUGIN_ATTRIBUTE = torneTec.HostCoreServer.HWSystem.Frame.Plugin.PluginAttribute;
using SYSTEM_PLUGIN_ATTRIBUTE = torneTec.HostCoreServer.SystemConfiguration.PluginAttribute;

namespace torneTec.HostCoreServer.HWSystem.PSSC.Plugin
{
  internal static class PluginAttributeConverter
  {
    internal static PLUGIN_ATTRIBUTE Convert(HWSYSTEM_PLUGIN_ATTRIBUTE plugin)
    {
      // Copies the name, version and plugin type into a frame attribute. The second constructor
      // argument is always "RapidPro".
      return new PLUGIN_ATTRIBUTE(plugin.Name, "RapidPro") {Version = plugin.Version, PluginType = plugin.PluginType};
    }

    internal static SYSTEM_PLUGIN_ATTRIBUTE Convert(PLUGIN_ATTRIBUTE frameAttribute)
    {
      // Copies the plugin type, name and version back into a PSSC attribute. The other constructor
      // arguments are fixed.
      return new HWSYSTEM_PLUGIN_ATTRIBUTE(frameAttribute.PluginType, "", 0) {
                                                                                   Name = frameAttribute.Name,
                                                                                   Version = frameAttribute.Version
                                                                                 };
    }
  }

  public class PluginInfo : IPluginInfoProvider
  {
    #region IPluginInfoProvider Member
    public ICollection<PluginAttribute> GetInfo(string system)
    {
      throw new System.Exception("The method or operation is not implemented.");
    }

    public ICollection<PluginAttribute> GetInfo()
    {
      var attributesSystemValue = new List<PluginAttribute>();

      // Converts each attribute that AssemblyLoader reports as installed. The result is a new
      // list, which is empty when none are found.
      foreach (HWSYSTEM_PLUGIN_ATTRIBUTE attr in AssemblyLoader.ShowAllInstalledAttributes<HWSYSTEM_PLUGIN_ATTRIBUTE>())
      {
        attributesSystemValue.Add(PLUGIN_ATTRIBUTE_CONVERTER.Convert(attr));
      }
      return attributesSystemValue;
    }
    #endregion
  }
}
