/*
 * Implements a ribbon button whose list is filled from a RibbonPanelSource, keeping only buttons
 * and separators, and whose Current item drives the image, text and tooltip shown on the button.
 * Changes to PanelSource, Current, ButtonStyle, IsSynchronizedWithCurrentItem and
 * ItemTemplateSelector arrive through static dependency-property callbacks, which forward to
 * instance handlers. Most of those handlers end in UpdateCurrentProperties. Whether the button
 * mirrors Current is decided by IsSynchronizedWithCurrentItemInternal: a locally set
 * IsSynchronizedWithCurrentItem wins, and otherwise only the Flyout style synchronizes. Executing
 * the button either opens a lazily created ContextMenu over Items in Menu style, or forwards
 * execution to the current RibbonButton. The constructor subscribes to ItemSelected, so a selected
 * button runs itself when AutoExecuteSelectedItem is on.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Autodesk.Windows
{
  /// <summary>
  /// A specialized toggle button that displays a menu of options in the ribbon.
  /// </summary>
  /// <remarks>
  /// Use the RibbonDropDownButton class to provide a ribbon menu item that displays a list of radio buttons or menu items. 
  /// Users select one item from the list to cause some action. If desired, the menu can display a checkmark next to the currently selected item. 
  /// With these variations, you can provide specific list styles in a Ribbon panel. 
  /// To show in the ribbon, the style must also be set in the RibbonDropDownButton.ButtonStyle property.
  /// </remarks>
  [ContentProperty("Items")]
  public class RibbonDropDownButton : RibbonButton, IRibbonPopup
  {
    #region Dependency properties

    /// <summary>
    /// Identifies the RibbonDropDownButton.Items dependency property.
    /// </summary>
    /// <remarks>
    /// This property is not editable because it is used internally to store the items derived from the PanelSource property. 
    /// Use the PanelSource or PanelSourceId property to provide flyout items.
    /// </remarks>
    public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items",
                                                            typeof(ObservableCollection<object>), typeof(RibbonDropDownButton),
                                                            new FrameworkPropertyMetadata(
                                                                        null,
                                                                        (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                        FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                        FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                        FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                        FrameworkPropertyMetadataOptions.Inherits),
                                                                        null));

    /// <summary>
    /// Identifies the RibbonDropDownButton.MenuItems dependency property.
    /// </summary>
    public static readonly DependencyProperty MenuItemsProperty = DependencyProperty.Register("MenuItems",
                                                            typeof(ObservableCollection<System.Windows.Controls.MenuItem>), typeof(RibbonDropDownButton),
                                                            new FrameworkPropertyMetadata(
                                                                        null,
                                                                        (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                        FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                        FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                        FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                        FrameworkPropertyMetadataOptions.Inherits),
                                                                        null));

    /// <summary>
    /// Identifies the RibbonDropDownButton.PanelSource dependency property.
    /// </summary>
    public static readonly DependencyProperty PanelSourceProperty = DependencyProperty.Register("PanelSource",
                                                            typeof(RibbonPanelSource), typeof(RibbonDropDownButton),
                                                            new FrameworkPropertyMetadata(
                                                                        null,
                                                                        (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                        FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                        FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                        FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                        FrameworkPropertyMetadataOptions.Inherits),
                                                                        new PropertyChangedCallback(OnPanelSourcePropertyChanged)));

    /// <summary>
    /// Identifies the RibbonDropDownButton.PanelSourceId dependency property.
    /// </summary>
    public static readonly DependencyProperty PanelSourceIdProperty = DependencyProperty.Register("PanelSourceId",
                                                            typeof(string), typeof(RibbonPanelSource),
                                                            new FrameworkPropertyMetadata(
                                                                        null,
                                                                        (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                        FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                        FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                        FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                        FrameworkPropertyMetadataOptions.Inherits),
                                                                        null));

    /// <summary>
    /// Identifies the RibbonDropDownButton.ButtonStyle dependency property.
    /// </summary>
    public static readonly DependencyProperty ButtonStyleProperty = DependencyProperty.Register("ButtonStyle",
                                                           typeof(RibbonDropDownButtonStyle), typeof(RibbonDropDownButton),
                                                           new FrameworkPropertyMetadata(
                                                                       RibbonDropDownButtonStyle.Flyout,
                                                                       (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                       FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                       FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                       FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                       FrameworkPropertyMetadataOptions.Inherits),
                                                                       new PropertyChangedCallback(OnButtonStylePropertyChanged)));

    #region ButtonStyle
    /// <summary>
    /// Gets the ButtonStyle property value of the specified dependency object.
    /// </summary>
    /// <param name="depObj">Dependency object</param>
    /// <returns>ButtonStyle value</returns>
    public static RibbonDropDownButtonStyle GetButtonStyle(DependencyObject depObj)
    {
      // The static accessor accepts any DependencyObject, not only a RibbonDropDownButton, so a
      // wrapping RibbonItem can be queried too; that works because the static constructor adds
      // RibbonItem as an owner of this property.
      if (depObj == null)
      {
        // A null target fails here with ArgumentNullException instead of a NullReferenceException
        // inside GetValue.
        throw new ArgumentNullException("depObj");
      }
      // GetValue returns the effective value, which is the local, inherited or default value. The
      // default for both owners is Flyout.
      return (RibbonDropDownButtonStyle)depObj.GetValue(ButtonStyleProperty);
    }

    /// <summary>
    /// Sets the ButtonStyle property value of the specified dependency object.
    /// </summary>
    /// <param name="depObj">Dependency object</param>
    /// <param name="val">ButtonStyle value to set</param>
    public static void SetButtonStyle(DependencyObject depObj, RibbonDropDownButtonStyle val)
    {
      // Same null guard as the getter, so a null target is rejected before any value is written.
      if (depObj == null)
      {
        throw new ArgumentNullException("depObj");
      }
      // Writes go through RibbonContentVersionManager.SetValue, as the instance ButtonStyle setter
      // does, rather than through DependencyObject.SetValue directly, so both paths store the
      // value the same way.
      RibbonContentVersionManager.SetValue(depObj, ButtonStyleProperty, val);
    }
    #endregion ButtonStyle

    /// <summary>
    /// Identifies the RibbonDropDownButton.ListStyle dependency property.
    /// </summary>
    public static readonly DependencyProperty ListStyleProperty = DependencyProperty.Register("ListStyle",
                                                                typeof(RibbonDropDownListStyle), typeof(RibbonDropDownButton),
                                                                new FrameworkPropertyMetadata(
                                                                            RibbonDropDownListStyle.Icon,
                                                                            (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                            FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                            FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                            FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                            FrameworkPropertyMetadataOptions.Inherits),
                                                                            null));

    #region ListStyle
    /// <summary>
    /// Gets the ListStyle property value of the specified dependency object.
    /// </summary>
    /// <param name="depObj">Dependency object</param>
    /// <returns>ListStyle value</returns>
    public static RibbonDropDownListStyle GetListStyle(DependencyObject depObj)
    {
      // Mirrors GetButtonStyle for ListStyle and also works on wrapping RibbonItem objects
      // registered as owners.
      if (depObj == null)
      {
        // A null target is rejected with ArgumentNullException.
        throw new ArgumentNullException("depObj");
      }
      // This is the effective value; Icon is the default for both this class and RibbonItem.
      return (RibbonDropDownListStyle)depObj.GetValue(ListStyleProperty);
    }

    /// <summary>
    /// Sets the ListStyle property value of the specified dependency object.
    /// </summary>
    /// <param name="depObj">Dependency object</param>
    /// <param name="val">ListStyle value to set</param>
    public static void SetListStyle(DependencyObject depObj, RibbonDropDownListStyle val)
    {
      // Same null guard as GetListStyle.
      if (depObj == null)
      {
        throw new ArgumentNullException("depObj");
      }
      // Routed through RibbonContentVersionManager.SetValue like the instance ListStyle setter, so
      // static and instance writes behave alike.
      RibbonContentVersionManager.SetValue(depObj, ListStyleProperty, val);
    }
    #endregion ListStyle

    /// <summary>
    /// Identifies the RibbonDropDownButton.ListImageSize dependency property.
    /// </summary>
    public static readonly DependencyProperty ListImageSizeProperty = DependencyProperty.Register("ListImageSize",
                                                            typeof(RibbonImageSize), typeof(RibbonDropDownButton),
                                                            new FrameworkPropertyMetadata(
                                                                       RibbonImageSize.Standard,
                                                                       (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                        FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                        FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                        FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                        FrameworkPropertyMetadataOptions.Inherits)));

    //
    // Register the ButtonStyle, ListStyle and ListImageSize properties as owners. This allows
    // the properties to be read when the RibbonDropDownButton is wrapped - we call copy attached
    // properties and inherit wrapper properties to retrieve the properties when the item is wrapped.
    //
    static RibbonDropDownButton()
    {
      // The new metadata repeats the Flyout default and the layout and inheritance flags. A plain
      // RibbonItem therefore reports the same default as this button when no value is set.
      ButtonStyleProperty.AddOwner(typeof(RibbonItem),
                                 new FrameworkPropertyMetadata(
                                                    RibbonDropDownButtonStyle.Flyout,
                                                    (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                    FrameworkPropertyMetadataOptions.AffectsArrange |
                                                    FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                    FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                    FrameworkPropertyMetadataOptions.Inherits)));
      // RibbonItem gets Icon as its ListStyle default, matching the registration on this class.
      ListStyleProperty.AddOwner(typeof(RibbonItem),
                                 new FrameworkPropertyMetadata(
                                                    RibbonDropDownListStyle.Icon,
                                                    (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                    FrameworkPropertyMetadataOptions.AffectsArrange |
                                                    FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                    FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                    FrameworkPropertyMetadataOptions.Inherits)));
      // Makes ListImageSize settable and readable on RibbonItem with the Standard default, the
      // same as on this class.
      ListImageSizeProperty.AddOwner(typeof(RibbonItem),
                                 new FrameworkPropertyMetadata(
                                                    RibbonImageSize.Standard,
                                                    (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                    FrameworkPropertyMetadataOptions.AffectsArrange |
                                                    FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                    FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                    FrameworkPropertyMetadataOptions.Inherits)));
    }

    /// <summary>
    /// Identifies the RibbonDropDownButton.Current dependency property.
    /// </summary>
    public static readonly DependencyProperty CurrentProperty = DependencyProperty.Register("Current",
                                                                  typeof(object),
                                                                  typeof(RibbonDropDownButton),
                                                                  new FrameworkPropertyMetadata(
                                                                              null,
                                                                              (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                              FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                              FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                              FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                              FrameworkPropertyMetadataOptions.Inherits),
                                                                              new PropertyChangedCallback(OnCurrentPropertyChanged)));

    /// <summary>
    /// Identifies the RibbonDropDownButton.HasMenuItems dependency property.
    /// </summary>
    private static readonly DependencyProperty HasMenuItemsProperty = DependencyProperty.Register("HasMenuItems",
                                                                typeof(bool),
                                                                typeof(RibbonDropDownButton),
                                                                new FrameworkPropertyMetadata(
                                                                            false,
                                                                            (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                            FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                            FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                            FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                            FrameworkPropertyMetadataOptions.Inherits)));

    /// <summary>
    /// Identifies the RibbonDropDownButton.IsSynchronizedWithCurrentItem dependency property.
    /// </summary>
    public static readonly DependencyProperty IsSynchronizedWithCurrentItemProperty = DependencyProperty.Register("IsSynchronizedWithCurrentItem",
                                                             typeof(bool), typeof(RibbonDropDownButton),
                                                             new FrameworkPropertyMetadata(
                                                                         false,
                                                                         (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                         FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                         FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                         FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                         FrameworkPropertyMetadataOptions.Inherits),
                                                                         new PropertyChangedCallback(OnIsSynchronizedWithCurrentItemPropertyChanged)));

    /// <summary>
    /// Identifies the RibbonDropDownButton.ItemTemplateSelector dependency property.
    /// </summary>
    public static readonly DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register("ItemTemplateSelector",
                                                             typeof(RibbonDropDownButtonItemTemplateSelector), typeof(RibbonDropDownButton),
                                                             new FrameworkPropertyMetadata(
                                                                         null,
                                                                         (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                         FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                         FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                         FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                         FrameworkPropertyMetadataOptions.Inherits),
                                                                         new PropertyChangedCallback(OnItemTemplateSelectorPropertyChanged)));


    /// <summary>
    /// Identifies the RibbonDropDownButton.IsChecked dependency property.
    /// </summary>
    public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked",
                                                           typeof(bool), typeof(RibbonDropDownButton),
                                                            new FrameworkPropertyMetadata(
                                                                        false,
                                                                        (FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                        FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                        FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                        FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                        FrameworkPropertyMetadataOptions.Inherits)));

    #endregion Dependency properties

    #region Dependency property callbacks
    /// <summary>
    /// Forwards a PanelSource change to the affected button.
    /// </summary>
    /// <param name="obj">Object whose property changed.</param>
    /// <param name="args">State information and event data.</param>
    private static void OnPanelSourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      // The callback is static and shared by every instance, so the sender is cast back. Any
      // object that is not a RibbonDropDownButton, for example a RibbonItem owner, is ignored.
      RibbonDropDownButton button = obj as RibbonDropDownButton;
      if (button == null)
      {
        return;
      }
      // All real work happens in the instance handler, which can use the button's own state.
      button.OnPanelSourceChanged(args);
    }

    /// <summary>
    /// Forwards a ButtonStyle change to the affected button.
    /// </summary>
    /// <param name="obj">Object whose property changed.</param>
    /// <param name="args">State information and event data.</param>
    private static void OnButtonStylePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      // RibbonItem also owns ButtonStyle through AddOwner, but only a RibbonDropDownButton has a
      // handler, so other objects stop here.
      RibbonDropDownButton button = obj as RibbonDropDownButton;
      if (button == null)
      {
        return;
      }
      // The instance handler changes the resize style and refreshes the displayed image, text and
      // tooltip.
      button.OnButtonStyleChanged(args);
    }

    /// <summary>
    /// Forwards a Current change to the affected button.
    /// </summary>
    /// <param name="obj">Object whose property changed.</param>
    /// <param name="args">State information and event data.</param>
    private static void OnCurrentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      // Non-button senders are skipped; the same pattern is used by every callback in this region.
      RibbonDropDownButton button = obj as RibbonDropDownButton;
      if (button == null)
      {
        return;
      }
      // Every change of Current, including the automatic defaulting to the first item, ends in
      // UpdateCurrentProperties.
      button.OnCurrentChanged(args);
    }

    /// <summary>
    /// Forwards an IsSynchronizedWithCurrentItem change to the affected button.
    /// </summary>
    /// <param name="obj">Object whose property changed.</param>
    /// <param name="args">State information and event data.</param>
    private static void OnIsSynchronizedWithCurrentItemPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      // Guards the cast so that only drop-down buttons react.
      RibbonDropDownButton button = obj as RibbonDropDownButton;
      if (button == null)
      {
        return;
      }
      // Toggling synchronization switches the display between the current item's data and the
      // button's own data.
      button.OnIsSynchronizedWithCurrentItemChanged(args);
    }

    /// <summary>
    /// Forwards an ItemTemplateSelector change to the affected button.
    /// </summary>
    /// <param name="obj">Object whose property changed.</param>
    /// <param name="args">State information and event data.</param>
    private static void OnItemTemplateSelectorPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      // Only drop-down buttons keep a back-reference on their template selector, so other senders
      // return.
      RibbonDropDownButton button = obj as RibbonDropDownButton;
      if (button == null)
      {
        return;
      }
      // The instance handler moves the selector's RibbonDropDownButton reference from the old
      // value to the new one.
      button.OnItemTemplateSelectorChanged(args);
    }
    #endregion Dependency property callbacks

    #region Delegates and events

    #region Opened event
    /// <summary>
    /// Occurs when the drop down button is opened.
    /// </summary>
    public event EventHandler Opened;
    #endregion Opened event

    #region Closed event
    /// <summary>
    /// Occurs when the drop down button is closed.
    /// </summary>
    public event EventHandler Closed;
    #endregion Closed event

    #region ItemSelected event
    /// <summary>
    /// Represents the method that will handle the RibbonDropDownButton.ItemSelected event.
    /// </summary>
    public delegate void ItemSelectedEventHandler(object sender, ItemSelectedEventArgs e);

    /// <summary>
    /// Occurs when an item is selected in the ribbon drop down.
    /// </summary>
    public event ItemSelectedEventHandler ItemSelected;
    #endregion ItemSelected event

    #endregion Delegates and events

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the RibbonDropDownButton class.
    /// </summary>
    public RibbonDropDownButton()
      : base()
    {
      //
      // Create new Items and MenuItems collections
      //
      this.Items = new ObservableCollection<object>();
      // The constructor creates its own empty MenuItems collection, so the getter returns a
      // non-null collection unless a caller replaces it.
      this.MenuItems = new ObservableCollection<System.Windows.Controls.MenuItem>();
      // Assigning the selector fires OnItemTemplateSelectorChanged, which sets the selector's
      // RibbonDropDownButton back-reference to this instance.
      this.ItemTemplateSelector = new RibbonDropDownButtonItemTemplateSelector();

      //
      // Listen to the CollectionChanged event so we can track the
      // Items and MenuItems collections.
      //
      this.Items.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
      // HasMenuItems is recomputed on every change to this collection instance. For example,
      // adding the first MenuItem sets it to true, and removing the last one sets it back to
      // false.
      this.MenuItems.CollectionChanged += new NotifyCollectionChangedEventHandler(MenuItems_CollectionChanged);

      //
      // Listen to the ItemSelected event so we can update when an item
      // is selected in the flyout.
      //
      this.ItemSelected += new ItemSelectedEventHandler(RibbonFlyoutButton_ItemSelected);
    }
    #endregion Constructor

    #region Properties
    /// <summary>
    /// Gets or sets the RibbonPanelSource to associate with this item.
    /// </summary>
    /// <value>The RibbonPanelSource.</value>
    [DefaultValue(null)]
    public RibbonPanelSource PanelSource
    {
      // Returns the stored panel source, or null if none has been set.
      get
      {
        return (RibbonPanelSource)GetValue(PanelSourceProperty);
      }
      set
      {
        // Setting a different value fires OnPanelSourceChanged, which rebuilds Items from the new
        // source.
        RibbonContentVersionManager.SetValue(this, PanelSourceProperty, value);
      }
    }

    /// <summary>
    /// Returns whether to persist the RibbonDropDownButton.PanelSource property.
    /// </summary>
    /// <returns>
    /// true if the RibbonDropDownButton.PanelSource property should be persisted;
    /// otherwise, false. If RibbonDropDownButton.PanelSourceId is set,
    /// this DataItem should not be persisted.
    /// </returns>
    public bool ShouldSerializePanelSource()
    {
      // Follows the ShouldSerialize<Property> pattern of the component model. The panel is written
      // out only when PanelSourceId is null or empty, so a button identified by id does not
      // serialize the panel's contents as well.
      return string.IsNullOrEmpty(this.PanelSourceId);
    }

    /// <summary>
    /// Gets or sets the PanelSourceId to associate with this item.
    /// </summary>
    /// <value>The PanelSourceId.</value>
    [DefaultValue(null)]
    public string PanelSourceId
    {
      // This reads the id through PanelSourceIdProperty, which has no change callback, so setting
      // it alone does not rebuild Items.
      get
      {
        return (string)GetValue(PanelSourceIdProperty);
      }
      set
      {
        // Stored through RibbonContentVersionManager.SetValue like the other public style
        // properties.
        RibbonContentVersionManager.SetValue(this, PanelSourceIdProperty, value);
      }
    }

    /// <summary>
    /// Gets the items contained in the ribbon drop down.
    /// </summary>
    /// <value>The items contained in the ribbon drop down.</value>
    [DefaultValue(null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ObservableCollection<object> Items
    {
      // The collection is created in the constructor and is replaced only by CopyFrom through the
      // private setter.
      get
      {
        // Holds the RibbonButton and RibbonSeparator objects built from PanelSource. It also
        // serves as the ItemsSource of the Menu-style context menu.
        return (ObservableCollection<object>)GetValue(ItemsProperty);
      }
      private set
      {
        // This uses plain SetValue, because replacing the collection is internal bookkeeping and
        // not a user setting.
        SetValue(ItemsProperty, value);
      }
    }

    /// <summary>
    /// Returns the related MenuItems collection.
    /// </summary>
    /// <value>The MenuItems contained in the ribbon drop down.</value>
    [DefaultValue(null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ObservableCollection<System.Windows.Controls.MenuItem> MenuItems
    {
      // Returns whichever collection was last assigned: the constructor's own collection or one
      // shared through CopyFrom or the public setter.
      get
      {
        // The value has the MenuItem type from WPF controls, so callers get real menu item
        // elements.
        return (ObservableCollection<System.Windows.Controls.MenuItem>)GetValue(MenuItemsProperty);
      }
      set
      {
        // This should be a private propert but we did not define it like that in older releases.
        // For backward compatibility reasons, we need to keep it the same way as before.
        SetValue(MenuItemsProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the RibbonDropDownButtonStyle value.
    /// </summary>
    /// <value>The RibbonDropDownButtonStyle.</value>
    [DefaultValue(RibbonDropDownButtonStyle.Flyout)]
    public RibbonDropDownButtonStyle ButtonStyle
    {
      // Defaults to Flyout. The style also decides the resize style and the default for
      // synchronization with the current item.
      get
      {
        return (RibbonDropDownButtonStyle)GetValue(ButtonStyleProperty);
      }
      set
      {
        // A change here fires OnButtonStyleChanged, which resets the resize style and refreshes
        // the display.
        RibbonContentVersionManager.SetValue(this, ButtonStyleProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the RibbonDropDownListStyle value.
    /// </summary>
    /// <value>The RibbonDropDownListStyle.</value>
    [DefaultValue(RibbonDropDownListStyle.Icon)]
    public RibbonDropDownListStyle ListStyle
    {
      get
      {
        // Defaults to Icon. CheckList is the one value that suppresses automatic execution in
        // RibbonFlyoutButton_ItemSelected.
        return (RibbonDropDownListStyle)GetValue(ListStyleProperty);
      }
      set
      {
        // Uses the same setter path as the static SetListStyle.
        RibbonContentVersionManager.SetValue(this, ListStyleProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the RibbonImageSize for the items in the drop down list.
    /// </summary>
    /// <value>The RibbonImageSize for the items in the drop down list.</value>
    [DefaultValue(RibbonImageSize.Standard)]
    public RibbonImageSize ListImageSize
    {
      get
      {
        // Only stores and returns the value; the code here never reads it.
        return (RibbonImageSize)GetValue(ListImageSizeProperty);
      }
      set
      {
        // Written through RibbonContentVersionManager.SetValue like the other style properties.
        RibbonContentVersionManager.SetValue(this, ListImageSizeProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets the current value of the RibbonDropDownButton.
    /// </summary>
    /// <value>The current value of the RibbonDropDownButton.</value>
    [DefaultValue(null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object Current
    {
      get
      {
        // The value can be a RibbonItem, a RibbonListItem, an IRibbonListItem or any other object;
        // each display update branches on that type.
        return (object)GetValue(CurrentProperty);
      }
      set
      {
        // Every assignment that changes the value fires OnCurrentChanged and so refreshes the
        // image, text and tooltip.
        SetValue(CurrentProperty, value);
      }
    }

    /// <summary>
    /// Returns whether the RibbonDropDownButton contains any MenuItem objects.
    /// </summary>
    /// <value>Whether the RibbonDropDownButton contains any MenuItem objects.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal bool HasMenuItems
    {
      get
      {
        // False until MenuItems_CollectionChanged runs on a non-empty collection.
        return (bool)GetValue(HasMenuItemsProperty);
      }
      set
      {
        // Only the MenuItems collection handler assigns this value.
        SetValue(HasMenuItemsProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets whether the display information for this item is synchronized with the currently selected item in the flyout.
    /// </summary>
    /// <value>Whether the RibbonDropDownButton synchronizes its display with the currently selected item.</value>
    [DefaultValue(false)]
    public bool IsSynchronizedWithCurrentItem
    {
      get
      {
        // Returns only the public value. The effective rule, which includes the style-based
        // default, lives in IsSynchronizedWithCurrentItemInternal.
        return (bool)GetValue(IsSynchronizedWithCurrentItemProperty);
      }
      set
      {
        // Changing the value fires OnIsSynchronizedWithCurrentItemChanged, which refreshes the
        // display.
        RibbonContentVersionManager.SetValue(this, IsSynchronizedWithCurrentItemProperty, value);
      }
    }

    /// <summary>
    /// Gets whether the display information for this item is synchronized with the currently selected item in the flyout.
    /// </summary>
    /// <value>Whether the RibbonDropDownButton synchronizes its display with the currently selected item.</value>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    private bool IsSynchronizedWithCurrentItemInternal
    {
      // Combines the explicit setting with the style default. For example, Flyout with no local
      // value gives true, Combo with no local value gives false, and a local false on a Flyout
      // button gives false.
      get
      {
        // Every style except Flyout starts from false when no local value exists.
        bool bIsSynchronizedWithCurrentItem = false;
        // ReadLocalValue tells an explicit assignment apart from the registered default of false.
        // Without this check, Flyout buttons could never fall back to their default of true.
        if (this.ReadLocalValue(IsSynchronizedWithCurrentItemProperty) != DependencyProperty.UnsetValue)
        {
          // An explicit value, true or false, overrides the style-based default.
          bIsSynchronizedWithCurrentItem = this.IsSynchronizedWithCurrentItem;
        }
        else if (this.ButtonStyle == RibbonDropDownButtonStyle.Flyout)
        {
          // A Flyout button with no explicit setting mirrors its current item by default.
          bIsSynchronizedWithCurrentItem = true;
        }
        // Every display update and every execution decision in this class reads this value, never
        // the public property directly.
        return bIsSynchronizedWithCurrentItem;
      }
    }

    /// <summary>
    /// Gets or sets the RibbonDropDownButtonItemTemplateSelector for this item.
    /// </summary>
    /// <value>The RibbonDropDownButtonItemTemplateSelector for this item.</value>
    ///<remarks>
    ///Reserved for internal purposes only.
    ///</remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public RibbonDropDownButtonItemTemplateSelector ItemTemplateSelector
    {
      get
      {
        // Returns the selector that is linked back to this button through
        // OnItemTemplateSelectorChanged.
        return (RibbonDropDownButtonItemTemplateSelector)GetValue(ItemTemplateSelectorProperty);
      }
      set
      {
        // Replacing the selector clears the old selector's back-reference and points the new one
        // at this button.
        SetValue(ItemTemplateSelectorProperty, value);
      }
    }

    /// <summary>
    /// Gets or sets whether IsChecked is set for this item.
    /// </summary>
    /// <value>Whether IsChecked is set for this item.</value>
    ///<remarks>
    ///Reserved for internal purposes only.
    ///</remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool IsChecked
    {
      get
      {
        // A dependency property with a default of false; the code here stores it and does not read
        // it.
        return (bool)GetValue(IsCheckedProperty);
      }
      set
      {
        // Stored with plain SetValue, not through the version manager.
        SetValue(IsCheckedProperty, value);
      }
    }

    /// <summary>
    /// A plain field rather than a dependency property, so it cannot be bound and raises no change
    /// notification. It defaults to true.
    /// </summary>
    private bool mbAutoExecuteSelectedItem = true;
    /// <summary>
    /// Gets or sets whether to automatically execute a selected item in the ribbon drop down button list.
    /// </summary>
    [DefaultValue(true)]
    public bool AutoExecuteSelectedItem
    {
      get
      {
        // Read by RibbonFlyoutButton_ItemSelected to decide whether a selected RibbonButton
        // executes.
        return this.mbAutoExecuteSelectedItem;
      }
      set
      {
        // Takes effect on the next ItemSelected event; selections already handled are not
        // affected.
        this.mbAutoExecuteSelectedItem = value;
      }
    }

    /// <summary>
    /// Null until the first Menu-style execution. It is then reused, so its Opened and Closed
    /// handlers are attached only once.
    /// </summary>
    private System.Windows.Controls.ContextMenu mContextMenu;
    #endregion Properties

    #region Overriden methods
    /// <summary>
    /// Copies the properties from the source item to this item.
    /// </summary>
    /// <param name="source">Item to copy properties from.</param>
    public override void CopyFrom(RibbonItem source)
    {
      // The base class copies the common RibbonItem state first; this override then adds the
      // drop-down state.
      base.CopyFrom(source);

      RibbonDropDownButton button = source as RibbonDropDownButton;
      // A source of any other type has no drop-down state, so only the base copy applies.
      if (button == null)
      {
        return;
      }

      // Assigns the source's collection instances by reference, so both buttons then work on the
      // same Items and MenuItems objects.
      this.Items = button.Items;
      this.MenuItems = button.MenuItems;
      // The branch tests the source's PanelSourceId. Assigning PanelSource fires
      // OnPanelSourceChanged, which rebuilds Items when the new value differs from the old one.
      if (!string.IsNullOrEmpty(button.PanelSourceId))
      {
        // The source's panel object itself is assigned here, together with its id.
        this.PanelSource = button.PanelSource;
        this.PanelSourceId = button.PanelSourceId;
      }
      else if (button.PanelSource != null)
      {
        // The other path assigns the result of Clone() on a non-null source panel. A null source
        // panel leaves this item's PanelSource unchanged.
        this.PanelSource = button.PanelSource.Clone();
      }
      // Copying ButtonStyle fires OnButtonStyleChanged, which updates the resize style before
      // Current is copied.
      this.ButtonStyle = button.ButtonStyle;
      this.ListStyle = button.ListStyle;
      // Assigning Current refreshes the image, text and tooltip using the style copied just
      // before.
      this.Current = button.Current;
      // Only a locally set value is copied, so a source that relied on the style default does not
      // pin an explicit value onto this copy.
      if (button.ReadLocalValue(IsSynchronizedWithCurrentItemProperty) != DependencyProperty.UnsetValue)
      {
        // The public setter stores a local value here, which then overrides the style default in
        // IsSynchronizedWithCurrentItemInternal.
        this.IsSynchronizedWithCurrentItem = button.IsSynchronizedWithCurrentItem;
      }
    }

    /// <summary>
    /// Copies the attached properties from the source item to this item.
    /// </summary>
    /// <param name="source">Item to copy attached properties from to this item.</param>
    protected override void CopyAttachedPropertiesFrom(RibbonItem source)
    {
      // Base attached properties are copied before the drop-down style properties are read from
      // the source.
      base.CopyAttachedPropertiesFrom(source);

      //
      // When adding a new item like this to a LinkedRibbonItem, this method is
      // used to sync up the properties of the LinkedRibbonItem and the newly
      // added item. This allows XAML bindings to values like the background url
      // to be hooked up correctly. New attached properties must be copied here
      // for XAML bindings to be fully supported.
      //
      if (source.ReadLocalValue(RibbonDropDownButton.ButtonStyleProperty) != DependencyProperty.UnsetValue)
      {
        // Uses the static accessor because the source may be a plain RibbonItem that holds the
        // value as an added owner.
        ButtonStyle = RibbonDropDownButton.GetButtonStyle(source);
      }
      // A value that is only inherited or default on the source is not copied, so this item keeps
      // its own default.
      if (source.ReadLocalValue(RibbonDropDownButton.ListStyleProperty) != DependencyProperty.UnsetValue)
      {
        // Applying ListStyle here is what later lets a CheckList source suppress automatic
        // execution.
        ListStyle = RibbonDropDownButton.GetListStyle(source);
      }
    }

    /// <summary>
    /// Inherits the wrapper properties from the specified source item.
    /// </summary>
    /// <param name="source">Item to inherit wrapper properties from.</param>
    internal override void InheritWrapperProperties(RibbonItem source)
    {
      // The wrapper's base properties are inherited first, then the drop-down styles if the
      // wrapper set them.
      base.InheritWrapperProperties(source);

      // Tests for a local value, the same as CopyAttachedPropertiesFrom, so unset wrapper styles
      // do not overwrite this button's values.
      if (source.ReadLocalValue(RibbonDropDownButton.ButtonStyleProperty) != DependencyProperty.UnsetValue)
      {
        // Setting ButtonStyle here also fires OnButtonStyleChanged and so refreshes the display.
        ButtonStyle = RibbonDropDownButton.GetButtonStyle(source);
      }
      if (source.ReadLocalValue(RibbonDropDownButton.ListStyleProperty) != DependencyProperty.UnsetValue)
      {
        // The wrapper's ListStyle replaces this button's value only when the wrapper set it
        // explicitly.
        ListStyle = RibbonDropDownButton.GetListStyle(source);
      }
    }
    #endregion Overriden methods

    #region Event handling

    /// <summary>
    /// Handles when the PanelSource property changes.
    /// </summary>
    /// <param name="args">State information and event data.</param>
    private void OnPanelSourceChanged(DependencyPropertyChangedEventArgs args)
    {
      //
      // If it's the same value, kick out
      //
      if (args.OldValue == args.NewValue)
      {
        // Identical references need no rebuild.
        return;
      }

      //
      // Create Items from PanelSource
      //
      if (this.PanelSource == null)
      {
        // Clearing PanelSource returns early, so the existing Items and Current remain as they
        // are.
        return;
      }

      // The new panel replaces the whole Items list; a Current value that is already set is kept.
      this.BuildItemsFromPanelSource();
    }

    /// <summary>
    /// Handles when the Items property changes.
    /// </summary>
    /// <param name="sender">Source of the call.</param>
    /// <param name="e">Arguments associated with the call.</param>
    private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // Fills Current only when it is empty and the style is not Menu. For example, in Flyout
      // style the first Add sets Current to that item, and later Adds leave it alone. Removing an
      // item never clears or moves Current.
      if ((this.ButtonStyle != RibbonDropDownButtonStyle.Menu) &&
          (this.Current == null) &&
          (this.Items.Count > 0))
      {
        //
        // Do not modify the items collection at this stage, just use the first
        // item for display purposes.
        //
        this.Current = this.Items[0];
      }
    }

    /// <summary>
    /// Handles when the MenuItems property changes.
    /// </summary>
    /// <param name="sender">Source of the call.</param>
    /// <param name="e">Arguments associated with the call.</param>
    private void MenuItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // The result depends only on the count, so a Reset, Add or Remove all give the right answer.
      this.HasMenuItems = this.MenuItems.Count > 0;
    }

    /// <summary>
    /// Handles when the Current property changes.
    /// </summary>
    /// <param name="args">State information and event data.</param>
    private void OnCurrentChanged(DependencyPropertyChangedEventArgs args)
    {
      // Refreshes image, text and tooltip for the new current item, or falls back to the base data
      // when Current is null or not synchronized.
      this.UpdateCurrentProperties();
    }

    /// <summary>
    /// Handles when the IsSynchronizedWithCurrentItem property changes.
    /// </summary>
    /// <param name="args">State information and event data.</param>
    private void OnIsSynchronizedWithCurrentItemChanged(DependencyPropertyChangedEventArgs args)
    {
      // Switching synchronization off brings back the button's own image and text through the base
      // implementations.
      this.UpdateCurrentProperties();
    }

    /// <summary>
    /// Handles when the ButtonStyle property changes.
    /// </summary>
    /// <param name="args">State information and event data.</param>
    private void OnButtonStyleChanged(DependencyPropertyChangedEventArgs args)
    {
      // Combo uses ContractedDropDown; Flyout, Menu and any other style use DropDown.
      this.ResizeStyleInternal = (this.ButtonStyle == RibbonDropDownButtonStyle.Combo) ? RibbonItemResizeStyles.ContractedDropDown : RibbonItemResizeStyles.DropDown;
      // The refresh is needed because the style can change the synchronization default: Flyout
      // synchronizes by default and other styles do not.
      this.UpdateCurrentProperties();
    }

    /// <summary>
    /// Handles when the ItemTemplateSelector property changes.
    /// </summary>
    /// <param name="args">State information and event data.</param>
    private void OnItemTemplateSelectorChanged(DependencyPropertyChangedEventArgs args)
    {
      // The old selector is detached first so that it no longer refers to this button.
      if (args.OldValue != null)
      {
        RibbonDropDownButtonItemTemplateSelector oldTemplateSelector = args.OldValue as RibbonDropDownButtonItemTemplateSelector;
        if (oldTemplateSelector != null)
        {
          // Clearing the back-reference lets the old selector stop serving this button.
          oldTemplateSelector.RibbonDropDownButton = null;
        }
      }

      // A null new value leaves no selector attached.
      if (args.NewValue != null)
      {
        RibbonDropDownButtonItemTemplateSelector newTemplateSelector = args.NewValue as RibbonDropDownButtonItemTemplateSelector;
        if (newTemplateSelector != null)
        {
          // The selector can reach the button's state through this reference; the constructor's
          // assignment is the first time this runs.
          newTemplateSelector.RibbonDropDownButton = this;
        }
      }
    }
    #endregion Event handling

    #region Internal methods
    /// <summary>
    /// Builds the flyout items from the associated PanelSource and clear the Items.
    /// </summary>
    private void BuildItemsFromPanelSource()
    {
      // Quick out
      if (this.PanelSource == null)
        return;

      // Clear 
      this.Items.Clear();

      // Only RibbonButton and RibbonSeparator entries, including subclasses, are kept. Other item
      // types in the panel are skipped.
      foreach (RibbonItem item in this.PanelSource.Items)
      {
        // The type test uses "is", so derived button types pass as well.
        if ((item is RibbonButton) || (item is RibbonSeparator))
        {
          // Each Add fires Items_CollectionChanged. In non-Menu styles the first Add already sets
          // Current, so the check below mainly serves Menu style.
          this.Items.Add(item);
        }
      }

      //
      // If there is no current value yet, default the 
      // first item to the value.
      //
      if ((this.Current == null) &&
          (this.Items.Count > 0))
      {
        // This also sets Current in Menu style, where Items_CollectionChanged does not. It then
        // fires OnCurrentChanged.
        this.Current = this.Items[0];
      }
    }

    /// <summary>
    /// Updates the display information for the combo based on current property values.
    /// </summary>
    private void UpdateCurrentProperties()
    {
      // The image is refreshed first, but none of the three updates depends on the others.
      this.UpdateCurrentImage();
      // Text comes either from the current item or from the base class, depending on
      // IsSynchronizedWithCurrentItemInternal.
      this.UpdateCurrentText();
      // The tooltip update is defined outside this class; the displayed tooltip value comes from
      // the FormattedToolTip override below.
      this.UpdateCurrentToolTip();
    }

    /// <summary>
    /// Updates the display image information for the item.
    /// </summary>
    protected override void UpdateCurrentImage()
    {
      // With no current item, or with synchronization off, the button shows its own image through
      // the base implementation.
      if ((this.Current == null) ||
          !this.IsSynchronizedWithCurrentItemInternal)
      {
        // The base implementation chooses the button's own image.
        base.UpdateCurrentImage();
        // The early return keeps the current item's image from overwriting the base result.
        return;
      }

      //
      // If there is a current item, and the item is set to synchornize with
      // the current item, use its image to display.
      //
      this.CurrentImage = this.GetCurrentItemImage(this.CurrentSize);
    }

    /// <summary>
    /// Gets the current item's image.
    /// </summary>
    /// <param name="size">Size of image to get.</param>
    /// <returns>The current item's image.</returns>
    internal System.Windows.Media.ImageSource GetCurrentItemImage(RibbonItemSize size)
    {
      // A null Current yields no image at all; this differs from UpdateCurrentImage, which falls
      // back to the base image instead.
      if (this.Current == null)
      {
        return null;
      }

      // Starts from the button's own images, so a Current of an unrecognized type, such as a plain
      // string, shows the button's images.
      System.Windows.Media.ImageSource img = this.Image;
      System.Windows.Media.ImageSource lgImg = this.LargeImage;
      // RibbonItem is tested before RibbonListItem and IRibbonListItem, so an object matching
      // several types takes the first branch.
      if (this.Current is RibbonItem)
      {
        // Current is read twice, once for the type test and once for the cast, so it must not
        // change between them.
        RibbonItem item = (RibbonItem)this.Current;
        img = item.Image;
        lgImg = item.LargeImage;
      }
      else if (this.Current is RibbonListItem)
      {
        // Values from a RibbonListItem replace the button's own images, even when they are null.
        RibbonListItem item = (RibbonListItem)this.Current;
        img = item.Image;
        lgImg = item.LargeImage;
      }
      else if (this.Current is IRibbonListItem)
      {
        // The interface branch covers list items of other classes that implement IRibbonListItem.
        IRibbonListItem item = (IRibbonListItem)this.Current;
        img = item.Image;
        lgImg = item.LargeImage;
      }

      // use large image if small image is not set, vice versa.
      if ((img == null) && (lgImg != null)) img = lgImg;
      else if ((img != null) && (lgImg == null)) lgImg = img;

      // Standard size returns the small image and every other size returns the large one. For
      // example, an item with only Image set asked for a large size returns that small image,
      // because lgImg was copied from img.
      return ((size == RibbonItemSize.Standard) ? img : lgImg);
    }

    /// <summary>
    /// Updates the display text for the item.
    /// </summary>
    protected override void UpdateCurrentText()
    {
      // Without synchronization the base class sets the button's own text.
      if (!this.IsSynchronizedWithCurrentItemInternal)
      {
        // The base implementation sets the button's own text.
        base.UpdateCurrentText();
        // The early return keeps the synchronized text logic below from running.
        return;
      }

      //
      // If there is a current item, and the item is set to synchornize with
      // the current item, use its text to display.
      //
      if (this.Current == null)
      {
        // A synchronized button with no current item shows its own text through the base
        // implementation.
        base.UpdateCurrentText();
        return;
      }

      // Each branch below sets the text, so CurrentText is null only when the chosen property is
      // itself null.
      string currentText = null;
      // RibbonItem provides its Text property, while the list item types provide Title.
      if (this.Current is RibbonItem)
      {
        RibbonItem item = (RibbonItem)this.Current;
        currentText = item.Text;
      }
      else if (this.Current is RibbonListItem)
      {
        RibbonListItem item = (RibbonListItem)this.Current;
        currentText = item.Title;
      }
      else if (this.Current is IRibbonListItem)
      {
        IRibbonListItem item = (IRibbonListItem)this.Current;
        currentText = item.Title;
      }
      else
      {
        // Any other object shows its ToString result. For example, a string item shows its own
        // value, while its image falls back to the button's own image.
        currentText = this.Current.ToString();
      }
      // Assigned even when null, so a synchronized item without text clears the displayed text.
      this.CurrentText = currentText;
    }

    /// <summary>
    /// Gets the Formatted tooltip for this item.
    /// </summary>
    /// <value>Formatted tooltip for this item.</value>
    public override object FormattedToolTip
    {
      // Chooses between the current item's tooltip and the button's own tooltip each time it is
      // read.
      get
      {
        // Stays null when the button is not synchronized, when Current is null, or when Current
        // has none of the handled types.
        object toolTip = null;
        // This is the same synchronization rule as for image and text, so all three stay
        // consistent.
        if (this.IsSynchronizedWithCurrentItemInternal)
        {
          // A synchronized button with no current item falls through to the base tooltip.
          if (this.Current != null)
          {
            // A RibbonItem gives its FormattedToolTip, which can be another drop-down's
            // synchronized tooltip.
            if (this.Current is RibbonItem)
            {
              toolTip = ((RibbonItem)this.Current).FormattedToolTip;
            }
            else if (this.Current is RibbonListItem)
            {
              toolTip = ((RibbonListItem)this.Current).ToolTip;
            }
            else if (this.Current is IRibbonListItem)
            {
              toolTip = ((IRibbonListItem)this.Current).ToolTip;
            }
          }
        }
        // Treats an empty string like a missing tooltip. For example, a current item whose ToolTip
        // is an empty string shows the button's own tooltip instead.
        if ((toolTip == null) || ((toolTip is string) && string.IsNullOrEmpty((string)toolTip)))
        {
          // The base tooltip is the fallback for every case where no current item supplied a
          // value.
          toolTip = base.FormattedToolTip;
        }
        // The result may be a string or any other object the current item or the base class
        // provided.
        return toolTip;
      }
    }
    #endregion Internal methods

    #region Events and event raising
    /// <summary>
    /// Raises the RibbonDropDownButton.ItemSelected event.
    /// </summary>
    /// <param name="selectedItem">The new selected item.</param>
    internal void ItemSelectedInternal(object selectedItem)
    {
      // The null check avoids an exception when no handler is attached; the constructor's own
      // handler is normally attached.
      if (this.ItemSelected != null)
      {
        // The constructor's RibbonFlyoutButton_ItemSelected handler is one subscriber, so raising
        // the event can execute the selected button.
        this.ItemSelected(this, new ItemSelectedEventArgs(selectedItem));
      }
    }

    /// <summary>
    /// Raises the RibbonDropDownButton menu item selected event.
    /// </summary>
    /// <param name="selectedItem">The new selected item.</param>
    internal void MenuItemSelectedInternal(object selectedItem)
    {
      // Raises the same ItemSelected event with the same argument type, so handlers cannot tell a
      // menu selection from a list selection.
      if (this.ItemSelected != null)
      {
        // Wraps the selection in a new ItemSelectedEventArgs each time.
        this.ItemSelected(this, new ItemSelectedEventArgs(selectedItem));
      }
    }

    /// <summary>
    /// Internal execution handler.
    /// </summary>
    /// <param name="args">Information about the event.</param>
    internal override void ExecuteInternal(System.Windows.Input.ExecutedRoutedEventArgs args)
    {
      // The style decides between opening a menu and forwarding to the current item; the base
      // execution runs only when nothing is forwarded.


      // Menu style never forwards to Current; it only opens the context menu over Items.
      if (this.ButtonStyle == RibbonDropDownButtonStyle.Menu)
      {
        base.ExecuteInternal(args);
        // The menu is created lazily on the first execution and then reused.
        if (this.mContextMenu == null)
        {
          // One instance per button is kept in mContextMenu.
          this.mContextMenu = new System.Windows.Controls.ContextMenu();
          // Subscribed once, at creation, so reopening does not add duplicate handlers.
          this.mContextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
          // The Closed handler notifies the popup service and raises this button's Closed event.
          this.mContextMenu.Closed += new RoutedEventHandler(ContextMenu_Closed);
        }

        // Configure ContextMenu Placement when its owner contextmenu is present.
        System.Windows.UIElement originalsource = args.OriginalSource as System.Windows.UIElement;
        // If the original source is not a UIElement, the placement from an earlier call is kept.
        if (originalsource != null)
        {
          // Bottom placement puts the menu just under the element that started the command.
          this.mContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
          // The clicked element becomes the anchor for the placement.
          this.mContextMenu.PlacementTarget = originalsource;
        }

        // Set ItemSource from Drop Down Item
        this.mContextMenu.ItemsSource = Items;
        // Opening the menu raises its Opened event and so runs ContextMenu_Opened.
        this.mContextMenu.IsOpen = true;
        // Returning here skips the forwarding to the current button that follows.
        return;
      }

      // Stays null unless the button is synchronized and Current is a RibbonButton.
      RibbonButton btn = null;
      // Without synchronization, execution never forwards to the current item.
      if (this.IsSynchronizedWithCurrentItemInternal)
      {
        // Separators, list items and other objects give null here.
        btn = Current as RibbonButton;
      }

      // No forwarding target means only the base execution runs.
      if (btn == null)
      {
        // Leaving here means a synchronized button whose current item is not a RibbonButton does
        // nothing more.
        base.ExecuteInternal(args);
        return;
      }

      //
      // If the source is the same as this button, we do not want to recurse i.e.
      // execute on yourself over and over again.
      //
      if ((btn != null) && !Object.ReferenceEquals(btn, this))
      {
        // The current button's own ExecuteInternal runs with the same routed arguments, so its
        // command sees the original source.
        btn.ExecuteInternal(args);
      }
      // Runs when Current is this button itself, or when the current button has no handler of its
      // own and so left the event unhandled.
      if (!args.Handled)
      {
        base.ExecuteInternal(args);
      }
    }

    /// <summary>
    /// Handles when an item is selected on the ribbon drop down button.
    /// </summary>
    /// <param name="sender">Source of the call.</param>
    /// <param name="e">Arguments associated with the call.</param>
    private void RibbonFlyoutButton_ItemSelected(object sender, ItemSelectedEventArgs e)
    {
      // CheckList doesn't need to be automatic executed
      if (this.ListStyle == RibbonDropDownListStyle.CheckList)
      {
        // In CheckList style a selection never triggers automatic execution, whatever
        // AutoExecuteSelectedItem says.
        return;
      }

      // Reads the backing field directly; the value comes from the AutoExecuteSelectedItem
      // property.
      if (this.mbAutoExecuteSelectedItem)
      {
        // Only RibbonButton selections can run; a separator or list item gives null.
        RibbonButton button = e.SelectedItem as RibbonButton;
        if (button == null)
        {
          // Selections that are not buttons are ignored without an error.
          return;
        }

        // Execute is called on the selected button itself, not on this drop-down.
        button.Execute();
      }
    }


    /// <summary>
    /// Triggers the Opened event.
    /// </summary>
    /// <remarks>
    /// Call the OnOpened method when overriding to provide any notification when the event is raised.
    /// </remarks>
    /// <param name="e">The EventArgs</param>
    public void OnOpened(EventArgs e)
    {
      // The argument is not passed on; handlers always receive a new EventArgs.
      if (this.Opened != null)
      {
        // The sender is this button, so subscribers see the drop-down and not the popup.
        this.Opened(this, new EventArgs());
      }
    }

    /// <summary>
    /// Triggers the Closed event.
    /// </summary>
    /// <remarks>
    /// Call the OnClosed method when overriding to provide any notification when the event is raised.
    /// </remarks>
    /// <param name="e">The EventArgs</param>
    public void OnClosed(EventArgs e)
    {
      // As in OnOpened, the argument is ignored and a new EventArgs is raised.
      if (this.Closed != null)
      {
        // Subscribers receive this button as the sender.
        this.Closed(this, new EventArgs());
      }
    }

    /// <summary>
    /// Event handler for ContextMenu Opened.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ContextMenu_Opened(object sender, System.Windows.RoutedEventArgs e)
    {
      //
      // Notify popup service (to toggle SNAP)
      //
      RibbonPopupServices.FirePopupOpenedEvent(sender);

      // 
      // Fire Opened event
      //
      if (this.Opened != null)
      {
        // Raised after the popup service is notified. The sender is this button, while the service
        // received the ContextMenu.
        this.Opened(this, new EventArgs());
      }
    }

    /// <summary>
    /// Event handler for ContextMenu Closed.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ContextMenu_Closed(object sender, System.Windows.RoutedEventArgs e)
    {
      //
      // Notify popup service (to toggle SNAP)
      // 
      RibbonPopupServices.FirePopupClosedEvent(sender);

      // 
      // Fire Closed event
      //
      if (this.Closed != null)
      {
        // Raised after the popup service has been told about the close, in the same order as on
        // opening.
        this.Closed(this, new EventArgs());
      }
    }

    #endregion Events and event raising
  }
}
