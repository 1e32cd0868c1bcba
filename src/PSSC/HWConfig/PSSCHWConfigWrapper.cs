/*
 * Builds the decorators that present PSSC configuration structure items, module ports and module
 * channels through the hardware-system tree, block and port interfaces. DecoratorFactory keeps one
 * decorator per StructureItem and picks the decorator class from the item's module type. On a
 * repeated request it hands the newer item to the cached decorator through Update instead of
 * creating another. StructureItemDecorator forwards most members to the wrapped item and gets
 * child decorators from the hardware system. Port and channel decorators hang off a parent
 * StructureItemModuleDecorator and reach pins and signals through the PSSCHWModule that parent
 * finds.
 */
using System;
using System.Collections.Generic;
using torneTec.HostCoreServer.HWSystem.Configuration;
using torneTec.HostCoreServer.HWSystem.Hardware;
using torneTec.HostCoreServer.HWSystem.Legacy;
using torneTec.HostCoreServer.SystemConfiguration;

#pragma warning disable 618

namespace torneTec.HostCoreServer.HWSystem.PSSC.HWConfig
{
  #region DecoratorFactory

  internal class DecoratorFactory
  {
    /// <summary>
    /// Cache of one decorator per structure item, matched by whatever equality StructureItem
    /// defines. Entries are never removed, so each decorator lives as long as the factory.
    /// </summary>
    private readonly Dictionary<torneTec.HostCoreServer.HWSystem.Configuration.StructureItem, StructureItemDecorator> _decorators = new Dictionary<global::torneTec.HostCoreServer.HWSystem.Configuration.StructureItem, StructureItemDecorator>();
    private readonly HWSysSpec _hwSystem;


    #region internals
    internal DecoratorFactory(HWSysSpec hwSystem)
    {
      this._hwSystem = hwSystem;
    }

    /// <summary>
    /// Returns the cached decorator for the item, or creates, stores and returns a new one.
    /// Example: the first call with a "PS" item stores a StructureItemModuleDecorator. A later call
    /// with the same key returns that same object after Update has pointed it at the passed item.
    /// </summary>
    internal StructureItemDecorator Get(torneTec.HostCoreServer.HWSystem.Configuration.StructureItem item)
    {
      StructureItemDecorator decorator;
      if (!_decorators.TryGetValue(item, out decorator))
      {
        // The module type string selects the subclass. "PS", "SC" and "TRX" share the module
        // decorator, and any unlisted type, including one that differs only in letter case, gets
        // the plain StructureItemDecorator.
        switch (item.ModulePosition.ModuleType)
        {
          case "Board":
            decorator = new StructureItemBoardDecorator(item, _hwSystem);
            break;
          case "System":
            decorator = new TopologyDecorator(item, _hwSystem);
            break;
          case "PS":
          case "SC":
          case "TRX":
            decorator = new StructureItemModuleDecorator(item, _hwSystem);
            break;
          default:
            decorator = new StructureItemDecorator(item, _hwSystem);
            break;
        }
        _decorators.Add(item, decorator);
      }
      else
      {
        // Update swaps the wrapped item, so callers always get a decorator that reflects the item
        // they just passed in.
        decorator.Update(item);
      }

      return decorator;
    }
    #endregion
  }
  #endregion

  #region PortDecorator
  /// <summary>
  /// Wraps a core port for a PSSC module. Direction, name, type, properties, width and id come from
  /// the wrapped port. Every other member returns a fixed value: disabled, not deletable, not
  /// inner, no links, a single link at most, Configured state and an All view direction.
  /// </summary>
  internal class PortDecorator : ICorePort
  {
    #region fields
    private readonly ICorePort decoratedObject;
    private readonly StructureItemModuleDecorator parent;
    #endregion

    #region interal methods
    internal PortDecorator( ICorePort port, StructureItemModuleDecorator parent )
    {
      this.decoratedObject = port;
      this.parent = parent;
    }
    #endregion

    #region IPort Members

    public SignalDirection Direction
    {
      get
      {
        return decoratedObject.Direction;
      }
    }

