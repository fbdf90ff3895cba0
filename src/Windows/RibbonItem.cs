using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Internal.Windows;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
  /// <summary>
  /// RibbonItem Selected event argument class.
  /// </summary>
  public class ItemSelectedEventArgs : RoutedEventArgs
  {
    private object mSelectedItem;

    /// <summary>
    /// Initializes an empty instance.
    /// </summary>
    public ItemSelectedEventArgs()
    {
    }

    /// <summary>
    /// Initializes an instance by an item.
    /// </summary>
    public ItemSelectedEventArgs(object selectedItem)
    {
      mSelectedItem = selectedItem;
    }

    /// <summary>
    /// Represents the selected item.
    /// </summary>
    public object SelectedItem
    {
      get
      {
        return mSelectedItem;
      }
      set
      {
        mSelectedItem = value;
      }
    }
  }

  /// <summary>
  /// RibbonItem click event argument class.
  /// </summary>
  public class ClickEventArgs : EventArgs
  {
    private bool mbHandled;

    /// <summary>
    /// Initializes an empty instance that doesn't have the event been handled.
    /// </summary>
    public ClickEventArgs()
    {
      mbHandled = false;
    }

    /// <summary>
    /// Gets or sets whether the Click event has been handled.
    /// </summary>
    public bool Handled
    {
      get
      {
        return mbHandled;
      }
      set
      {
        mbHandled = value;
      }
    }
  }

  /// <summary>
  /// Base class of every item shown in a ribbon panel, a toolbar or a menu. It holds the item's
  /// identity, content, tooltip, state and layout values and raises PropertyChanged when one of
  /// them changes. Text, Image, LargeImage and IsEnabled read and write through a binding when one
  /// is set (RibbonItemBindings); a change pushed by such a binding reaches OnBindingsChanged
  /// through the weak event manager. CurrentImage and CurrentText are what a view shows: they come
  /// from ItemOverride when an override (such as a list button's current item) is set, otherwise
  /// from the item itself, at the size given by CurrentSize.
  /// </summary>
  [PublicApi]
  public class RibbonItem : DependencyObject, INotifyPropertyChanged, IWeakEventListener, ICloneable, IRibbonContentUid, IRibbonContentVersion
  {
    /// <summary>
    /// Initializes a new instance with the default values and the host's initial content version.
    /// </summary>
    public RibbonItem()
    {
      RibbonContentVersionManager.SetInitialVersion(mVersion);
    }

    #region Content id and version

    string IRibbonContentUid.UID
    {
      get { return msUid; }
      set { msUid = value; }
    }

    int IRibbonContentVersion.MajorVersion
    {
      get { return mVersion.MajorVersion; }
      set { mVersion.MajorVersion = value; }
    }

    int IRibbonContentVersion.MinorVersion
    {
      get { return mVersion.MinorVersion; }
      set { mVersion.MinorVersion = value; }
    }

    int IRibbonContentVersion.UserVersion
    {
      get { return mVersion.UserVersion; }
      set { mVersion.UserVersion = value; }
    }

    #endregion

    #region Events

    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    #region Identity and content

    /// <summary>
    /// Gets or sets the item's id.
    /// </summary>
    [PublicApi]
    [DefaultValue(null)]
    public string Id
    {
      get { return msId; }
      set
      {
        if (msId == value) return;
        msId = value;
        NotifyPropertyChanged("Id", "Cookie");
      }
    }

    /// <summary>
    /// Gets or sets the item's name.
    /// </summary>
    [PublicApi]
    [DefaultValue(null)]
    public string Name
    {
      get { return msName; }
      set
      {
        if (msName == value) return;
        msName = value;
        NotifyPropertyChanged("Name");
      }
    }

    /// <summary>
    /// Gets or sets the item's text; a text binding, when set, takes the value.
    /// </summary>
    [PublicApi]
    [DefaultValue(null)]
    public string Text
    {
      get
      {
        string text;
        if (RibbonItemBindings.TryGetText(this, out text))
          return text;
        return msText;
      }
      set
      {
        // A bound value is reported through OnBindingsChanged.
        if (RibbonItemBindings.TrySetText(this, value))
          return;
        if (msText == value) return;
        msText = value;
        NotifyPropertyChanged("Text");
        UpdateCurrentText();
      }
    }

    /// <summary>
    /// Gets or sets the binding for Text.
    /// </summary>
    [InternalUseOnly]
    public BindingBase TextBinding
    {
      get { return RibbonItemBindings.GetTextBinding(this); }
      set { RibbonItemBindings.SetTextBinding(this, value); }
    }

    /// <summary>
    /// Gets or sets the item's description.
    /// </summary>
    [PublicApi]
    [DefaultValue(null)]
    public string Description
    {
      get { return msDescription; }
      set
      {
        if (msDescription == value) return;
        msDescription = value;
        NotifyPropertyChanged("Description");
      }
    }

    /// <summary>
    /// Gets or sets custom data of the item.
    /// </summary>
    [PublicApi]
    [DefaultValue(null)]
    public object Tag
    {
      get { return mTag; }
      set
      {
        if (ReferenceEquals(mTag, value)) return;
        mTag = value;
        NotifyPropertyChanged("Tag");
      }
    }

    /// <summary>
    /// Gets or sets the name of the group the item is listed under when its list groups items.
    /// </summary>
    [PublicApi]
    [DefaultValue(null)]
    public string GroupName
    {
      get { return msGroupName; }
      set
      {
        if (msGroupName == value) return;
        msGroupName = value;
        NotifyPropertyChanged("GroupName");
      }
    }

    /// <summary>
    /// Gets or sets the key tip; while an override is set (OverrideKeyTip), the override is
    /// returned.
    /// </summary>
    [PublicApi]
    [DefaultValue(null)]
    public string KeyTip
    {
      get { return (msKeyTipOverride != null) ? msKeyTipOverride : msKeyTip; }
      set
      {
        if (msKeyTip == value) return;
        msKeyTip = value;
        NotifyPropertyChanged("KeyTip");
      }
    }

    /// <summary>
    /// Shows the given key tip in place of the item's own until RestoreKeyTip is called.
    /// </summary>
    internal void OverrideKeyTip(string keyTip)
    {
      if (msKeyTipOverride == keyTip) return;
      msKeyTipOverride = keyTip;
      NotifyPropertyChanged("KeyTip");
    }

    /// <summary>
    /// Brings back the item's own key tip.
    /// </summary>
    internal void RestoreKeyTip()
    {
      OverrideKeyTip(null);
    }

    /// <summary>
    /// Gets the string that identifies the item in a saved layout; null when the item has no id.
    /// </summary>
    [PrivateUseOnly]
    public string Cookie
    {
      get { return string.IsNullOrEmpty(Id) ? null : "Item_" + Id; }
    }

    /// <summary>
    /// Gets or sets the small image; an image binding, when set, takes the value.
    /// </summary>
    [PublicApi]
    [DefaultValue(null)]
    public ImageSource Image
    {
      get
      {
        ImageSource image;
        if (RibbonItemBindings.TryGetImage(this, out image))
          return image;
        return mImage;
      }
      set
      {
        if (RibbonItemBindings.TrySetImage(this, value))
          return;
        if (ReferenceEquals(mImage, value)) return;
        mImage = value;
        NotifyPropertyChanged("Image");
        UpdateCurrentImage();
      }
    }

    /// <summary>
    /// Gets or sets the binding for Image.
    /// </summary>
    [InternalUseOnly]
    public BindingBase ImageBinding
    {
      get { return RibbonItemBindings.GetImageBinding(this); }
      set { RibbonItemBindings.SetImageBinding(this, value); }
    }

    /// <summary>
    /// Gets or sets the large image; a large image binding, when set, takes the value.
    /// </summary>
    [PublicApi]
    [DefaultValue(null)]
    public ImageSource LargeImage
    {
      get
      {
        ImageSource image;
        if (RibbonItemBindings.TryGetLargeImage(this, out image))
          return image;
        return mLargeImage;
      }
      set
      {
        if (RibbonItemBindings.TrySetLargeImage(this, value))
          return;
        if (ReferenceEquals(mLargeImage, value)) return;
        mLargeImage = value;
        NotifyPropertyChanged("LargeImage");
        UpdateCurrentImage();
      }
    }

    /// <summary>
    /// Gets or sets the binding for LargeImage.
    /// </summary>
    [InternalUseOnly]
    public BindingBase LargeImageBinding
    {
      get { return RibbonItemBindings.GetLargeImageBinding(this); }
      set { RibbonItemBindings.SetLargeImageBinding(this, value); }
    }

    /// <summary>
    /// Gets or sets whether the image is shown.
    /// </summary>
    [PublicApi]
    [DefaultValue(true)]
    public bool ShowImage
    {
      get { return mbShowImage; }
      set
      {
        if (mbShowImage == value) return;
        mbShowImage = value;
        NotifyPropertyChanged("ShowImage");
      }
    }

    /// <summary>
    /// Gets or sets whether the text is shown.
    /// </summary>
    [PublicApi]
    [DefaultValue(true)]
    public bool ShowText
    {
      get { return mbShowText; }
      set
      {
        if (mbShowText == value) return;
        mbShowText = value;
        NotifyPropertyChanged("ShowText");
      }
    }

    /// <summary>
    /// Gets or sets the ShowText value a panel resize imposes; null when none is imposed.
    /// </summary>
    internal bool? ShowTextOverride
    {
      get { return mbShowTextOverride; }
      set
      {
        if (mbShowTextOverride == value) return;
        mbShowTextOverride = value;
        NotifyPropertyChanged("ShowTextOverride");
      }
    }

    #endregion

    #region ToolTip

    /// <summary>
    /// Gets or sets the tooltip: a string, a RibbonToolTip, a Uri or UriKey of tooltip content,
    /// or any other content.
    /// </summary>
    [PublicApi]
    [DefaultValue(null)]
    [TypeConverter(typeof(ToolTipResolverConverter))]
    public object ToolTip
    {
      get { return mToolTip; }
      set
      {
        if (ReferenceEquals(mToolTip, value)) return;
        mToolTip = value;
        NotifyPropertyChanged("ToolTip", "ToolTipOverride", "FormattedToolTip");
      }
    }

    /// <summary>
    /// Gets the tooltip this item supplies; derived items may build a default one.
    /// </summary>
    [PrivateUseOnly]
    public virtual object ToolTipOverride
    {
      get { return ToolTip; }
    }

    /// <summary>
    /// Gets the tooltip to display: that of the override item when it has one, otherwise the
    /// item's own.
    /// </summary>
    [PrivateUseOnly]
    public virtual object FormattedToolTip
    {
      get
      {
        if (ItemOverride != null)
        {
          object toolTip = ItemOverride.FormattedToolTip;
          if (toolTip != null)
            return toolTip;
        }
        return ToolTipOverride;
      }
    }

    /// <summary>
    /// Gets the displayed tooltip with a Uri or UriKey resolved to its content.
    /// </summary>
    internal object ResolvedToolTipInternal
    {
      get
      {
        IContentResolver resolver = Autodesk.Private.Windows.ToolTipResolver.Create(FormattedToolTip);
        return (resolver != null) ? resolver.ResolvedContent : null;
      }
    }

    /// <summary>
    /// Gets a resolver that yields the item's resolved tooltip each time it is read.
    /// </summary>
    internal IContentResolver ToolTipResolver
    {
      get
      {
        if (mToolTipResolver == null)
          mToolTipResolver = new RibbonItemToolTipResolver(this);
        return mToolTipResolver;
      }
    }

    /// <summary>
    /// Gets or sets whether the tooltip is shown.
    /// </summary>
    [PublicApi]
    [DefaultValue(true)]
    public bool IsToolTipEnabled
    {
      get { return mbIsToolTipEnabled; }
      set
      {
        if (mbIsToolTipEnabled == value) return;
        mbIsToolTipEnabled = value;
        NotifyPropertyChanged("IsToolTipEnabled");
      }
    }

    /// <summary>
    /// Gets or sets whether the tooltip has been opened at least once.
    /// </summary>
    internal bool IsToolTipOpenedOnce
    {
      get { return mbIsToolTipOpenedOnce; }
      set { mbIsToolTipOpenedOnce = value; }
    }

    #endregion

    #region State

    /// <summary>
    /// Gets or sets whether the item is enabled; an IsEnabled binding, when set, takes the value.
    /// </summary>
    [PublicApi]
    [DefaultValue(true)]
    public bool IsEnabled
    {
      get
      {
        bool isEnabled;
        if (RibbonItemBindings.TryGetIsEnabled(this, out isEnabled))
          return isEnabled;
        return mbIsEnabled;
      }
      set
      {
        if (RibbonItemBindings.TrySetIsEnabled(this, value))
          return;
        if (mbIsEnabled == value) return;
        mbIsEnabled = value;
        NotifyPropertyChanged("IsEnabled");
      }
    }

    /// <summary>
    /// Gets or sets the binding for IsEnabled.
    /// </summary>
    [InternalUseOnly]
    public BindingBase IsEnabledBinding
    {
      get { return RibbonItemBindings.GetIsEnabledBinding(this); }
      set { RibbonItemBindings.SetIsEnabledBinding(this, value); }
    }

    /// <summary>
    /// Gets or sets whether the item is visible.
    /// </summary>
    [PublicApi]
    [DefaultValue(true)]
    public bool IsVisible
    {
      get { return mbIsVisible; }
      set
      {
        if (mbIsVisible == value) return;
        mbIsVisible = value;
        NotifyPropertyChanged("IsVisible");
      }
    }

    /// <summary>
    /// Gets or sets whether the item is selected in a panel being edited.
    /// </summary>
    [InternalUseOnly]
    public bool IsSelectedForEditing
    {
      get { return mbIsSelectedForEditing; }
      set
      {
        if (mbIsSelectedForEditing == value) return;
        mbIsSelectedForEditing = value;
        NotifyPropertyChanged("IsSelectedForEditing");
      }
    }

    #endregion

    #region Layout

    /// <summary>
    /// Gets or sets the item's size.
    /// </summary>
    [PublicApi]
    [DefaultValue(RibbonItemSize.Standard)]
    public RibbonItemSize Size
    {
      get { return mnSize; }
      set
      {
        if (mnSize == value) return;
        mnSize = value;
        NotifyPropertyChanged("Size", "CurrentSize");
        UpdateCurrentImage();
      }
    }

    /// <summary>
    /// Gets or sets the size a panel resize imposes; null when none is imposed.
    /// </summary>
    internal RibbonItemSize? SizeOverride
    {
      get { return mnSizeOverride; }
      set
      {
        if (mnSizeOverride == value) return;
        mnSizeOverride = value;
        NotifyPropertyChanged("SizeOverride", "CurrentSize");
        UpdateCurrentImage();
      }
    }

    /// <summary>
    /// Gets the size the item is shown at: the imposed size if any, otherwise Size.
    /// </summary>
    internal RibbonItemSize CurrentSize
    {
      get { return mnSizeOverride.HasValue ? mnSizeOverride.Value : mnSize; }
    }

    /// <summary>
    /// Gets or sets the item's width; NaN sizes the item to its content.
    /// </summary>
    [PublicApi]
    public double Width
    {
      get { return mfWidth; }
      set
      {
        if (mfWidth.Equals(value)) return;
        mfWidth = value;
        NotifyPropertyChanged("Width");
      }
    }

    /// <summary>
    /// Gets or sets the width a panel resize imposes; null when none is imposed.
    /// </summary>
    internal double? WidthOverride
    {
      get { return mfWidthOverride; }
      set
      {
        if (mfWidthOverride.Equals(value)) return;
        mfWidthOverride = value;
        NotifyPropertyChanged("WidthOverride");
      }
    }

    /// <summary>
    /// Gets or sets the smallest width the item may be resized to.
    /// </summary>
    [PublicApi]
    public double MinWidth
    {
      get { return mfMinWidth; }
      set
      {
        if (mfMinWidth.Equals(value)) return;
        mfMinWidth = value;
        NotifyPropertyChanged("MinWidth", "ExtendedMinWidth");
      }
    }

    /// <summary>
    /// Gets the smallest width when the item may also contract to a drop-down button; otherwise
    /// MinWidth.
    /// </summary>
    internal double ExtendedMinWidth
    {
      get { return ((ResizeStyle & RibbonItemResizeStyles.ContractedDropDown) == RibbonItemResizeStyles.ContractedDropDown) ? 0.0 : MinWidth; }
    }

    /// <summary>
    /// Gets or sets the item's height; NaN sizes the item to its content.
    /// </summary>
    [PublicApi]
    public double Height
    {
      get { return mfHeight; }
      set
      {
        if (mfHeight.Equals(value)) return;
        mfHeight = value;
        NotifyPropertyChanged("Height");
      }
    }

    /// <summary>
    /// Gets or sets how the item may be resized when the ribbon gets narrow.
    /// </summary>
    [InternalUseOnly]
    public RibbonItemResizeStyles ResizeStyle
    {
      get { return mnResizeStyle; }
      set
      {
        if (mnResizeStyle == value) return;
        mnResizeStyle = value;
        NotifyPropertyChanged("ResizeStyle", "ExtendedMinWidth");
      }
    }

    /// <summary>
    /// Sets the drop-down part of ResizeStyle, keeping its other flags.
    /// </summary>
    internal RibbonItemResizeStyles ResizeStyleInternal
    {
      set
      {
        const RibbonItemResizeStyles dropDown = RibbonItemResizeStyles.DropDown | RibbonItemResizeStyles.ContractedDropDown;
        ResizeStyle = (ResizeStyle & ~dropDown) | (value & dropDown);
      }
    }

    /// <summary>
    /// Gets whether the item's width may be reduced.
    /// </summary>
    internal bool CanResizeWidth
    {
      get { return (ResizeStyle & RibbonItemResizeStyles.ResizeWidth) == RibbonItemResizeStyles.ResizeWidth; }
    }

    /// <summary>
    /// Gets or sets whether the item's view shows a grip to change its height.
    /// </summary>
    [InternalUseOnly]
    public bool CanResizeHeightWithGrip
    {
      get { return mbCanResizeHeightWithGrip; }
      set
      {
        if (mbCanResizeHeightWithGrip == value) return;
        mbCanResizeHeightWithGrip = value;
        NotifyPropertyChanged("CanResizeHeightWithGrip");
      }
    }

    /// <summary>
    /// Gets or sets whether the item is shown as a button after a panel resize contracted it.
    /// </summary>
    internal bool ShowAsButton
    {
      get { return mbShowAsButton; }
      set
      {
        if (mbShowAsButton == value) return;
        mbShowAsButton = value;
        NotifyPropertyChanged("ShowAsButton");
      }
    }

    /// <summary>
    /// Gets or sets the ShowAsButton value a panel resize imposes; null when none is imposed.
    /// </summary>
    internal bool? ShowAsButtonOverride
    {
      get { return mbShowAsButtonOverride; }
      set
      {
        if (mbShowAsButtonOverride == value) return;
        mbShowAsButtonOverride = value;
        NotifyPropertyChanged("ShowAsButtonOverride");
      }
    }

    /// <summary>
    /// Gets or sets the controls that can host the item.
    /// </summary>
    [InternalUseOnly]
    public RibbonItemHostControls SupportedHostControls
    {
      get { return mnSupportedHostControls; }
      set
      {
        if (mnSupportedHostControls == value) return;
        mnSupportedHostControls = value;
        NotifyPropertyChanged("SupportedHostControls");
      }
    }

    /// <summary>
    /// Gets or sets whether the user may add the item to a toolbar.
    /// </summary>
    [PublicApi]
    [DefaultValue(true)]
    public bool AllowInToolBar
    {
      get { return mbAllowInToolBar; }
      set
      {
        if (mbAllowInToolBar == value) return;
        mbAllowInToolBar = value;
        NotifyPropertyChanged("AllowInToolBar");
      }
    }

    /// <summary>
    /// Gets or sets where the item stands in its run of grouped items.
    /// </summary>
    [PrivateUseOnly]
    public RibbonItemGroupLocation GroupLocation
    {
      get { return mnGroupLocation; }
      set
      {
        if (mnGroupLocation == value) return;
        mnGroupLocation = value;
        NotifyPropertyChanged("GroupLocation");
      }
    }

    /// <summary>
    /// Sets GroupLocation on each item of the collection: runs of items between separators form
    /// groups; separators and hidden items stand outside them.
    /// </summary>
    internal static void UpdateGroupLocation(RibbonItemCollection items)
    {
      if (items == null) return;
      RibbonItem previous = null;
      foreach (RibbonItem item in items)
      {
        if (item is RibbonSeparator || !item.IsVisible)
        {
          item.GroupLocation = RibbonItemGroupLocation.None;
          previous = null;
          continue;
        }
        if (previous == null)
        {
          item.GroupLocation = RibbonItemGroupLocation.Single;
        }
        else
        {
          previous.GroupLocation = (previous.GroupLocation == RibbonItemGroupLocation.Single) ? RibbonItemGroupLocation.First : RibbonItemGroupLocation.Middle;
          item.GroupLocation = RibbonItemGroupLocation.Last;
        }
        previous = item;
      }
    }

    #endregion

    #region Wrapper and current values

    /// <summary>
    /// Gets or sets the item whose image, text and tooltip this item shows in place of its own
    /// (for example the current item of a list button); null shows the item's own.
    /// </summary>
    [PrivateUseOnly]
    public RibbonItem ItemOverride
    {
      get { return mItemOverride; }
      set
      {
        if (ReferenceEquals(mItemOverride, value)) return;
        if (mItemOverride != null)
          mItemOverride.PropertyChanged -= ItemOverride_PropertyChanged;
        mItemOverride = value;
        if (mItemOverride != null)
          mItemOverride.PropertyChanged += ItemOverride_PropertyChanged;
        NotifyPropertyChanged("ItemOverride");
        UpdateCurrentImage();
        UpdateCurrentText();
        UpdateCurrentToolTip();
      }
    }

    private void ItemOverride_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "Image":
        case "LargeImage":
          UpdateCurrentImage();
          break;
        case "Text":
          UpdateCurrentText();
          break;
        case "FormattedToolTip":
          UpdateCurrentToolTip();
          break;
      }
    }

    /// <summary>
    /// Gets or sets the image shown for the item.
    /// </summary>
    [PrivateUseOnly]
    public ImageSource CurrentImage
    {
      get { return mCurrentImage; }
      internal set
      {
        if (ReferenceEquals(mCurrentImage, value)) return;
        mCurrentImage = value;
        NotifyPropertyChanged("CurrentImage");
      }
    }

    /// <summary>
    /// Gets or sets the text shown for the item.
    /// </summary>
    [PrivateUseOnly]
    public string CurrentText
    {
      get { return msCurrentText; }
      internal set
      {
        if (msCurrentText == value) return;
        msCurrentText = value;
        NotifyPropertyChanged("CurrentText");
      }
    }

    /// <summary>
    /// Sets CurrentImage from the override item, or from this item, at CurrentSize: the small
    /// image for Standard, the large one otherwise, each standing in for the other when missing.
    /// </summary>
    protected virtual void UpdateCurrentImage()
    {
      RibbonItem source = (ItemOverride != null) ? ItemOverride : this;
      ImageSource image = source.Image;
      ImageSource largeImage = source.LargeImage;
      if (image == null) image = largeImage;
      else if (largeImage == null) largeImage = image;
      CurrentImage = (CurrentSize == RibbonItemSize.Standard) ? image : largeImage;
    }

    /// <summary>
    /// Sets CurrentText from the override item, or from this item.
    /// </summary>
    protected virtual void UpdateCurrentText()
    {
      CurrentText = (ItemOverride != null) ? ItemOverride.Text : Text;
    }

    /// <summary>
    /// Tells views that the displayed tooltip is to be read again.
    /// </summary>
    protected void UpdateCurrentToolTip()
    {
      NotifyPropertyChanged("FormattedToolTip");
    }

    /// <summary>
    /// Takes on the values a wrapper item set for this item. The base item has none of its own;
    /// derived items take theirs (RibbonDropDownButton: ButtonStyle and ListStyle).
    /// </summary>
    internal virtual void InheritWrapperProperties(RibbonItem source)
    {
    }

    #endregion

    #region Commands

    /// <summary>
    /// Runs the item's command: PreviewExecute is raised, then the item's own command handler
    /// runs, or ComponentManager.CommandHandler when the item has none.
    /// </summary>
    [InternalUseOnly]
    public void Execute()
    {
      ComponentManager.OnPreviewExecute(this);
      ICommand handler = OwnCommandHandler;
      if (handler == null)
        handler = ComponentManager.CommandHandler;
      if (handler != null && handler.CanExecute(this))
        handler.Execute(this);
    }

    /// <summary>
    /// Runs the item's own command for a routed command event. An item without a handler of its
    /// own leaves the event unhandled, so a wrapping item (such as a drop-down button that then
    /// forwards to its current item) does not run the shared handlers for itself.
    /// </summary>
    internal virtual void ExecuteInternal(ExecutedRoutedEventArgs args)
    {
      ICommand handler = OwnCommandHandler;
      if (handler == null)
        return;
      ComponentManager.OnPreviewExecute(this);
      if (handler.CanExecute(this))
        handler.Execute(this);
      args.Handled = true;
    }

    private ICommand OwnCommandHandler
    {
      get
      {
        RibbonCommandItem commandItem = this as RibbonCommandItem;
        return (commandItem != null) ? commandItem.CommandHandlerInternal : null;
      }
    }

    #endregion

    #region Initialization

    /// <summary>
    /// Gets whether Initialize has run.
    /// </summary>
    [InternalUseOnly]
    public bool IsInitialized
    {
      get { return mbIsInitialized; }
    }

    /// <summary>
    /// Initializes the item once, when a view first shows it.
    /// </summary>
    internal void Initialize()
    {
      if (mbIsInitialized) return;
      mbIsInitialized = true;
      OnInitialized(this, EventArgs.Empty);
    }

    /// <summary>
    /// Fills the current image and text and raises ComponentManager.ItemInitialized.
    /// </summary>
    protected virtual void OnInitialized(object sender, EventArgs e)
    {
      UpdateCurrentImage();
      UpdateCurrentText();
      ComponentManager.FireItemInitializedEvent(this);
    }

    #endregion

    #region Bindings

    /// <summary>
    /// Gets the holder of the item's bindings; null until a binding is set.
    /// </summary>
    internal RibbonItemBindings Bindings
    {
      get { return mBindings; }
    }

    /// <summary>
    /// Creates the bindings holder of the item's type and listens to its changes.
    /// </summary>
    internal RibbonItemBindings CreateBindings()
    {
      mBindings = CreateBindingsOverride();
      mBindings.OnCreated(this);
      return mBindings;
    }

    /// <summary>
    /// Creates the bindings holder; derived items return one with their own bound values.
    /// </summary>
    internal virtual RibbonItemBindings CreateBindingsOverride()
    {
      return new RibbonItemBindings();
    }

    /// <summary>
    /// Reports a change pushed by a binding; returns true when the property was one of the item's.
    /// </summary>
    internal virtual bool OnBindingsChanged(DependencyPropertyChangedEventManager.PropertyChangedEventArgs e)
    {
      if (ReferenceEquals(e.Property, RibbonItemBindings.IsEnabledProperty))
      {
        NotifyPropertyChanged("IsEnabled");
        return true;
      }
      if (ReferenceEquals(e.Property, RibbonItemBindings.TextProperty))
      {
        NotifyPropertyChanged("Text");
        UpdateCurrentText();
        return true;
      }
      if (ReferenceEquals(e.Property, RibbonItemBindings.ImageProperty))
      {
        NotifyPropertyChanged("Image");
        UpdateCurrentImage();
        return true;
      }
      if (ReferenceEquals(e.Property, RibbonItemBindings.LargeImageProperty))
      {
        NotifyPropertyChanged("LargeImage");
        UpdateCurrentImage();
        return true;
      }
      return false;
    }

    bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
    {
      if (managerType != typeof(DependencyPropertyChangedEventManager))
        return false;
      OnBindingsChanged((DependencyPropertyChangedEventManager.PropertyChangedEventArgs)e);
      return true;
    }

    #endregion

    #region Property change

    /// <summary>
    /// Raises PropertyChanged for the named property.
    /// </summary>
    protected void NotifyPropertyChanged(string propertyName)
    {
      OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Raises PropertyChanged for each named property in turn.
    /// </summary>
    protected void NotifyPropertyChanged(params string[] propertyNames)
    {
      foreach (string propertyName in propertyNames)
        OnPropertyChanged(propertyName);
    }

    /// <summary>
    /// Raises PropertyChanged; derived items override it to react to their own changes.
    /// </summary>
    protected virtual void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region Clone and copy

    /// <summary>
    /// Creates an item of the same type with this item's values.
    /// </summary>
    [PublicApi]
    public virtual object Clone()
    {
      RibbonItem item = (RibbonItem)Activator.CreateInstance(GetType(), true);
      item.CopyFrom(this);
      return item;
    }

    /// <summary>
    /// Copies the values of the source item into this item. The source's bindings are set on
    /// this item too, so both items follow the same binding sources.
    /// </summary>
    [PublicApi]
    public virtual void CopyFrom(RibbonItem source)
    {
      if (source == null)
        throw new ArgumentNullException("source");

      if (source.Bindings != null)
      {
        if (mBindings == null)
        {
          mBindings = CreateBindingsOverride();
          mBindings.OnCopied(this, source);
        }
        if (RibbonItemBindings.HasTextBinding(source)) TextBinding = source.TextBinding;
        if (RibbonItemBindings.HasImageBinding(source)) ImageBinding = source.ImageBinding;
        if (RibbonItemBindings.HasLargeImageBinding(source)) LargeImageBinding = source.LargeImageBinding;
        if (RibbonItemBindings.HasIsEnabledBinding(source)) IsEnabledBinding = source.IsEnabledBinding;
      }

      Id = source.Id;
      Name = source.Name;
      Description = source.Description;
      Tag = source.Tag;
      GroupName = source.GroupName;
      KeyTip = source.msKeyTip;
      // The stored values are copied, not bound ones, like RibbonCommandItem does for IsChecked.
      msText = source.msText;
      mImage = source.mImage;
      mLargeImage = source.mLargeImage;
      mbIsEnabled = source.mbIsEnabled;
      NotifyPropertyChanged("Text", "Image", "LargeImage", "IsEnabled");
      ShowImage = source.ShowImage;
      ShowText = source.ShowText;
      ToolTip = source.ToolTip;
      IsToolTipEnabled = source.IsToolTipEnabled;
      IsVisible = source.IsVisible;
      Size = source.Size;
      Width = source.Width;
      MinWidth = source.MinWidth;
      Height = source.Height;
      ResizeStyle = source.ResizeStyle;
      CanResizeHeightWithGrip = source.CanResizeHeightWithGrip;
      SupportedHostControls = source.SupportedHostControls;
      AllowInToolBar = source.AllowInToolBar;

      CopyAttachedPropertiesFrom(source);

      UpdateCurrentImage();
      UpdateCurrentText();
    }

    /// <summary>
    /// Copies the attached properties the source has a local value for; derived items copy those
    /// they own. The base item owns none.
    /// </summary>
    protected virtual void CopyAttachedPropertiesFrom(RibbonItem source)
    {
    }

    #endregion

    #region Fields

    private string msUid;
    private readonly RibbonContentVersion mVersion = new RibbonContentVersion();
    private string msId;
    private string msName;
    private string msText;
    private string msDescription;
    private object mTag;
    private string msGroupName;
    private string msKeyTip;
    private string msKeyTipOverride;
    private ImageSource mImage;
    private ImageSource mLargeImage;
    private bool mbShowImage = true;
    private bool mbShowText = true;
    private bool? mbShowTextOverride;
    private object mToolTip;
    private IContentResolver mToolTipResolver;
    private bool mbIsToolTipEnabled = true;
    private bool mbIsToolTipOpenedOnce;
    private bool mbIsEnabled = true;
    private bool mbIsVisible = true;
    private bool mbIsSelectedForEditing;
    private RibbonItemSize mnSize = RibbonItemSize.Standard;
    private RibbonItemSize? mnSizeOverride;
    private double mfWidth = double.NaN;
    private double? mfWidthOverride;
    private double mfMinWidth;
    private double mfHeight = double.NaN;
    private RibbonItemResizeStyles mnResizeStyle = RibbonItemResizeStyles.NoResize;
    private bool mbCanResizeHeightWithGrip;
    private bool mbShowAsButton;
    private bool? mbShowAsButtonOverride;
    private RibbonItemHostControls mnSupportedHostControls = RibbonItemHostControls.Ribbon;
    private bool mbAllowInToolBar = true;
    private RibbonItemGroupLocation mnGroupLocation;
    private RibbonItem mItemOverride;
    private ImageSource mCurrentImage;
    private string msCurrentText;
    private bool mbIsInitialized;
    private RibbonItemBindings mBindings;

    #endregion
  }
}
