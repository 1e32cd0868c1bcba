/*
 * Translator plugin for StructureItemDecorator entities. For ResourceIconName it builds an icon
 * file name from the module type and from whether the module's plugin is installed. Every entity
 * looks up its resources in the single "ModuleConfiguration" set. When no translation applies, the
 * default DisplayName of a tree item is its own Name.
 */
namespace torneTec.HostCoreServer.HWSystem.PSSC
{
  using System.Collections.Generic;
  using torneTec.HostCoreServer.HWSystem.Configuration;
  using torneTec.HostCoreServer.HWSystem.Legacy;
  using torneTec.HostCoreServer.HWSystem.PSSC.HWConfig;
  using torneTec.HostCoreServer.Translation;

  [TranslatorPlugin(typeof(StructureItemDecorator))]
  public class RapidProTreeItemTranslator : TranslatorPlugin
  {
    private const string SystemType = "RapidPro";

    /// <summary>
    /// Initializes a new instance of the <see cref="RapidProTreeItemTranslator"/> class.
    /// </summary>
    public RapidProTreeItemTranslator()
    {
    }

    public override bool IsPropertySupported(TranslatableProperty property)
    {
      if (property == TranslatableProperty.ResourceIconName)
      {
        return true;
      }
      return base.IsPropertySupported(property);
    }

    /// <summary>
    /// Returns at most one entry, mapping the entity to its icon file name; any other property or
    /// entity type, or a module without a resource name, gives an empty dictionary.
    /// </summary>
    protected override Dictionary<object, string> GetEntityKeys(object entity, TranslatableProperty property)
    {
      var entities = new Dictionary<object, string>();
      var sItem = entity as StructureItemDecorator;
      if (sItem != null && property == TranslatableProperty.ResourceIconName)
      {
        var iconFn = GetIconName(sItem, sItem.GenericFlags);
        if (iconFn != null)
        {
          entities.Add(entity, iconFn);
        }
      }

      return entities;
    }

    /// <summary>
    /// The entity and domain are ignored: every lookup resolves to this one resource name.
    /// </summary>
    protected override IList<string> ResolveResourceFilenames(object entity, string domain)
    {
      return new[] { "ModuleConfiguration" };
    }

    /// <summary>
    /// The installed check uses the decorator's generic flags together with its module position.
    /// </summary>
    private static string GetIconName(StructureItemDecorator decorator, int genericFlags)
    {
      bool isMissing = !IsPluginInstalled(decorator.ModulePosition, genericFlags);
      string moduleResourceName = GetModuleResourceName(decorator.ModulePosition.ModuleType);
      string iconFn = null;
      if (moduleResourceName != null)
      {
        string strMissing = isMissing ? "Missing_" : null;
        // For module type "PS" with its plugin missing this gives
        // "Browser_Icon_Missing_PS.16x16.png"; when it is installed, the null strMissing
        // interpolates as empty, giving "Browser_Icon_PS.16x16.png".
        iconFn = $"Browser_Icon_{strMissing}{moduleResourceName}.16x16.png";
      }
      return iconFn;
    }

    private static bool IsPluginInstalled(ModulePosition position, int genericFlags)
    {
      return PsscDisplayVisitor.IsPluginInstalled(ModulePositionWrapper.Convert(position), genericFlags);
    }

    /// <summary>
    /// The module type is used unchanged, so a null ModuleType yields no icon.
    /// </summary>
    private static string GetModuleResourceName(string moduleType)
    {
      return moduleType;
    }

    /// <summary>
    /// Only DisplayName on an ITreeItem gets a value, its Name; every other case returns null.
    /// </summary>
    protected override object GetDefaultReturnValue(object entity, TranslatableProperty property, object value,
        string domain, ITranslationContext tc)
    {
      var treeItem = entity as torneTec.HostCoreServer.SystemConfiguration.ITreeItem;
      if (treeItem != null && property == TranslatableProperty.DisplayName)
      {
        return treeItem.Name;
      }

      return null;
    }

  }
}
