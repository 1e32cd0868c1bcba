using System;
using System.Collections.Generic;
using torneTec.Hcs.Translator;
using torneTec.Hcs.Translator.Export;

namespace torneTec.HostCoreServer.Translation
{
    /// <summary>
    /// Translator for module in RapidPro.
    /// </summary>
    [TranslatorPlugin(typeof(HWSystem.HWSystemPlugin), DefaultPlugin = true)]
    public class HWSystemPluginTranslator : TranslatorPlugin
    {
        /// <summary>
        /// Checks if the given <see cref="TranslatableProperty"/> is supported.
        /// </summary>
        /// <param name="property">The property to be checked.</param>
        /// <returns>true, if the property is supported, false otherwise.</returns>
        public override bool IsPropertySupported(TranslatableProperty property)
        {
            switch (property)
            {
                case TranslatableProperty.Name:
                case TranslatableProperty.Description:
                case TranslatableProperty.Icon:
                case TranslatableProperty.WindowsMessage:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Resolve resource filenames for the given entity and domain.
        /// </summary>
        /// <param name="entity">The given entity to resolve.</param>
        /// <param name="domain">The domain.</param>
        /// <returns>IList of resource filenames.</returns>
        /// <exception cref="NotSupportedException">
        /// Entity 'entity' is not supported by this TranslatorPlugin
        /// </exception>
        protected override IList<string> ResolveResourceFilenames(object entity, string domain)
        {
            HWSystem.HWSystemPlugin plugin = entity as HWSystem.HWSystemPlugin;

            // Null here covers both a null entity and one that is not an HWSystemPlugin.
            if (plugin == null)
            {
                throw new NotSupportedException("Item '" + entity + "' is not a HWSystemPlugin.");
            }

            IList<string> resources = new List<string>(1);
            // The prefix "PluginLoader" is mapped onto the "ModuleConfiguration" resource; every
            // other prefix is used as the resource file name itself.
            if (plugin.KeyPrefix == "PluginLoader")
            {
                resources.Add("ModuleConfiguration");
            }
            else
            {
                resources.Add(plugin.KeyPrefix);
            }

            return resources;
        }

        /// <summary>
        /// The translatable property / keys mapping.
        /// </summary>
        /// <param name="entity">The given entity to resolve.</param>
        /// <param name="property">The given <see cref="TranslatableProperty"/></param>
        /// <returns>Dictionary &lt;object, string&gt; mapping a translatable entity (e.g. a key) to a <see cref="TranslatableProperty"/>
        /// </returns>
        /// <exception cref="NotSupportedException">
        /// Entity 'entity' is not supported by this TranslatorPlugin
        /// or
        /// Property 'property' in entity 'entity' is not supported by this TranslatorPlugin
        /// </exception>
        protected override Dictionary<object, string> GetEntityKeys(object entity, TranslatableProperty property)
        {
            // A direct cast throws InvalidCastException for a wrong type, so the check below only
            // catches a null entity.
            HWSystem.HWSystemPlugin plugin = (HWSystem.HWSystemPlugin)entity;
            if (plugin == null)
            {
                throw new NotSupportedException("Property '" + property + "' in entity '" + entity + "' is not supported by this TranslatorPlugin");
            }

            Dictionary<object, string> keys = new Dictionary<object, string>();
            // Name and Description use a fixed resource key with the prefix as dictionary key, the
            // reverse of Icon and WindowsMessage.
            switch (property)
            {
                case TranslatableProperty.Name:
                    // "PluginLoader" is reported under "RapidPro", matching the special case in
                    // ResolveResourceFilenames.
                    if (plugin.KeyPrefix == "PluginLoader")
                    {
                        keys.Add("RapidPro", "Modulename");
                    }
                    else
                    {
                        keys.Add(plugin.KeyPrefix, "Modulename");
                    }

                    break;
                case TranslatableProperty.Description:
                    if (plugin.KeyPrefix == "PluginLoader")
                    {
                        keys.Add("RapidPro", "Module_Description");
                    }
                    else
                    {
                        keys.Add(plugin.KeyPrefix, "Module_Description");
                    }

                    break;
                case TranslatableProperty.Icon:
                    keys.Add("Irrelevant", "FunctionBlockIcon");
                    break;
                case TranslatableProperty.WindowsMessage:
                    keys.Add("Irrelevant", "Entity_FuncLibPlugin");
                    break;
                default:
                    throw new NotSupportedException("Property '" + property + "' in entity '" + entity + "' is not supported by this TranslatorPlugin");
            }

            return keys;
        }
    }
}
