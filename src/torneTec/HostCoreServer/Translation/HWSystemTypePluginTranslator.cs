using System;
using System.Collections.Generic;
using torneTec.Hcs.Translator;
using torneTec.Hcs.Translator.Export;

namespace torneTec.HostCoreServer.Translation
{
    /// <summary>
    /// Translates HWSystemPluginType
    /// </summary>
    [TranslatorPlugin(typeof(HWSystem.HWSystemPluginType), DefaultPlugin = true)]
    public class HWSystemTypePluginTranslator : TranslatorPlugin
    {
        /// <summary>
        /// Checks if the given <see cref="TranslatableProperty"/> is supported.
        /// </summary>
        /// <param name="property">The property to be checked.</param>
        /// <returns>true, if the property is supported, false otherwise.</returns>
        public override bool IsPropertySupported(TranslatableProperty property)
        {
            // Must stay in step with the switch in GetEntityKeys, whose default case throws for
            // every property not listed here.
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
            // The safe cast lets a wrong type end in NotSupportedException rather than
            // InvalidCastException.
            var plugin = entity as HWSystem.HWSystemPluginType;
            if (plugin == null)
            {
                throw new NotSupportedException("Entity '" + entity + "' is not supported by this TranslatorPlugin");
            }
            var resources = new List<string>(1);
            // The plugin's own Domain names the resource file, so each plugin type may resolve
            // from a different file.
            resources.Add(plugin.Domain);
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
            // A direct cast throws InvalidCastException for a wrong type, so the null check below
            // only catches a null entity.
            var plugin = (HWSystem.HWSystemPluginType)entity;
            if (plugin == null)
            {
                throw new NotSupportedException("Entity '" + entity + "' is not supported by this TranslatorPlugin");
            }
            var keys = new Dictionary<object, string>();
            switch (property)
            {
                case TranslatableProperty.Name:
                    // Keys are built from the plugin Key, for example a Key "Foo" gives "Foo_Name"
                    // and "Foo_Description".
                    keys.Add("Irrelevant", plugin.Key + "_Name");
                    break;
                case TranslatableProperty.Description:
                    keys.Add("Irrelevant", plugin.Key + "_Description");
                    break;
                case TranslatableProperty.Icon:
                    // Icon and message keys are fixed and the same for every plugin type.
                    keys.Add("Irrelevant", "FunctionBlockIcon");
                    break;
                case TranslatableProperty.WindowsMessage:
                    keys.Add("Irrelevant", "Entity_HWSystemPluginType");
                    break;
                default:
                    // Unlike the provider translator, an unsupported property throws instead of
                    // returning an empty dictionary.
                    throw new NotSupportedException("Property '" + property + "' in entity '" + entity + "' is not supported by this TranslatorPlugin");
            }
            return keys;
        }
    }
}
