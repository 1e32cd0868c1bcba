using torneTec.HostCoreServer.HWSystem.PSSC.Plugin;

namespace torneTec.HostCoreServer.HWSystem.PSSC
{
    /// <summary>
    /// Tells whether the plug-in for a module is installed. A module is served by the installed
    /// plug-in named after its DS number the way the topology names processor types, "DS{n}": the
    /// module with DS number 2101 by the plug-in "DS2101". The generic flags do not take part.
    /// </summary>
    public static class PsscDisplayVisitor
    {
        public static bool IsPluginInstalled(Frame.ModulePosition position, int genericFlags)
        {
            string name = string.Format("DS{0}", position.DSNumber);
            foreach (Frame.Plugin.PluginAttribute plugin in new PluginInfo().GetInfo())
            {
                if (plugin.Name == name)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
