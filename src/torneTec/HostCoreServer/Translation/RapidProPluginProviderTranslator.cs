using System;
using System.Collections.Generic;
using torneTec.Hcs.Translator;
using torneTec.Hcs.Translator.Export;

namespace torneTec.HostCoreServer.Translation
{
    /// <summary>
    /// Translator for <see cref="RapidProPluginProvider"/>.
    /// </summary>
    [TranslatorPlugin(typeof(HWSystem.RapidProPluginProvider), DefaultPlugin = true)]
    public class RapidProPluginProviderTranslator : TranslatorPlugin
    {
        /// <summary>
        /// Checks if the give property is supported by this translator.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns>
        /// <c>true</c> if it is supported; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsPropertySupported(TranslatableProperty property)
        {
            // Name, Description, Icon and WindowsMessage are the only properties GetEntityKeys
            // gives a key for; another property there yields an empty dictionary.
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
        /// Resolve strings from resource files.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="domain">The domain.</param>
        /// <returns>Collection of resources names.</returns>
        /// <exception cref="NotSupportedException">Entity &apos;{entity}&apos; is not supported by this TranslatorPlugin.</exception>
        protected override IList<string> ResolveResourceFilenames(object entity, string domain)
        {
            // Only this provider type is accepted; any other entity is rejected rather than
            // resolved against the wrong resource file.
            if (!(entity is HWSystem.RapidProPluginProvider))
            {
                throw new NotSupportedException("Entity '" + entity + "' is not supported by this TranslatorPlugin");
            }
            // Every key of this provider resolves from the single "HWSystem" resource, whatever
            // domain is passed.
            var resources = new List<string>(1);
            resources.Add("HWSystem");
            return resources;
        }

        /// <summary>
        /// Gets the entity keys.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="property">The property.</param>
        /// <returns>
        /// Collection of key names.
        /// </returns>
        /// <exception cref="NotSupportedException">Entity &apos;{entity}&apos; is not supported by this TranslatorPlugin.</exception>
        protected override Dictionary<object, string> GetEntityKeys(object entity, TranslatableProperty property)
        {
            // A direct cast throws InvalidCastException for a wrong type before this check runs,
            // so only a null entity reaches the NotSupportedException.
            if ((HWSystem.RapidProPluginProvider)entity == null)
            {
                throw new NotSupportedException("Entity '" + entity + "' is not supported by this TranslatorPlugin");
            }
            Dictionary<object, string> keys = new Dictionary<object, string>();
            // An unlisted property falls through the switch with no case, so an empty dictionary
            // is returned instead of an exception.
            switch (property)
            {
                case TranslatableProperty.Name:
                    // The dictionary key is a fixed "Irrelevant" placeholder; only the value, the
                    // resource key, carries meaning here.
                    keys.Add("Irrelevant", "Entity_HWSystemPluginProv");
                    break;
                case TranslatableProperty.Description:
                    keys.Add("Irrelevant", "HWSystem_description");
                    break;
                case TranslatableProperty.Icon:
                    // The icon key is fixed and does not depend on the entity.
                    keys.Add("Irrelevant", "HWSystemPluginTypeFolderIcon");
                    break;
                case TranslatableProperty.WindowsMessage:
                    // The message key is the same resource key as the Name property.
                    keys.Add("Irrelevant", "Entity_HWSystemPluginProv");
                    break;
            }

            return keys;
        }
    }
}