    public bool Enabled
    {
      get
      {
        return false;
      }
    }

    public bool IsDeletable
    {
      get
      {
        return false;
      }
    }

    public bool IsInnerPort
    {
      get
      {
        return false;
      }
    }

    public System.Collections.ICollection Links
    {
      // A new empty array is returned on each read, so the link collection is always empty.
      get { return new object[0]; }
    }

    public IBlock MainBlock
    {
      // The parent module decorator serves both as the main block here and as the IPort.Parent
      // sub-block below.
      get { return parent; }
    }

    public bool MultipleLinksAllowed
    {
      get
      {
        return false;
      }
    }

    public string Name
    {
      get
      {
        return decoratedObject.Name;
      }
    }

    public string OwnType
    {
      get
      {
        return decoratedObject.OwnType;
      }
    }

    public PortState PortState
    {
      get
      {
        return PortState.Configured;
      }
    }

    public IConsistentNode Properties
    {
      get
      {
        return decoratedObject.Properties;
      }
    }

    public PortDirection ViewDirection
    {
      get
      {
        return PortDirection.All;
      }
    }

    public int Width
    {
      get
      {
        return decoratedObject.Width;
      }
    }

    ISubBlock IPort.Parent
    {
      get
      {
        return parent;
      }
    }

    /// <summary>
    /// Adding, removing or reporting a link leaves the port unchanged, and Links stays empty.
    /// </summary>
    public void AddLink(ILink link)
    {
    }

    public string GetId()
    {
      return decoratedObject.GetId();
    }

    public void RemoveLink(ILink link)
    {
    }

    public void LinkCreated(ILink link)
    {

    }
    #endregion
    #region internals
    /// <summary>
    /// Typed access to the owning module decorator, which the derived ports use to call
    /// FindHardwareObject.
    /// </summary>
    internal StructureItemModuleDecorator Parent
    {
      get { return parent; }
    }
    #endregion
  }
  #endregion

  #region ConnectorPortDecorator
  internal class ConnectorPortDecorator : PortDecorator, IConnectorPort
  {
    /// <summary>
    /// A typed reference to the same port the base class holds as ICorePort, kept so that Position
    /// can be read.
    /// </summary>
    private readonly ModulePortWrapper decoratedObject;
    #region internals
    internal ConnectorPortDecorator(ModulePortWrapper decoratedObject, StructureItemModuleDecorator parent)
      : base(decoratedObject, parent)
    {
      this.decoratedObject = decoratedObject;
    }
    #endregion

    #region IConnectorPort Members

    public SignalPosition Position
    {
      // A new SignalPositionWrapper is created on every read.
      get { return new SignalPositionWrapper(decoratedObject.Position); }
    }

    /// <summary>
    /// Returns null when the parent's hardware object is not a PSSCHWModule. Otherwise it returns
    /// whatever that module gives for this port's signal position.
    /// </summary>
    public IConnectorPin GetConnectorPin()
    {
      IConnectorPin pin = null;
      var pssc = Parent.FindHardwareObject() as PSSCHWModule;
      if (pssc != null)
      {
        pin = pssc.GetConnectorPin(Position);
      }
      return pin;
    }
    #endregion

  }
  #endregion

  #region ModulePortDecorator
  internal class ModulePortDecorator : PortDecorator, IModulePort
  {
    /// <summary>
    /// The same port as the base reference, kept with its ModulePortWrapper type for access to
    /// Position.
    /// </summary>
    private readonly ModulePortWrapper decoratedObject;
    #region internals
    internal ModulePortDecorator(ModulePortWrapper port, StructureItemModuleDecorator parent)
      : base(port, parent)
    {
      this.decoratedObject = port;
    }
    #endregion

    #region IModulePort Members

    public SignalPosition SignalPosition
    {
      get
      {
        return new SignalPositionWrapper(decoratedObject.Position); 
      }
    }

