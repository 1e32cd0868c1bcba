/*
 * Checks the hardware-system plug-ins the provider discovers: the kind each is sorted into, the
 * texts and icons the translators give for plug-ins, kinds, the provider and layout tree items,
 * and how translators treat properties and entities they do not handle. Each test first forces the
 * plug-in assemblies to load.
 */
using System;
using System.Linq;
using torneTec.HostCoreServer.HWSystem;
using torneTec.HostCoreServer.HWSystem.PSSC;
using torneTec.HostCoreServer.SystemConfiguration;
using torneTec.HostCoreServer.Translation;
using Xunit;

namespace torneTec.HostCoreServer.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// Layouts.LoadPlugins has an empty body; the call only makes sure the static constructor
        /// of Layouts has run and loaded the plug-in assemblies before the provider or translators
        /// are used.
        /// </summary>
        public PluginTests() => Layouts.LoadPlugins();

        /// <summary>
        /// Queries a new provider on every call; Single throws when no plug-in or more than one
        /// carries the prefix, so a missing or duplicated install fails at this point.
        /// </summary>
        private static HWSystemPlugin Plugin(string name) =>
            new RapidProPluginProvider().GetPlugins().Cast<HWSystemPlugin>().Single(p => p.KeyPrefix == name);

        [Fact]
        public void InstalledPluginsAreSortedIntoTheirKinds()
        {
            var plugins = new RapidProPluginProvider().GetPlugins().Cast<HWSystemPlugin>().ToList();

            Assert.Equal("PluginType_ModulblockPlugin", ((HWSystemPluginType)Plugin("DS2101").Type).Key);
            Assert.Equal("PluginType_ModulblockPlugin", ((HWSystemPluginType)Plugin("DS2302").Type).Key);
            Assert.Equal("PluginType_BoardPlugin", ((HWSystemPluginType)Plugin("DS1621").Type).Key);
            Assert.Equal("PluginType_ProzessorPlugin", ((HWSystemPluginType)Plugin("DS1007").Type).Key);
            Assert.Equal("PluginType_ConnectorPlugin", ((HWSystemPluginType)Plugin("DS2811").Type).Key);
            Assert.Equal("PluginType_SystemPlugin", ((HWSystemPluginType)Plugin("DS1000").Type).Key);
            // DS4121 is provided but belongs to no kind, so its Type is null.
            Assert.Null(Plugin("DS4121").Type);
            var shown = new HWSysSpec(null).ShowInstalledPlugins().Cast<HWSystemPluginAttribute>().ToList();
            // The sequences are compared in order, so ShowInstalledPlugins must list the
            // provider's plug-ins in the same order, each attribute's Name and Version matching
            // KeyPrefix and ProductVersion.
            Assert.Equal(plugins.Select(p => p.KeyPrefix + " " + p.ProductVersion), shown.Select(a => a.Name + " " + a.Version));
        }

        [Fact]
        public void TranslatorsGiveTheTextsOfPluginsKindsAndProvider()
        {
            HWSystemPlugin plugin = Plugin("DS2101");

            Assert.Equal("DS2101", TranslationService.Translate(plugin, TranslatableProperty.Name));
            Assert.Equal("Hardware plug-in DS2101", TranslationService.Translate(plugin, TranslatableProperty.Description));
            Assert.Equal("Module plug-ins", TranslationService.Translate(plugin.Type, TranslatableProperty.Name));
            Assert.Equal("FunctionBlock.ico", TranslationService.Translate(plugin.Type, TranslatableProperty.Icon));
            Assert.Equal("Hardware-system plug-ins", TranslationService.Translate(new RapidProPluginProvider(), TranslatableProperty.WindowsMessage));
            Assert.Equal("HWSystemPluginTypeFolder.ico", TranslationService.Translate(new RapidProPluginProvider(), TranslatableProperty.Icon));
        }

        [Fact]
        public void TreeItemIconsAreMissingWhereThePluginIsNotInstalled()
        {
            // Migrates the first sample layout into the tree root of a new PSSC system; Item walks
            // that tree depth-first and expects exactly one item per name.
            ITreeItem root = Layouts.System(Layouts.Sample(1)).TreeRoot;

            Assert.Equal("icons/Browser_Icon_SC.16x16.png", TranslationService.Translate(Layouts.Item(root, "SC 1"), TranslatableProperty.ResourceIconName));
            Assert.Equal("icons/Browser_Icon_Missing_SC.16x16.png", TranslationService.Translate(Layouts.Item(root, "SC 2"), TranslatableProperty.ResourceIconName));
            Assert.Equal("Control board", TranslationService.Translate(Layouts.Item(root, "Control board"), TranslatableProperty.DisplayName));
            // SC 2, the item with the missing icon, also carries Invalid besides Existing and
            // Active; SC 1 carries only the latter two.
            Assert.Equal(BlockState.Existing | BlockState.Active | BlockState.Invalid, ((IBlock)Layouts.Item(root, "SC 2")).BlockState);
            Assert.Equal(BlockState.Existing | BlockState.Active, ((IBlock)Layouts.Item(root, "SC 1")).BlockState);
        }

        [Fact]
        public void TranslatorsRefuseOtherPropertiesAndEntities()
        {
            HWSystemPlugin plugin = Plugin("DS2101");
            var provider = new RapidProPluginProvider();

            // Each translator returns null for a property it does not supply, throws
            // InvalidCastException for an entity of another type and NotSupportedException for a
            // null entity.
            Assert.Null(new HWSystemPluginTranslator().Translate(plugin, TranslatableProperty.DisplayName));
            Assert.Null(new HWSystemTypePluginTranslator().Translate(plugin.Type, TranslatableProperty.ResourceIconName));
            Assert.Null(new RapidProPluginProviderTranslator().Translate(provider, TranslatableProperty.DisplayName));
            Assert.Throws<InvalidCastException>(() => new HWSystemPluginTranslator().Translate(provider, TranslatableProperty.Name));
            Assert.Throws<NotSupportedException>(() => new HWSystemPluginTranslator().Translate(null, TranslatableProperty.Name));
            Assert.Throws<InvalidCastException>(() => new HWSystemTypePluginTranslator().Translate(plugin, TranslatableProperty.Name));
            Assert.Throws<NotSupportedException>(() => new HWSystemTypePluginTranslator().Translate(null, TranslatableProperty.Name));
            Assert.Throws<InvalidCastException>(() => new RapidProPluginProviderTranslator().Translate(plugin, TranslatableProperty.Name));
            Assert.Throws<NotSupportedException>(() => new RapidProPluginProviderTranslator().Translate(null, TranslatableProperty.Name));
        }

        [Fact]
        public void ThePluginLoaderPrefixReadsTheModuleConfigurationTexts()
        {
            // Built directly rather than taken from the provider; its Name and Description
            // translate to generic module texts, not to a plug-in key as DS2101 does.
            var loader = new HWSystemPlugin("1.0", "PSSCModule", new[] { "PluginLoader" }, "PluginLoader");

            Assert.Equal("Hardware module", TranslationService.Translate(loader, TranslatableProperty.Name));
            Assert.Equal("A module of the hardware system", TranslationService.Translate(loader, TranslatableProperty.Description));
        }
    }
}
