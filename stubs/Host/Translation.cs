// Stand-in for the host's translator (torneTec.HostCoreServer.Translation): the translator plug-in
// base with the host's one translation call, the lookup of a translator for an entity, and the
// resource sets the translators name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace torneTec.HostCoreServer.Translation
{
    public enum TranslatableProperty { Name, Description, Icon, WindowsMessage, ResourceIconName, DisplayName }

    public interface ITranslationContext { }

    [AttributeUsage(AttributeTargets.Class)]
    public class TranslatorPluginAttribute : Attribute
    {
        public TranslatorPluginAttribute(Type entityType)
        {
            EntityType = entityType;
        }

        public Type EntityType { get; }
        public bool DefaultPlugin { get; set; }
    }

    public abstract class TranslatorPlugin
    {
        public virtual bool IsPropertySupported(TranslatableProperty property) => false;

        protected abstract Dictionary<object, string> GetEntityKeys(object entity, TranslatableProperty property);

        protected abstract IList<string> ResolveResourceFilenames(object entity, string domain);

        protected virtual object GetDefaultReturnValue(object entity, TranslatableProperty property, object value, string domain, ITranslationContext tc) => value;

        /// <summary>
        /// The text of a property: for a supported property, the first key of the entity found in
        /// its resource sets; otherwise the default return value.
        /// </summary>
        public object Translate(object entity, TranslatableProperty property, string domain = null, ITranslationContext tc = null)
        {
            if (IsPropertySupported(property))
            {
                Dictionary<object, string> keys = GetEntityKeys(entity, property);
                IList<string> sets = ResolveResourceFilenames(entity, domain);
                foreach (string key in keys.Values)
                {
                    foreach (string set in sets)
                    {
                        if (ResourceSets.TryGet(set, key, out string text))
                        {
                            return text;
                        }
                    }
                }
            }
            return GetDefaultReturnValue(entity, property, null, domain, tc);
        }
    }

    public static class TranslationService
    {
        /// <summary>The loaded translator registered for the entity's type, or null.</summary>
        public static TranslatorPlugin Find(object entity)
        {
            Type type = AssemblyLoader.Types.FirstOrDefault(t =>
                typeof(TranslatorPlugin).IsAssignableFrom(t) && t.GetCustomAttribute<TranslatorPluginAttribute>()?.EntityType.IsInstanceOfType(entity) == true);
            return type == null ? null : (TranslatorPlugin)Activator.CreateInstance(type);
        }

        public static object Translate(object entity, TranslatableProperty property) => Find(entity)?.Translate(entity, property);
    }

    /// <summary>The host's resource sets: texts by set and key.</summary>
    public static class ResourceSets
    {
        private static readonly string[] ModuleTypes = { "System", "Rack", "Board", "SC", "PS", "TRX", "MC", "CN", "CON", "COM", "SUP", "Unit", "IONode" };

        private static readonly Dictionary<string, Dictionary<string, string>> Sets = new Dictionary<string, Dictionary<string, string>>
        {
            ["HWSystem"] = new Dictionary<string, string>
            {
                ["Entity_HWSystemPluginProv"] = "Hardware-system plug-ins",
                ["HWSystem_description"] = "Plug-ins of the hardware system",
                ["HWSystemPluginTypeFolderIcon"] = "HWSystemPluginTypeFolder.ico",
                ["FunctionBlockIcon"] = "FunctionBlock.ico",
                ["Entity_HWSystemPluginType"] = "Hardware plug-in kind",
                ["PluginType_BoardPlugin_Name"] = "Board plug-ins",
                ["PluginType_BoardPlugin_Description"] = "Plug-ins for carrier boards",
                ["PluginType_SystemPlugin_Name"] = "System plug-ins",
                ["PluginType_SystemPlugin_Description"] = "Plug-ins for hardware systems",
                ["PluginType_ModulblockPlugin_Name"] = "Module plug-ins",
                ["PluginType_ModulblockPlugin_Description"] = "Plug-ins for signal-conditioning and power modules",
                ["PluginType_ProzessorPlugin_Name"] = "Processor plug-ins",
                ["PluginType_ProzessorPlugin_Description"] = "Plug-ins for computation nodes",
                ["PluginType_ConnectorPlugin_Name"] = "Connector plug-ins",
                ["PluginType_ConnectorPlugin_Description"] = "Plug-ins for connectors",
            },
            ["ModuleConfiguration"] = ModuleTypes
                .SelectMany(t => new[] { $"Browser_Icon_{t}.16x16.png", $"Browser_Icon_Missing_{t}.16x16.png" })
                .Concat(new[] { "FunctionBlockIcon" }).ToDictionary(k => k, k => "icons/" + k)
                .Concat(new Dictionary<string, string>
                {
                    ["Modulename"] = "Hardware module",
                    ["Module_Description"] = "A module of the hardware system",
                    ["Entity_FuncLibPlugin"] = "Module plug-in",
                }).ToDictionary(p => p.Key, p => p.Value),
        };

        /// <summary>The resource sets that the installed plug-ins bring, named after the plug-ins.</summary>
        private static readonly string[] PluginSets = { "DS1000", "DS1010", "DS1601", "DS1621", "DS1651", "DS2101", "DS2302", "DS1007", "DS1552", "DS2811", "DS4121" };

        static ResourceSets()
        {
            foreach (string plugin in PluginSets)
            {
                Sets[plugin] = new Dictionary<string, string>
                {
                    ["Modulename"] = plugin,
                    ["Module_Description"] = "Hardware plug-in " + plugin,
                    ["FunctionBlockIcon"] = "icons/" + plugin + ".ico",
                    ["Entity_FuncLibPlugin"] = "Module plug-in",
                };
            }
        }

        public static bool TryGet(string set, string key, out string text)
        {
            text = null;
            return Sets.TryGetValue(set, out var texts) && texts.TryGetValue(key, out text);
        }
    }
}