    /// <summary>
    /// Never returns null. The result is an empty array when there is no PSSCHWModule or it has no
    /// signal at this position, and otherwise a one-element array holding that signal.
    /// </summary>
    public IHWSignal[] GetHWSignals()
    {
      IHWSignal[] signals = null;
      var pssc = Parent.FindHardwareObject() as PSSCHWModule;
      if (pssc != null)
      {
        var hwSignal = pssc.GetHWSignal(SignalPosition);
        if (hwSignal != null)
        {
          signals = new[] {hwSignal};
        }
      }
      if (signals == null)
      {
        signals = new IHWSignal[0];
      }
      return signals;
    }
    #endregion
  }
  #endregion

  #region ModuleChannelDecorator
  /// <summary>
  /// Wraps a module channel. Contexts, display context, layouts and status or property
  /// notifications go to the parent module decorator, while channel data comes from the wrapped
  /// channel.
  /// </summary>
  internal class ModuleChannelDecorator : IModuleChannel
  {
    private readonly StructureItemModuleDecorator parent;
    /// <summary>
    /// Not readonly because Update replaces it.
    /// </summary>
    private ModuleChannelWrapper decoratedObject;

    public ModuleChannelDecorator(ModuleChannelWrapper decoratedObject, StructureItemModuleDecorator parent)
    {
      this.parent = parent;
      // Going through Update keeps construction and later refreshes on the same path.
      Update(decoratedObject);
    }

    #region IModuleChannel Members

    public string Address
    {
      get { throw new Exception("The method or operation is not implemented."); }
    }

    public uint ChannelNo
    {
      get { return decoratedObject.Channel.ChannelNo; }
    }

    public IConsistentNode ConfigData
    {
      get
      {
        return decoratedObject.ConfigData;
      }
    }

    public IList<IConnectorPort> ConnectorPorts
    {
      get
      {
        // Builds a new list on every read through the parent class's static factory.
        // ConnectorPorts and OuterPorts both build from the channel's outer ports.
        return StructureItemModuleDecorator.CreateConnectorPorts(decoratedObject.OuterPorts, parent);
      }
    }

    public IDictionary<string, IConsistentElement> Contexts
    {
      get { return parent.Contexts; }
    }

    public string DisplayContext
    {
      get { return parent.DisplayContext; }
    }

    public string Id
    {
      get { throw new Exception("The method or operation is not implemented."); }
    }

    public System.Collections.ICollection InnerPorts
    {
      // InnerPorts and ModulePorts both build new port decorators from the channel's inner ports
      // on every read.
      get { return StructureItemModuleDecorator.CreateModulePorts(decoratedObject.InnerPorts, parent); }
    }

    public bool IsConfigurable
    {
      get { return decoratedObject.IsConfigurable; }
    }

    public bool IsDeletable
    {
      get { return decoratedObject.IsDeletable; }
    }

    public bool IsUsed
    {
      get
      {
        return decoratedObject.IsUsed;
      }
      set
      {
        decoratedObject.IsUsed = value;
      }
    }


    public IEnumerable<LayoutStruct> Layouts
    {
      get { return parent.Layouts; }
    }

    public IList<IModulePort> ModulePorts
    {
      get
      {
        return StructureItemModuleDecorator.CreateModulePorts(decoratedObject.InnerPorts, parent);
      }
    }

    public string Name
    {
      get { return decoratedObject.Name; }
    }

    public System.Collections.ICollection OuterPorts
    {
      get { return StructureItemModuleDecorator.CreateConnectorPorts(decoratedObject.OuterPorts, parent); }
    }

    public ISubBlock ParentBlock
    {
      get { return parent; }
    }

    public ICollection<string> PinRoles
    {
      get { throw new Exception("The method or operation is not implemented."); }
    }

    public ICollection<IPin> Pins
    {
      get { throw new Exception("The method or operation is not implemented."); }
    }

    public string PreSelectionId
    {
      // Example: channel number 3 gives "Channel 3".
      get { return string.Format("Channel {0}", decoratedObject.Channel.ChannelNo); }
    }

    public uint RelativeSlot
    {
      get { return decoratedObject.Channel.RelativeSlot; }
    }

    public System.Collections.ICollection SubBlocks
    {
      get { return null; }
    }

    public bool Visible
    {
      get { return true; }
    }

    public bool CanConfigure(object selectedItem)
    {
      return decoratedObject.CanConfigure(selectedItem);
    }

    public ICollection<string> GetPinRoles(IPin pin)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public ICollection<IPin> GetPins(string role)
    {
      throw new Exception("The method or operation is not implemented.");
    }

    public void OnConfigurationStatusChanged(ConfigurationStatus status)
    {
      parent.OnConfigurationStatusChanged(status);
    }

    public void OnPropertyHide(IWorkingValue workingValue)
    {
      parent.OnPropertyHide(workingValue);
    }

    public void OnPropertyShow(IWorkingValue workingValue)
    {
      parent.OnPropertyShow(workingValue);
    }
    /// <summary>
    /// Always reports no pre-selection id and sets it to null.
    /// </summary>
    public bool TryGetPreSelectionId(object selectedItem, out string preSelectionId)
    {
      preSelectionId = null;
      return false;
    }
    #endregion

    #region internals

    internal void Update(ModuleChannelWrapper channel)
    {
      decoratedObject = channel;
    }
    #endregion

    #region event handling
    public event EventHandler RefreshDisplay;
    #endregion
    #region overrides

    public override string ToString()
    {
      // The DS number comes from the parent's module position. Example: parent 1601 and channel 2
      // give "DsNumber 1601, Channel 2".
      return string.Format("DsNumber {0}, Channel {1}", parent.ModulePosition.DSNumber, ChannelNo);
    }

    #endregion
  }
  #endregion
  #region StructureItemDecorator
  /// <summary>
  /// Base decorator for a configuration structure item. It answers tree-item and structure-item
  /// members from the wrapped item and computes the item state from its blocks.
  /// </summary>
  internal class StructureItemDecorator : ITreeItem, HostCoreServer.HWSystem.Frame.IStructureItem, IHWSystemTreeItem
  { 
    #region fields
    #region io
    
    private readonly HWSysSpec hwSystem;

    /// <summary>
    /// Replaced by Update, so the decorator can outlive the StructureItem instance it first
    /// wrapped.
    /// </summary>
    private torneTec.HostCoreServer.HWSystem.Configuration.StructureItem decoratedObject;
    /// <summary>
    /// Zero until a subclass calls SetGenericFlags.
    /// </summary>
    private int genericFlags;
    #endregion
    #endregion

    #region internals

    internal StructureItemDecorator(torneTec.HostCoreServer.HWSystem.Configuration.StructureItem structureItem, HWSysSpec hwSystem)
    {
      this.hwSystem = hwSystem;
      // Update is virtual, so an override runs here before the derived constructor body. An
      // override must therefore not depend on fields that the derived constructor sets.
      Update( structureItem );
    }

    public HWSysSpec HwSystem
    {
      get { return hwSystem; }
    }

    public torneTec.HostCoreServer.HWSystem.Configuration.StructureItem DecoratedObject
    {
      get { return decoratedObject; }
    }


    internal int GenericFlags
    {
      get { return genericFlags; }
    }

    internal virtual void Update( torneTec.HostCoreServer.HWSystem.Configuration.StructureItem structureItem )
    {
      decoratedObject = structureItem;
    }

    protected void SetGenericFlags( int genericFlags )
    {
      this.genericFlags = genericFlags;
    }
    #endregion


    #region ITreeItem Members

    public ComponentType Component
    {
      get { return decoratedObject.Component; }
    }

    public IBlock ConfigurableBlock
    {
      get
      {
        // The first existing block, or null when the item has no blocks.
        return decoratedObject.ExistingBlocks.Count > 0 ? (IBlock)decoratedObject.ExistingBlocks[0] : null;
      }
    }

    public IDictionary<string, IConsistentElement> Contexts
    {
      get { return decoratedObject.Contexts; }
    }

    public virtual System.Collections.IList ExistingBlocks
    {
      get { return decoratedObject.ExistingBlocks; }
    }

    public string DisplayContext
    {
      get { return decoratedObject.DisplayContext; }
    }

    public string InternalName
    {
      get { return decoratedObject.InternalName; }
    }

    public bool IsConfigurable
    {
      get { return decoratedObject.IsConfigurable; }
    }

    public IEnumerable<LayoutStruct> Layouts
    {
      get
      {
        return decoratedObject.Layouts;
      }
    }

    public event EventHandler RefreshDisplay;

    public string Name
    {
      get { return decoratedObject.Name; }
    }

    public ITreeItem Parent
    {
      // Null when the wrapped item's parent is not an ITreeItem.
      get { return decoratedObject.Parent as ITreeItem; }
    }

    public string PreSelectionId
    {
      get { return decoratedObject.PreSelectionId; }
    }

    public IConsistentNode Properties
    {
      get { return decoratedObject.Properties; }
    }

    public ItemState State
    {
      get
      {
        // The state is Free only when the first existing block has the Active flag set. A null
        // list, an empty list or an inactive first block all give NotAvailable. ExistingBlocks is
        // read through the virtual property, so a subclass override is honored here.
        ItemState state = ItemState.NotAvailable;
        if (this.ExistingBlocks != null &&
            this.ExistingBlocks.Count > 0 &&
            (((IBlock)this.ExistingBlocks[0]).BlockState & BlockState.Active) != 0)
        {
          state = ItemState.Free;
        }
        return state;
      }
    }

    public IList<HostCoreServer.HWSystem.Frame.IStructureItem> SubItems
    {
      get
      {
        // Builds a new array on every read with one decorator per sub item, in the same order,
        // each taken from the hardware system. The cast throws InvalidCastException if a sub item
        // is not a StructureItem.
        StructureItemDecorator[] items = new StructureItemDecorator[decoratedObject.SubItems.Count];
        for (int i = 0; i < decoratedObject.SubItems.Count; i++)
        {
          torneTec.HostCoreServer.HWSystem.Configuration.StructureItem item = (torneTec.HostCoreServer.HWSystem.Configuration.StructureItem)decoratedObject.SubItems[i];
          StructureItemDecorator decorator = hwSystem.GetDecorator(item);
          items[i] = decorator;
        }
        return items;
      }
    }

    public System.Collections.ICollection SubTreeItems
    {
      get
      {
        // The cast succeeds because the array returned by SubItems implements ICollection.
        return (System.Collections.ICollection)SubItems;
      }
    }

    public string TreeItemType
    {
      get { return decoratedObject.TreeItemType; }
    }

    public bool CanConfigure(object selectedItem)
    {
      return this.DecoratedObject.CanConfigure(selectedItem);
    }

    public bool IsBlockCreatable()
    {
      return decoratedObject.IsBlockCreatable();
    }

    public virtual void OnConfigurationStatusChanged(ConfigurationStatus status)
    {
      decoratedObject.OnConfigurationStatusChanged(status);
    }

    public void OnPropertyHide(IWorkingValue workingValue)
    {
      decoratedObject.OnPropertyHide(workingValue);
    }

    public void OnPropertyShow(IWorkingValue workingValue)
    {
      decoratedObject.OnPropertyShow(workingValue);
    }

    /// <summary>
    /// Always reports no pre-selection id, whatever the wrapped item would give.
    /// </summary>
    public bool TryGetPreSelectionId(object selectedItem, out string preSelectionId)
    {
      preSelectionId = null;
      return false;
    }
    #endregion

    #region IStructureItem Members
    public ModulePosition ModulePosition
    {
      // The public property returns the position converted by ModulePositionWrapper.
      get { return ModulePositionWrapper.Convert(decoratedObject.ModulePosition); }
    }

    HostCoreServer.HWSystem.Frame.ModulePosition HostCoreServer.HWSystem.Frame.IModuleId.ModulePosition
    {
      // The explicit IModuleId implementation returns the wrapped item's unconverted position.
      get { return decoratedObject.ModulePosition; }
    }
    #endregion

    #region overrides

    public override string ToString()
    {
      return DecoratedObject.ToString();
    }

    #endregion
  }
  #endregion
}
