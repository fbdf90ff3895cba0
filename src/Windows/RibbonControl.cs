/*
 * Hosts a ribbon as a WPF control: one tab collection is split by two filtered collection views
 * into main tabs and merged contextual tabs, and one active tab is chosen and checked whenever the
 * tabs or the active value change. Panels marked floating are gathered from every tab and placed
 * in separate frame windows grouped by floating group number. UpdateFloatingPanels rebuilds these
 * frames on load and on every tab change, unless a nesting suspend counter holds it off. Dock,
 * orientation and auto-hide mode are dependency properties whose change callbacks close
 * slide-outs, recompute panel title visibility and raise PropertyChanged for the properties
 * derived from them. Layout is written to and read from an XML filer keyed by object cookies, and
 * is applied on Loaded, or at once by LoadState if the control is already loaded. A usage waypoint
 * is reported on load and on each auto-hide mode switch when reporting is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using Autodesk.Internal.Windows;
using Autodesk.Private.Windows;

namespace Autodesk.Windows;

/// <summary>
/// Tabs is the XAML content property, so tab elements written as children of the control in markup
/// are added to the Tabs collection.
/// </summary>
[ContentProperty("Tabs")]
[PublicApi]
public class RibbonControl : Control, INotifyPropertyChanged, ICommandTarget, IPersistentObjectSource
{
	#region Public and Internal Events
	
	/// <summary>
	/// Handlers are stored by the routed event system through AddHandler rather than in a delegate
	/// field, so the event can be raised on a descendant element and bubble up to this control.
	/// </summary>
	[PrivateUseOnly]
	public event EventHandler<HostEventArgs> HostEvent 
	{
		add 
		{
			AddHandler(HostEventEvent, value);
		}
		remove 
		{
			RemoveHandler(HostEventEvent, value);
		}
	}

	/// <summary>
	/// Raised by FireContextMenuOpened and paired with ContextMenuClosed; the pairing state is kept
	/// in the mbNeedToRaiseContextMenuClosedEvent and mContextMenuEventArgs fields.
	/// </summary>
	[InternalUseOnly]
    public event EventHandler<RibbonContextMenuEventArgs> ContextMenuOpened;
	[InternalUseOnly]
	public event EventHandler<RibbonContextMenuEventArgs> ContextMenuClosed;
	[PrivateUseOnly]
	public event PropertyChangedEventHandler PropertyChanged;
	
	#endregion

	#region Fields
	
	/// <summary>
	/// Bubble routing lets a HostEvent raised on any element inside the ribbon travel up the tree
	/// to the RibbonControl and its ancestors.
	/// </summary>
	public static readonly RoutedEvent HostEventEvent = EventManager.RegisterRoutedEvent("HostEvent", RoutingStrategy.Bubble, typeof(EventHandler<HostEventArgs>), typeof(RibbonControl));
	
	#endregion

	#region Commands
	
	/// <summary>
	/// Bound once for the whole class in RegisterInputCommands; executing it cycles the auto-hide
	/// mode on the target ribbon and reports the switch.
	/// </summary>
	[PrivateUseOnly]
	static readonly RoutedCommand CycleAutoHideModeCommand = new RoutedCommand("CycleAutoHideMode", typeof(RibbonControl));
	
	[PrivateUseOnly]
	public static RoutedCommand CycleAutoHideMode
	{
		get { return CycleAutoHideModeCommand; }
	}
	
	#endregion
	
	#region Dependency Properties
	
	/// <summary>
	/// Inherits pushes the collection down the element tree, so elements inside the ribbon can read
	/// it without walking up to the control.
	/// </summary>
	public static readonly DependencyProperty TabsProperty = 
		DependencyProperty.Register ( 
			"Tabs", 
			typeof(RibbonTabCollection), 
			typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				null, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits)); 
	
	/// <summary>
	/// Holds a filtered view over Tabs that the constructor creates; MainTabsFilter keeps every
	/// item that is not a merged contextual tab.
	/// </summary>
	public static readonly DependencyProperty MainTabsProperty = 
		DependencyProperty.Register ( 
			"MainTabs", 
			typeof(ICollectionView), 
			typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				null, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits)); 
	
	/// <summary>
	/// Filtered view over the same Tabs collection that keeps only tabs that are both contextual
	/// and merged; its CollectionChanged event keeps MergedContextualPanels in sync.
	/// </summary>
	public static readonly DependencyProperty MergedContextualTabsProperty = 
		DependencyProperty.Register ( 
			"MergedContextualTabs", 
			typeof(ICollectionView), 
			typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				null, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits)); 
	
	/// <summary>
	/// Every change runs OnActiveTabChanged, which deactivates the old tab, moves the
	/// IsActiveInternal flags and activates the new tab.
	/// </summary>
	public static readonly DependencyProperty ActiveTabProperty = 
		DependencyProperty.Register ( 
			"ActiveTab", 
			typeof(RibbonTab), 
			typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				null, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.Inherits,
				OnActiveTabPropertyChanged)); 
	
	/// <summary>
	/// Only the private setter writes this, and OnDockChanged calls it, so the orientation follows
	/// the Dock value rather than being set directly.
	/// </summary>
	public static readonly DependencyProperty RibbonOrientationProperty = 
		DependencyProperty.Register ( 
			"RibbonOrientation", 
			typeof(Orientation), 
			typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				Orientation.Horizontal, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits,
				OnRibbonOrientationPropertyChanged)); 
	
	/// <summary>
	/// Changing the mode closes slide-outs, recomputes panel title visibility and raises
	/// notifications for CurrentAutoHideMode and the popup panel bar properties.
	/// </summary>
	public static readonly DependencyProperty AutoHideModeProperty = 
		DependencyProperty.Register ( 
			"AutoHideMode", 
			typeof(RibbonAutoHideMode), 
			typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				RibbonAutoHideMode.None, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits,
				OnAutoHideModePropertyChanged)); 
	
	/// <summary>
	/// When changed, titles are recomputed and a height reset is requested; the vertical
	/// counterpart below only recomputes titles.
	/// </summary>
	public static readonly DependencyProperty ShowPanelTitleInHorizontalRibbonProperty = 
	    DependencyProperty.Register ( 
	        "ShowPanelTitleInHorizontalRibbon", 
	        typeof(bool), 
	        typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				true, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits,
				OnShowPanelTitleInHorizontalRibbonPropertyChanged)); 
	
	public static readonly DependencyProperty ShowPanelTitleInVerticalRibbonProperty = 
	    DependencyProperty.Register ( 
	        "ShowPanelTitleInVerticalRibbon", 
	        typeof(bool), 
	        typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				true, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits,
				OnShowPanelTitleInVerticalRibbonPropertyChanged)); 
	
	/// <summary>
	/// Each new dock value sets the orientation, the tab bar side in vertical layout and the side
	/// of the panel title bar (see OnDockChanged).
	/// </summary>
	public static readonly DependencyProperty DockProperty = 
		DependencyProperty.Register ( 
			"Dock", 
			typeof(RibbonDock), 
			typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				RibbonDock.Top, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits,
				OnDockPropertyChanged)); 
	
	/// <summary>
	/// OnAutoHideModeChanged clears this flag when the new mode leaves IsPopupPanelBarActive false,
	/// so the popup bar does not stay marked open.
	/// </summary>
	public static readonly DependencyProperty IsPopupPanelBarOpenWhenHidePanelBarProperty = 
		DependencyProperty.Register ( 
			"IsPopupPanelBarOpenWhenHidePanelBar", 
			typeof(bool), 
			typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				false, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits)); 
	
	public static readonly DependencyProperty OffsetTabsProperty = 
	    DependencyProperty.Register ( 
	        "OffsetTabs", 
	        typeof(bool), 
	        typeof(RibbonControl), 
	        new FrameworkPropertyMetadata(
	        	false,
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits)); 
	
	public static readonly DependencyProperty LockModeProperty = 
		DependencyProperty.Register ( 
			"LockMode", 
			typeof(RibbonLockModes), 
			typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				RibbonLockModes.None, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits,
				OnLockModeChanged)); 
	
	public static readonly DependencyProperty EmptyRibbonBannerProperty = 
	    DependencyProperty.Register ( 
			"EmptyRibbonBanner", 
			typeof(object), 
			typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				null, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits)); 
	
	/// <summary>
	/// True when Tabs contains no non-contextual tab; UpdateIsEmpty recomputes it in the
	/// constructor and after every change to Tabs.
	/// </summary>
	internal static readonly DependencyProperty IsEmptyProperty = 
	    DependencyProperty.Register ( 
	        "IsEmpty", 
	        typeof(bool), 
	        typeof(RibbonControl), 
	        new FrameworkPropertyMetadata(
	        	false,
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits)); 
	
	public static readonly DependencyProperty DragDropOptionProperty = 
	    DependencyProperty.Register ( 
	        "DragDropOption", 
	        typeof(RibbonDragDropOptions), 
	        typeof(RibbonControl), 
	        new FrameworkPropertyMetadata(
	        	RibbonDragDropOptions.DisallowPanelDropInTab,
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits)); 
	
	public static readonly DependencyProperty TabBarDockInVerticalOrientationProperty = 
		DependencyProperty.Register ( 
			"TabBarDockInVerticalOrientation", 
			typeof(RibbonTabBarDock), 
			typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				RibbonTabBarDock.Top, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits)); 
	
	/// <summary>
	/// NaN, meaning no fixed height, in horizontal layout; in vertical layout
	/// UpdateScrollViewerHeight sets it to the host height minus the tab bar height when that tab
	/// bar is docked on top.
	/// </summary>
	internal static readonly DependencyProperty ScrollViewerHeightProperty = 
	    DependencyProperty.Register ( 
	        "ScrollViewerHeight", 
	        typeof(double), 
	        typeof(RibbonControl), 
			new FrameworkPropertyMetadata(
				double.NaN, 
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits)); 
	
	/// <summary>
	/// Host move and resize handlers set this to -1 and then to 0; a dependency property only
	/// reports a change when the value differs, so the pair makes anything watching it see two
	/// changes even when the value was already 0.
	/// </summary>
	internal static readonly DependencyProperty PanelBarOffsetProperty = 
	    DependencyProperty.Register ( 
	        "PanelBarOffset", 
	        typeof(double), 
	        typeof(RibbonControl), 
	    	new FrameworkPropertyMetadata(
	    		0.0,
				FrameworkPropertyMetadataOptions.AffectsMeasure |
				FrameworkPropertyMetadataOptions.AffectsArrange |
				FrameworkPropertyMetadataOptions.AffectsParentMeasure |
				FrameworkPropertyMetadataOptions.AffectsParentArrange |
				FrameworkPropertyMetadataOptions.Inherits)); 
	
	/// <summary>
	/// Registered with FrameworkElement as owner and inherited, so any element below a ribbon can
	/// find it through GetParentRibbonControl; the constructor sets it on the ribbon itself, and
	/// CreatePanelFrame sets it on each floating frame window because a separate window does not
	/// inherit it.
	/// </summary>
	internal static readonly DependencyProperty ParentRibbonControlProperty = 
	    DependencyProperty.Register ( 
	        "ParentRibbonControl", 
	        typeof(RibbonControl), 
	        typeof(FrameworkElement), 
	    	new FrameworkPropertyMetadata(
	    		null,
				FrameworkPropertyMetadataOptions.Inherits)); 
	
	/// <summary>
	/// Unlike the other properties this one is not inherited and only triggers a new measure pass
	/// of this control.
	/// </summary>
	internal static readonly DependencyProperty PanelBarMinHeightProperty = 
		DependencyProperty.Register ( 
			"PanelBarMinHeight", 
			typeof(double), 
			typeof(RibbonControl), 
			new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure)); 
	
	/// <summary>
	/// The static callbacks below forward to instance methods; the "as" cast drops any sender that
	/// is not a RibbonControl.
	/// </summary>
	static void OnActiveTabPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
	{
		RibbonControl c = obj as RibbonControl;
		if (c == null)
			return;
			
		c.OnActiveTabChanged(args);
	}
	
	static void OnRibbonOrientationPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
	{
		RibbonControl c = obj as RibbonControl;
		if (c == null)
			return;
			
		c.OnRibbonOrientationChanged(args);
	}
	
	static void OnAutoHideModePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
	{
		RibbonControl c = obj as RibbonControl;
		if (c == null)
			return;
			
		c.OnAutoHideModeChanged(args);
	}
	
    /// <summary>
    /// Horizontal title visibility also changes the panel bar height, so a height reset is
    /// requested as well as the title update.
    /// </summary>
    static void OnShowPanelTitleInHorizontalRibbonPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        RibbonControl c = obj as RibbonControl;
        if (c == null)
            return;

        c.UpdateIsPanelTitleVisible();
        c.ResetHeight();
    }
    
    static void OnShowPanelTitleInVerticalRibbonPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        RibbonControl c = obj as RibbonControl;
        if (c == null)
            return;

        c.UpdateIsPanelTitleVisible();
    }
    
	static void OnDockPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
	{
		RibbonControl c = obj as RibbonControl;
		if (c == null)
			return;
			
		c.OnDockChanged(args);
	}
	
	static void OnLockModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
	{
		RibbonControl c = obj as RibbonControl;
		if (c == null)
			return;
			
		c.OnLockModeChanged(args);
	}
	
	#endregion
	
	#region Static Constructor
	
    /// <summary>
    /// Overriding the default style key makes WPF look up the theme style registered for
    /// RibbonControl instead of the one for Control.
    /// </summary>
    static RibbonControl()
    {
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonControl), new FrameworkPropertyMetadata(typeof(RibbonControl)));

		RegisterInputCommands();
    }
    
    /// <summary>
    /// Bindings registered here apply to every RibbonControl instance; no per-instance
    /// CommandBindings entry is needed.
    /// </summary>
    static void RegisterInputCommands()
    {
        CommandManager.RegisterClassCommandBinding(typeof(RibbonControl), new CommandBinding(CycleAutoHideModeCommand, OnCycleAutoHideModeCommand));
		InternalCommands.RegisterGenericCommandTarget(typeof(RibbonControl));
    }
    
    /// <summary>
    /// Returns null when obj has no ribbon above it and no value was set on it directly.
    /// </summary>
    static internal RibbonControl GetParentRibbonControl(DependencyObject obj)
    {
        return (RibbonControl)obj.GetValue(ParentRibbonControlProperty);
    }
    
    static internal void SetParentRibbonControl(DependencyObject obj, RibbonControl value)
    {
        obj.SetValue(ParentRibbonControlProperty, value);
    }
    
	#endregion
	
	#region Command Support
	
	/// <summary>
	/// The sender is the ribbon on which the class binding handled the command; any other sender is
	/// ignored.
	/// </summary>
	static void OnCycleAutoHideModeCommand(object sender, ExecutedRoutedEventArgs args)
	{
		RibbonControl rc = sender as RibbonControl;
		if (rc == null)
			return;

		rc.SwitchToNextAutoHideMode();
		rc.MC3InstrumentSwitchAutoHideMode("COMMON.ADW.MINIMIZE_CLICK_MINIMIZE_BUTTON_STATE");
	}
	
	#endregion
	
	#region Public Members
	
    /// <summary>
    /// Tabs must be created before the two collection views, because each view is built with Tabs
    /// as its source.
    /// </summary>
    public RibbonControl()
    {
        RibbonItemStyle.Apply(this, "RibbonItemStyle");
        
        SetParentRibbonControl(this, this);
        RibbonPanelControl.SetPanelOrientation(this, RibbonOrientation);
        EmptyRibbonBanner = new Autodesk.Windows.EmptyRibbonBanner();
        Tabs = new RibbonTabCollection();
        
		// The filter predicate reads IsContextualTab and IsMergedContextualTab, so the views
		// decide membership from those two flags at the time they filter.
		CollectionViewSource cvsMain = new CollectionViewSource();
		cvsMain.Source = Tabs;
		cvsMain.View.Filter = new Predicate<object>(MainTabsFilter);
		MainTabs = cvsMain.View;
		
		CollectionViewSource cvsContextual = new CollectionViewSource();
		cvsContextual.Source = Tabs;
		cvsContextual.View.Filter = new Predicate<object>(MergedContextualTabsFilter);
		MergedContextualTabs = cvsContextual.View;
		// Keeps the Tab_PropertyChanged subscriptions and the MergedContextualPanels list in step
		// with the set of merged contextual tabs.
		MergedContextualTabs.CollectionChanged +=new NotifyCollectionChangedEventHandler(MergedContextualTabs_CollectionChanged);
		
		mMergedContextualPanels = new RibbonPanelCollection();
		
        mFloatingPanels = new RibbonPanelCollection();
        // The read-only wrapper shares the list with mFloatingPanels, so FloatingPanels shows each
        // change UpdateFloatingPanels makes without being rebuilt.
        mFloatingPanelsReadOnly = new ReadOnlyCollection<RibbonPanel>(mFloatingPanels);
        mFloatingPanelFrames = new Autodesk.Private.Windows.RibbonPanelFrameCollection();

        Loaded += new RoutedEventHandler(RibbonControl_Loaded);
        Unloaded += new RoutedEventHandler(RibbonControl_Unloaded);
        Tabs.CollectionChanged += new NotifyCollectionChangedEventHandler(Tabs_CollectionChanged);
        IsVisibleChanged += new DependencyPropertyChangedEventHandler(RibbonControl_IsVisibleChanged);
        SizeChanged += new SizeChangedEventHandler(RibbonControl_SizeChanged);
        
        AllowDrop = true;
        
        // The first ribbon constructed while no main ribbon is registered becomes the main ribbon;
        // RibbonControl_Loaded repeats the same check.
        if (ComponentManager.Ribbon == null)
        	ComponentManager.Ribbon = this;

		string fontFamilyCode = ComponentManager.Resources["DefaultFontFamily"] as string;
		// The DefaultFontFamily resource either holds the marker DEFAULTRIBBONFONT, which keeps
		// the inherited font, or names the font family to apply to this control.
		if (string.CompareOrdinal(fontFamilyCode, "DEFAULTRIBBONFONT") != 0)
			this.FontFamily = new FontFamily(fontFamilyCode);
		
		// With the new empty Tabs collection this sets IsEmpty to true.
		UpdateIsEmpty();
    }
	
	[InternalUseOnly]
	[DefaultValue(null)]
	public ICommand CommandHandler
	{
		get { return mCommandHandler; }
		// Reference equality skips the PropertyChanged notification when the same handler instance
		// is assigned again.
		set
		{
			if (object.ReferenceEquals (mCommandHandler, value))
				return;
				
			mCommandHandler = value;
	
			NotifyPropertyChanged ("CommandHandler");
		}
	}

    /// <summary>
    /// The command target uses the ribbon's own handler when one is set and falls back to the
    /// application-wide ComponentManager.CommandHandler otherwise.
    /// </summary>
    ICommand ICommandTarget.CommandHandlerInternal
    {
        get
        {
			if (mCommandHandler == null)
				return ComponentManager.CommandHandler;
			else
				return mCommandHandler;
        }
    }

    void ICommandTarget.OnPreviewExecute(object param)
    {
        ComponentManager.OnPreviewExecute(param);
    }
	
	/// <summary>
	/// Key tips are turned off on any visibility change; on hide, slide-outs are closed and the
	/// floating frame windows are hidden with the ribbon, and on show they are shown again.
	/// </summary>
	void RibbonControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		if (ComponentManager.AreKeyTipsActive)
			ComponentManager.AreKeyTipsActive = false;
			
		bool isVisible = (bool)e.NewValue;
		if (!isVisible)
			UnpinAndCloseSlideOut();
			
		ShowFloatingPanels(isVisible);
	}
	
	/// <summary>
	/// Key tips are cancelled when a horizontal ribbon changes width, or when a vertical ribbon
	/// changes size in any way; a height-only change on a horizontal ribbon keeps them.
	/// </summary>
	void RibbonControl_SizeChanged(object sender, SizeChangedEventArgs e)
	{
		if (!ComponentManager.AreKeyTipsActive)
			return;
			
		if ((RibbonOrientation == Orientation.Horizontal && e.WidthChanged) || RibbonOrientation == Orientation.Vertical)
			ComponentManager.AreKeyTipsActive = false;
	}
	
	/// <summary>
	/// Stored as a nullable attached value: null stands for visible and only an explicit false
	/// hides text. Setting true writes null, setting false writes false.
	/// </summary>
	[InternalUseOnly]
	[DefaultValue(true)]
	public bool IsItemTextVisible
	{
		get 
		{
			bool? value = RibbonItemStyle.GetIsItemTextVisible(this);
			if (value.HasValue && !value.Value)
				return false;
				
			return true;
		}
		
		set
		{
			RibbonItemStyle.SetIsItemTextVisible(this, value ? null : new bool?(value));
			// The floating frames are separate windows and do not inherit the style from this
			// control, so the value is copied to each existing frame's content; frames created
			// later get it in UpdateFloatingPanels.
			foreach (RibbonPanelFrame floatingPanelFrame in mFloatingPanelFrames)
			{
		    	RibbonItemStyle.SetIsItemTextVisible(floatingPanelFrame.Content as FrameworkElement, value ? null : new bool?(value));
			}
		}
	}
	
	/// <summary>
	/// Reads true only when the attached item size is explicitly Standard; setting false clears the
	/// value to null rather than writing another size.
	/// </summary>
	[InternalUseOnly]
	[DefaultValue(false)]
	public bool ShowItemsInStandardSize
	{
		get 
		{
			RibbonItemSize? value = RibbonItemStyle.GetItemSize(this);
			if (!value.HasValue || value.Value != RibbonItemSize.Standard)
				return false;
				
			return true;
		}
		
		set
		{
			RibbonItemStyle.SetItemSize(this, value ? new RibbonItemSize?(RibbonItemSize.Standard) : null);
			// As with IsItemTextVisible, the size is copied into each existing floating frame
			// because those windows sit outside this control's element tree.
			foreach (RibbonPanelFrame floatingPanelFrame in mFloatingPanelFrames)
			{
		    	RibbonItemStyle.SetItemSize(floatingPanelFrame.Content as FrameworkElement, value ? new RibbonItemSize?(RibbonItemSize.Standard) : null);
			}
		}
	}
	
	/// <summary>
	/// Plain CLR flag exposed to bindings through PropertyChanged; the setter raises the event only
	/// when the value actually changes.
	/// </summary>
	bool mbIsPanelEnabled = true;
	[InternalUseOnly]
	[DefaultValue(true)]
	public bool IsPanelEnabled
	{
		get { return mbIsPanelEnabled; }
		set
		{
			if (mbIsPanelEnabled == value)
				return;
				
			mbIsPanelEnabled = value;
			NotifyPropertyChanged("IsPanelEnabled");
		}
	}

	/// <summary>
	/// Same change-only notification pattern as IsPanelEnabled.
	/// </summary>
	bool mbIsTabSwitchingEnabled = true;
	[InternalUseOnly]
	[DefaultValue(true)]
	public bool IsTabSwitchingEnabled
	{
		get { return mbIsTabSwitchingEnabled; }
		set
		{
			if (mbIsTabSwitchingEnabled == value)
				return;
				
			mbIsTabSwitchingEnabled = value;
			NotifyPropertyChanged("IsTabSwitchingEnabled");
		}
	}
	
	[InternalUseOnly]
	public void UnpinPanels()
	{
		UnpinAndCloseSlideOut();
	}
	
	/// <summary>
	/// Looks for the tab first by reference and then by Id; only when neither finds one is the
	/// argument added and its saved state applied. Example: the argument has Id "X", is not in
	/// Tabs, and another tab with Id "X" is; that existing tab is made visible and the argument is
	/// not added. IsContextualTab and IsMergedContextualTab are set on the argument before the
	/// lookup.
	/// </summary>
	[PublicApi]
	public void ShowContextualTab(RibbonTab tab, bool mergedTab, bool activate)
	{
		if (tab == null)
			throw new ArgumentNullException("tab");
			
		tab.IsContextualTab = true;
		tab.IsMergedContextualTab = mergedTab;
		RibbonTab existingTab = null;
		
		if (Tabs.Contains(tab))
		{
			existingTab = tab;
		}
		else if (!string.IsNullOrEmpty(tab.Id))
		{
			existingTab = FindTab(tab.Id);
		}
			
		if (existingTab == null)
		{
			Tabs.Add(tab);
			// The tab joins after the saved layout was applied, so its own saved node is looked up
			// and applied by cookie.
			ApplyState(tab);
			existingTab = tab;
		}

		existingTab.IsVisible = true;
		if (activate)
			existingTab.IsActive = true;
	}

	[PublicApi]
	public void HideContextualTab(RibbonTab tab)
	{
        tab.IsVisible = false;
	}
	
	/// <summary>
	/// Leaves an assigned theme alone. Otherwise it takes, in standard-then-custom order, the first
	/// theme no other contextual tab uses; failing that, the first theme used only by hidden
	/// contextual tabs; failing that, Green. Example: themes A and B, A on a visible contextual tab
	/// and B on a hidden one, gives B.
	/// </summary>
	internal void SetContextualTabTheme(RibbonTab contextualTab)
	{
		if (contextualTab.Theme != null)
			return;

		IEnumerable<TabTheme> themes = TabThemes.StandardThemes.Values;
		// When custom themes exist they are appended after the standard ones, so a free standard
		// theme is always preferred to a custom one.
		if (TabThemes.CustomThemes.Count > 0)
		{
			Collection<TabTheme> allThemes = new Collection<TabTheme>();
			foreach (TabTheme theme in TabThemes.StandardThemes.Values)
				allThemes.Add(theme);
				
			foreach (TabTheme theme in TabThemes.CustomThemes.Values)
				allThemes.Add(theme);
			
			themes = allThemes;
		}

		TabTheme themeToUse = null;
		foreach (TabTheme theme in themes)
		{
			bool isUsedByVisibleTab = false;
			bool isUsedByHiddenTab = false;
			foreach (RibbonTab tab in Tabs)
			{
				// Only other contextual tabs that carry this exact theme instance count as users
				// of it.
				if (!tab.IsContextualTab || object.ReferenceEquals(tab, contextualTab) || !object.ReferenceEquals(theme, tab.Theme))
					continue;
					
				if (tab.IsVisible)
					isUsedByVisibleTab = true;
				else
					isUsedByHiddenTab = true;
			}
			
			if (!isUsedByVisibleTab && !isUsedByHiddenTab)
			{
				contextualTab.Theme = theme;
				break;
			}
			
			if (!isUsedByVisibleTab)
			{
				
				if (isUsedByHiddenTab && themeToUse == null)
					themeToUse = theme;
			}
		}
		
		if (contextualTab.Theme == null)
			contextualTab.Theme = themeToUse;
			
		if (contextualTab.Theme == null)
			contextualTab.Theme = TabThemes.Green;
	}

	/// <summary>
	/// Returns the first tab whose Id equals id under ordinal, case-sensitive comparison, or null
	/// when none matches.
	/// </summary>
	[InternalUseOnly]
	public RibbonTab FindTab(string id)
	{
		if (id == null)
			throw new ArgumentNullException("id");
			
		foreach (RibbonTab tab in Tabs)
		{
			if (string.CompareOrdinal(tab.Id, id) == 0)
				return tab;
		}
		
		return null;
	}

	/// <summary>
	/// With searchActiveTabOnly true the search covers only the active tab and returns null when
	/// there is none; otherwise tabs are searched in collection order and the first match wins.
	/// </summary>
	[InternalUseOnly]
	public RibbonPanel FindPanel(string id, bool searchActiveTabOnly)
	{
		if (id == null)
			throw new ArgumentNullException("id");

		if (searchActiveTabOnly)
		{
			if (ActiveTab == null)
				return null;
				
			return ActiveTab.FindPanel(id);
		}

		foreach (RibbonTab tab in Tabs)
		{
			RibbonPanel panel = tab.FindPanel(id);
			if (panel != null)
				return panel;
		}
		
		return null;
	}

	[InternalUseOnly]
	public RibbonItem FindItem(string id, bool searchActiveTabOnly)
	{
		RibbonPanel parent;
		RibbonTab parentTab;
		
		return FindItem(id, searchActiveTabOnly, out parent, out parentTab);
	}

	/// <summary>
	/// Both out parameters are reset to null first, so they stay null whenever no item is found; on
	/// success parentTab is the tab searched and parentPanel comes from that tab's own FindItem.
	/// </summary>
	[InternalUseOnly]
	public RibbonItem FindItem(string id, bool searchActiveTabOnly, out RibbonPanel parentPanel, out RibbonTab parentTab)
	{
		if (id == null)
			throw new ArgumentNullException("id");
			
		parentPanel = null;
		parentTab = null;
		
		if (searchActiveTabOnly)
		{
			RibbonItem item = ActiveTab != null ? ActiveTab.FindItem(id, out parentPanel) : null;
			if (item != null)
				parentTab = ActiveTab;
				
			return item;
		}

		foreach (RibbonTab tab in Tabs)
		{
			RibbonItem item = tab.FindItem(id, out parentPanel);
			if (item != null)
			{
				parentTab = tab;
				return item;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Mirrors FindItem: the active tab only, or all tabs in order, with parentTab left null when
	/// no panel holding the item is found.
	/// </summary>
	[InternalUseOnly]
	public RibbonPanel FindParent(RibbonItem item, bool searchActiveTabOnly, out RibbonTab parentTab)
	{
		if (item == null)
			throw new ArgumentNullException("item");
			
		parentTab = null;
		
		if (searchActiveTabOnly)
		{
			RibbonPanel parent = ActiveTab != null ? ActiveTab.FindParent(item) : null;
			if (parent != null)
				parentTab = ActiveTab;
				
			return parent;
		}

		foreach (RibbonTab tab in Tabs)
		{
			RibbonPanel parent = tab.FindParent(item);
			if (parent != null)
			{
				parentTab = tab;
				return parent;
			}
		}
		
		return null;
	}
	
	#endregion

	#region Event Handlers

	/// <summary>
	/// The order matters: saved state may reorder tabs and change their active flags,
	/// InitializeActiveTab then picks a tab from those flags, ValidateActiveTab replaces it if it
	/// cannot be activated, and floating panels are built last because UpdateFloatingPanels does
	/// nothing until IsLoaded is true.
	/// </summary>
	void RibbonControl_Loaded(object sender, RoutedEventArgs e)
	{
		if (ComponentManager.Ribbon == null)
			ComponentManager.Ribbon = this;

		ApplyState();
		InitializeActiveTab();
		ValidateActiveTab();
		UpdateFloatingPanels();
		// These should be invoked last.

		// Note: This phase of Carnac support will microinstrument
		// ribbon creation time on startup.
		try
		{
			// Any exception thrown while reporting is caught and dropped, so reporting cannot
			// interrupt loading.
			if (ComponentManager.IsCIPEnabled)
			{
				MC3InstrumentRibbonLaunch();
			}
		}
		catch (Exception)
		{
		}
	}

	#region Carnac
	// CARNAC: Microinstrumentation for launch of the application
	private void GetPanelInfo (
		Collection<string> hiddenPanelNames,
		Collection<string> floatPanelInfo)
	{
		// Walks every panel of every tab; a panel that is both hidden and floating is listed in
		// both collections. Each floating entry combines group number, title and the initial X and
		// Y location.
		string groupStr;
		string xStr;
		string yStr;
		string floatPanelInf;

		foreach (RibbonTab tab in Tabs)
		{
			foreach (RibbonPanel panel in tab.Panels)
			{
				if (!panel.IsVisible)
				{ // hidden panel
					hiddenPanelNames.Add (panel.Source.Title);
				}
				if (panel.IsFloating)
				{ // float panel
					groupStr = panel.FloatingGroup.ToString();
					xStr = panel.InitialFloatingLocation.X.ToString();
					yStr = panel.InitialFloatingLocation.Y.ToString();
					floatPanelInf = "Float Panel Group "+groupStr+"  Name "+ panel.Source.Title+
							"  FloatingLocationX:"+xStr+"  FloatingLocationY:"+yStr;
					floatPanelInfo.Add (floatPanelInf);
				}
			}
		}
	}

	private void MC3InstrumentRibbonLaunch()
	{
		// Nothing is reported unless the reporting wrapper is both initialized and active. One
		// waypoint gets a ribbon state with seven attributes, then optional states for hidden and
		// floating panels.
		if (!MC3DotNetWrapper.mgMLStaticUtil.IsMC3Initialized()
			|| !MC3DotNetWrapper.mgMLFacade.IsMC3Active())
			return;

		// create a waypoint
		MC3DotNetWrapper.mgMLWaypoint mlws = 
			new MC3DotNetWrapper.mgMLWaypoint
				("COMMON.ADW.APPLAUNCH_RIBBON_CAPTURE");
		MC3DotNetWrapper.mgMLState mls = null;
		MC3DotNetWrapper.mgMLAttribute mla1 = null, mla2 = null, mla3 = null, 
			mla4 = null, mla5 = null, mla6 = null, mla7 = null;
		
		string autoHide = Enum.GetName(typeof(RibbonAutoHideMode), AutoHideMode);
		string ribbonOrient = Enum.GetName(typeof(Orientation), RibbonOrientation);
		string ribbonPos = Enum.GetName(typeof(RibbonDock), Dock);
		string showTitle = "";
		// The title attribute reflects the title setting of the current orientation only; the
		// other orientation's setting is ignored.
		if ((ShowPanelTitleInHorizontalRibbon && RibbonOrientation==Orientation.Horizontal) ||
			(ShowPanelTitleInVerticalRibbon && RibbonOrientation==Orientation.Vertical))
			showTitle = "Visible";
		else
			showTitle = "Hidden";

		mls = new MC3DotNetWrapper.mgMLState ("COMMON.ADW.RIBBON_STATE");
		mla1 = new MC3DotNetWrapper.mgMLAttribute ("COMMON.ADW.RIBBON_MODE", autoHide);
		mla2 = new MC3DotNetWrapper.mgMLAttribute ("COMMON.ADW.RIBBON_TRUNCATED", IsTruncated);
		mla3 = new MC3DotNetWrapper.mgMLAttribute ("COMMON.ADW.RIBBON_ORIENTATION", ribbonOrient);
		mla4 = new MC3DotNetWrapper.mgMLAttribute ("COMMON.ADW.RIBBON_POSITION", ribbonPos);
		mla5 = new MC3DotNetWrapper.mgMLAttribute ("COMMON.ADW.RIBBON_WIDTH", this.ActualWidth);
		mla6 = new MC3DotNetWrapper.mgMLAttribute ("COMMON.ADW.RIBBONPANEL_LABELS", showTitle);
		// The "F" format gives the full date and long time pattern of the current culture.
		string ts = string.Format ("{0:F}", DateTime.Now); 
		mla7 = new MC3DotNetWrapper.mgMLAttribute ("COMMON.ADW.LAUNCH_TIME", ts); 
		mls.AddAttribute (mla1);
		mls.AddAttribute (mla2);
		mls.AddAttribute (mla3);
		mls.AddAttribute (mla4);
		mls.AddAttribute (mla5);
		mls.AddAttribute (mla6);
		mls.AddAttribute (mla7);
		mlws.AddState(mls);

		// get panels information
		Collection<string> hiddenNameCollection = new Collection<string>();
		Collection<string> floatInfoCollection = new Collection<string>();
		GetPanelInfo (hiddenNameCollection, floatInfoCollection);

		// get hidden panel info
		if (hiddenNameCollection.Count > 0)
		{
			MC3DotNetWrapper.mgMLState mls1 = 
				new MC3DotNetWrapper.mgMLState ("COMMON.ADW.APPLAUNCH_RIBBONHIDDENPANEL_STATE");
			for (int i=0; i<hiddenNameCollection.Count; i++)
			{
				MC3DotNetWrapper.mgMLAttribute mla = 
					new MC3DotNetWrapper.mgMLAttribute (
						"COMMON.ADW.RIBBON_HIDDEN_PANELNAME", hiddenNameCollection[i]);
				mls1.AddAttribute (mla);
			}
			mlws.AddState(mls1);
		}
		// get float panel info
		if (floatInfoCollection.Count > 0)
		{
			MC3DotNetWrapper.mgMLState mls2 = 
				new MC3DotNetWrapper.mgMLState ("COMMON.ADW.APPLAUNCH_RIBBONFLOATPANEL_STATE");
			for (int i=0; i<floatInfoCollection.Count; i++)
			{
				MC3DotNetWrapper.mgMLAttribute mla = 
					new MC3DotNetWrapper.mgMLAttribute (
						"COMMON.ADW.RIBBON_FLOAT_PANELINFO", floatInfoCollection[i]);
				mls2.AddAttribute (mla);
			}
			mlws.AddState(mls2);
		}

		// send the waypoint to MC3
		MC3DotNetWrapper.mgMLFacade.WaypointReached(mlws);
	}
	#endregion

	/// <summary>
	/// Copies nothing before invoking; the event is raised with the property name given, which must
	/// match the public property for bindings to refresh.
	/// </summary>
	void NotifyPropertyChanged(string info)
	{
		if (PropertyChanged != null) 
			PropertyChanged.Invoke(this, new PropertyChangedEventArgs(info));
	}

	/// <summary>
	/// Floating frames are top-level windows that would outlive the control, so they are closed on
	/// unload, and the control gives up the main ribbon role if it held it.
	/// </summary>
	void RibbonControl_Unloaded(object sender, RoutedEventArgs e)
	{
        CloseFloatingPanels();
		if (IsMainRibbon)
			IsMainRibbon = false;
	}

	/// <summary>
	/// CurrentAutoHideMode and the two popup bar properties all depend on orientation, so they are
	/// announced again here. Switching to vertical also forces the quick access toolbar above the
	/// ribbon.
	/// </summary>
	void OnRibbonOrientationChanged(DependencyPropertyChangedEventArgs args)
	{
		if (object.Equals(args.NewValue, args.OldValue))
			return;
		
		RibbonPanelControl.SetPanelOrientation(this, RibbonOrientation);
		UpdateIsPanelTitleVisible();
		NotifyPropertyChanged("CurrentAutoHideMode");
		NotifyPropertyChanged("IsPopupPanelBarActive");
		NotifyPropertyChanged("PopupPanelBarStaysOpen");
		
		UpdateScrollViewerHeight();
		
		if (RibbonOrientation == Orientation.Vertical)
			ComponentManager.QuickAccessToolBarLocation = Autodesk.Windows.ToolBars.QuickAccessToolBarLocation.AboveRibbon;
	}
	
    /// <summary>
    /// In a horizontal ribbon in HidePanel mode titles are always shown, whatever
    /// ShowPanelTitleInHorizontalRibbon says; a vertical ribbon uses its own setting. Slide-outs
    /// are closed only on the horizontal path.
    /// </summary>
    void UpdateIsPanelTitleVisible()
    {
        if (RibbonOrientation == Orientation.Horizontal)
        {
			UnpinAndCloseSlideOut();
    		RibbonPanelControl.SetIsPanelTitleVisible(this, AutoHideMode == RibbonAutoHideMode.HidePanel ? true : ShowPanelTitleInHorizontalRibbon);
        }
        else
    		RibbonPanelControl.SetIsPanelTitleVisible(this, ShowPanelTitleInVerticalRibbon);
    }

    /// <summary>
    /// Equal old and new values return early, so setting the same mode again does not close
    /// slide-outs.
    /// </summary>
    void OnAutoHideModeChanged(DependencyPropertyChangedEventArgs args)
	{
		if (object.Equals(args.NewValue, args.OldValue))
			return;
			
		UnpinAndCloseSlideOut();
		// Example: the popup bar was marked open in HidePanelBar mode and the mode becomes None;
		// IsPopupPanelBarActive is now false (unless the ribbon is truncated), so the open flag is
		// cleared.
		if (IsPopupPanelBarOpenWhenHidePanelBar && !IsPopupPanelBarActive)
			IsPopupPanelBarOpenWhenHidePanelBar = false;
            
        UpdateIsPanelTitleVisible();
		NotifyPropertyChanged("CurrentAutoHideMode");
		NotifyPropertyChanged("IsPopupPanelBarActive");
		NotifyPropertyChanged("PopupPanelBarStaysOpen");
	}
	
	/// <summary>
	/// Maps the dock side onto layout: Top and Bottom give horizontal with titles at the bottom;
	/// Left and Floating give vertical with tabs on the left and titles on the right; Right gives
	/// vertical with tabs on the right and titles on the left. Top and Bottom leave the vertical
	/// tab bar setting as it was.
	/// </summary>
	void OnDockChanged(DependencyPropertyChangedEventArgs args)
	{
		RibbonUtil.UnreferencedParameter(args);

		UnpinAndCloseSlideOut();

		PanelTitleBarDock panelTitleBarDock = PanelTitleBarDock.Bottom;
		switch (Dock)
		{
			case RibbonDock.Top:
				// Assigning RibbonOrientation runs OnRibbonOrientationChanged when the value
				// really changes, which updates panel orientation, titles and the scroll height.
				RibbonOrientation = Orientation.Horizontal;
				panelTitleBarDock = PanelTitleBarDock.Bottom;
				break;
			case RibbonDock.Bottom:
				RibbonOrientation = Orientation.Horizontal;
				panelTitleBarDock = PanelTitleBarDock.Bottom;
				break;
			case RibbonDock.Left:
				RibbonOrientation = Orientation.Vertical;
				TabBarDockInVerticalOrientation = RibbonTabBarDock.Left;
				panelTitleBarDock = PanelTitleBarDock.Right;
				break;
			case RibbonDock.Right:
				RibbonOrientation = Orientation.Vertical;
				TabBarDockInVerticalOrientation = RibbonTabBarDock.Right;
				panelTitleBarDock = PanelTitleBarDock.Left;
				break;
			case RibbonDock.Floating:
				RibbonOrientation = Orientation.Vertical;
				TabBarDockInVerticalOrientation = RibbonTabBarDock.Left;
				panelTitleBarDock = PanelTitleBarDock.Right;
				break;
		}
		
		RibbonPanelControl.SetPanelTitleBarDock(this, panelTitleBarDock);
	}
	
	/// <summary>
	/// The return-to-ribbon button is hidden on every current floating frame while the
	/// LockFloatingPanels flag is set and shown otherwise; other lock flags do not affect it.
	/// </summary>
	void OnLockModeChanged(DependencyPropertyChangedEventArgs args)
	{
		foreach (RibbonPanelFrame panelFrame in mFloatingPanelFrames)
		{
			panelFrame.IsReturnToRibbonButtonVisible = !((LockMode & RibbonLockModes.LockFloatingPanels) == RibbonLockModes.LockFloatingPanels);
		}
	}

	/// <summary>
	/// Example: a vertical ribbon whose host is 800 high, with a 30 high tab bar docked on top,
	/// gets 770. If the result is not positive the previous value is kept; a horizontal ribbon
	/// always gets NaN.
	/// </summary>
	void UpdateScrollViewerHeight()
	{
		if (RibbonOrientation == Orientation.Vertical)
		{
			double height = mHostWindowSize.Height;
			if (mTabBar != null && TabBarDockInVerticalOrientation == RibbonTabBarDock.Top)
			{
				height -= mTabBar.ActualHeight;
			}
			
			if (height > 0)
			{
				ScrollViewerHeight = height;
				return;
			}
		}
		else
		{
			ScrollViewerHeight = double.NaN;
		}
	}

	internal void ShowFloatingPanels()
	{
		ShowFloatingPanels(true);
	}

	/// <summary>
	/// Showing does nothing while the ribbon itself is hidden. Hiding only touches frames whose
	/// window handle exists, so frames never shown are not given a Visibility before they have a
	/// window.
	/// </summary>
	void ShowFloatingPanels(bool bShow)
	{
		if (bShow && !IsVisible)
			return;
			
		foreach (RibbonPanelFrame panelFrame in mFloatingPanelFrames)
		{
			if (bShow)
			{
				panelFrame.ShowWindow();
			}
			else
			{
				WindowInteropHelper wih = new WindowInteropHelper(panelFrame);
				if (wih.Handle != IntPtr.Zero)
					panelFrame.Visibility = Visibility.Hidden;
			}
		}
	}

	void CloseFloatingPanels()
	{
		CloseFloatingPanels(false);
	}

	/// <summary>
	/// Merged contextual panels are displayed alongside the active tab's panels, so their
	/// slide-outs are closed as well as the active tab's.
	/// </summary>
	internal void UnpinAndCloseSlideOut()
	{
		if (ActiveTab != null)
			ActiveTab.UnpinAndCloseSlideOut();
			
		foreach (RibbonPanel panel in MergedContextualPanels)
		{
			panel.UnpinAndCloseSlideOut();
		}
	}

	/// <summary>
	/// Each closed frame leaves mFloatingPanelFrames, either through the Closed handler or the
	/// explicit Remove, so the index is stepped back to visit the frame that moves into slot i.
	/// With bEmptyOnesOnly, frames holding at least one panel are kept.
	/// </summary>
	void CloseFloatingPanels(bool bEmptyOnesOnly)
	{
		for (int i = 0; i < mFloatingPanelFrames.Count; i++)
		{
			RibbonPanelFrame panelFrame = mFloatingPanelFrames[i];
			if (bEmptyOnesOnly && panelFrame.Panels.Count >= 1)
				continue;

			WindowInteropHelper wih = new WindowInteropHelper(panelFrame);
			// Frames with a window are hidden before Close; the IndexOf check then avoids removing
			// a frame the Closed handler has already taken out.
			if (wih.Handle != IntPtr.Zero)
				panelFrame.Visibility = Visibility.Hidden;
				
			panelFrame.Close();

			if (mFloatingPanelFrames.IndexOf(panelFrame) >= 0)
				mFloatingPanelFrames.Remove(panelFrame);

			--i;
		}
	}

	/// <summary>
	/// Does nothing before load, while updates are suspended, or when it is already running; the
	/// last guard stops the collection changes it makes from starting a second nested rebuild.
	/// </summary>
	internal void UpdateFloatingPanels()
	{
		if (!IsLoaded || mnSuspendPanelUpdate > 0 || mbUpdatingFloatingPanels)
			return;
		if (mFloatingPanels == null)
			throw new ArgumentNullException ("mFloatingPanels cannot be null. Unexpected.");
		if (mFloatingPanelFrames == null)
			throw new ArgumentNullException ("mFloatingPanelFrames cannot be null. Unexpected.");

		mbUpdatingFloatingPanels = true;
		
		// Collect floating panels from the tab strip.
		RibbonPanelCollection panels = new RibbonPanelCollection();
		foreach (RibbonTab tab in Tabs)
		{
			foreach (RibbonPanel panel in tab.Panels)
			{
				// Contextual panels are never kept floating: their floating flag is cleared before
				// the visible floating panels are collected.
				if (panel.IsFloating && panel.IsContextualPanel)
				{
					panel.IsFloating = false;
				}
				if (panel.IsVisible && panel.IsFloating)
				{
					panels.Add (panel);
				}
			}
		}

		// Make remove and add lists.
		//
		for (int i = 0; i < mFloatingPanels.Count; i++)
		{
			RibbonPanel panel = mFloatingPanels[i];
			if (panels.IndexOf(panel) < 0)
			{
				// Stepping i back after RemoveAt makes the loop look again at the panel that moved
				// into this index.
				mFloatingPanels.RemoveAt (i--); // do not add to list if it's going to be removed.
			}
		}
		
		for (int i = 0; i < panels.Count; i++)
		{
			RibbonPanel panel = panels[i];
			if (mFloatingPanels.IndexOf(panel) < 0) //     --> add to list if not already in it.
			{
				mFloatingPanels.Add (panel);
			}
		}

		// Remove from frame and add to frame lists.
		//
		foreach (RibbonPanelFrame panelFrame in mFloatingPanelFrames)
		{
			// Panels that are no longer floating and visible are taken out of their frames; a
			// frame left empty is closed by CloseFloatingPanels(true) at the end.
			for (int i = 0; i < panelFrame.Panels.Count; i++)
			{
				RibbonPanel panel = panelFrame.Panels[i];
				if (panels.IndexOf (panel) < 0)
				{
					panelFrame.Panels.RemoveAt (i--); // If not in panels list (has become not visible, or doc-ed)
					// Panel frame could become empty and removed if now empty in next loop over frames below.
				}
			}
		}

		// Get top most parent of RibbonControl on the host so we can make
		// floating panel frames owned by it. This is to prevent zorder issues indexing.
		IntPtr hwndOwner = HostWindowHandle;
		// Climbs the native parent chain to the top-level window; GetParent returns zero once
		// there is no parent, which ends the loop.
		if (hwndOwner != IntPtr.Zero)
		{
			
			for (;;)
			{
				IntPtr hwndTestOwner = NativeMethods.GetParent (hwndOwner);
				if (hwndTestOwner == IntPtr.Zero)
					break;

				hwndOwner = hwndTestOwner;
			}
		}

		// A frame whose content has hosted native or Windows Forms items needs AllowsTransparency
		// false, and one without them needs true. On a mismatch each panel's position, orientation
		// and order are saved, the frame is emptied and its group set to -1, so the loop below
		// places those panels in a new frame and the empty one is closed at the end.
		foreach (RibbonPanelFrame panelFrame in mFloatingPanelFrames)
		{
			// Frames already closing are skipped so they are not changed while shutting down.
			if (panelFrame.IsClosing)
				continue;

			// Check if a RibbonPanelFrame has AllowsTransparency set... use native RibbonPanelFrame if has HwndSource child
			bool containsHwnds = false;
			foreach (RibbonPanel panel in panelFrame.Panels)
			{
				if (panel.Source != null && panel.Source.HasHwndOrWinFormItem())
				{
					containsHwnds = true;
					break;
				}
			}
			
			if (containsHwnds != (panelFrame.AllowsTransparency == false))
			{
				// Delete floating window, recreate another appropriate type
				// Update SinglePanel state first
				int iPanelCount = 0;
				foreach (RibbonPanel panel in panelFrame.Panels)
				{
					panel.InitialFloatingLocation = new Point(panelFrame.Left, panelFrame.Top);
					panel.FloatingOrientation = panelFrame.Orientation;
					panel.FloatingOrder = iPanelCount+1;
					iPanelCount++;
				}
				
				
				panelFrame.Panels.Clear();
				panelFrame.FloatingGroup = -1;
				
				// the new panel frames will be added just below...
				// Note that closed windows will be cleaned at the end of 
				// this method.
			}
		}
		
		// Each floating panel is placed in the frame for its floating group: it is taken out of a
		// frame whose group no longer matches, inserted into a frame with a matching group, or
		// given a new frame.
		foreach (RibbonPanel panel in panels)
		{
			// So Remove and addition of panel to panelFrame.Panels will
			// always be done in panel's float order position.
			
			RibbonPanelFrame floatingPanelFrame = null;
			foreach (RibbonPanelFrame thisFrame in mFloatingPanelFrames)
			{
				if (thisFrame.Panels.IndexOf(panel) >= 0)
				{
					floatingPanelFrame = thisFrame;
					if (!panel.IsFloating || panel.FloatingGroup != floatingPanelFrame.FloatingGroup)
					{
						// Update for save/load later
						if (!panel.IsFloating)
						{
							panel.InitialFloatingLocation = new Point(floatingPanelFrame.Left, floatingPanelFrame.Top);
							panel.FloatingOrientation = floatingPanelFrame.Orientation;
						}
						
						floatingPanelFrame.Panels.Remove(panel);
					}
				}
			}

			// Look for floating panel frame with same floating group.
			//
			bool bUsesExistingFloatingFrame = true;
			// Inside a frame with the same group, the panel goes before the first panel with a
			// higher FloatingOrder. Example: frame orders [1, 3] and a panel with order 2 gives
			// index 1; if no higher order exists it is appended.
			foreach (RibbonPanelFrame panelFrame in mFloatingPanelFrames)
			{
				if (panel.FloatingGroup == panelFrame.FloatingGroup)
				{
					if (panelFrame.Panels.IndexOf (panel) < 0)
					{
						// Write where order as in float order array.
						int iAt = -1;
						for (int idx = 0; idx < panelFrame.Panels.Count; idx++)
						{
							RibbonPanel panel2 = panelFrame.Panels[idx];
							// Note - add before float order. But if newly floating panel, it will not
							// have a float order.
							
							// Insert in panel here, doesn't matter how it was stored, since written in
							// complete order when doc-ed. 
							if (panel.FloatingOrder < panel2.FloatingOrder)
							{
								iAt = idx;
								break;
							}
						}
						if (iAt >= 0)
							panelFrame.Panels.Insert (iAt, panel);
						else
							panelFrame.Panels.Add (panel);
					}
					// Cleared once a frame with the panel's group is found; while it is still
					// true, a new frame is created below.
					bUsesExistingFloatingFrame = false;
					break;
				}
			}
				
			// Create and use new panel frame.
			//
			if (bUsesExistingFloatingFrame)
			{
				RibbonPanelFrame panelFrame = CreatePanelFrame (panel);
				if (panelFrame != null)
				{
					// A new frame's content gets the current item text and item size settings,
					// because the setters of those properties only reached frames that existed
					// when they ran.
					if (IsItemTextVisible == false)
					{
						RibbonItemStyle.SetIsItemTextVisible(panelFrame.Content as FrameworkElement, new bool?(false));
					}
					
					if (ShowItemsInStandardSize)
					{
						RibbonItemStyle.SetItemSize(panelFrame.Content as FrameworkElement, new RibbonItemSize?(RibbonItemSize.Standard));
					}
					
					mFloatingPanelFrames.Add (panelFrame);
					if (hwndOwner != IntPtr.Zero)
					{
						WindowInteropHelper wih= new WindowInteropHelper (panelFrame);
						// Setting the native owner to the top-level host window keeps the frame
						// above that window in z-order and ties the frame to it.
						wih.Owner = hwndOwner; // So Microsoft.WindowsForms.Menu can have their way with z-order.
					}
				}
			}
		}
		
        // Save floating order from 1 on each frame
        foreach (RibbonPanelFrame panelFrame in mFloatingPanelFrames)
        {
            // Renumbers each frame's panels from 1 in their display order. Example: orders 2, 5
            // and 9 become 1, 2 and 3, so the saved order stays compact.
            for (int i = 0; i < panelFrame.Panels.Count; i++)
            {
                RibbonPanel panel = panelFrame.Panels[i];
                panel.FloatingOrder = i + 1;
            }
        }
		// Closes the frames left empty by the steps above, then shows the remaining frames if the
		// ribbon is visible.
		CloseFloatingPanels(true); // Closes empty floating panel frames
		ShowFloatingPanels();
		
		mbUpdatingFloatingPanels = false;
	}
	
	/// <summary>
	/// Suspend and resume calls nest. Example: after two SuspendPanelUpdate calls, the first
	/// ResumePanelUpdate(true) brings the counter to 1 and the update returns early; only the
	/// second actually rebuilds.
	/// </summary>
	internal bool IsPanelUpdateSuspended { get { return ( mnSuspendPanelUpdate > 0 ); } }
	internal void SuspendPanelUpdate()
	{
		++mnSuspendPanelUpdate;
	}
	
	internal void ResumePanelUpdate(bool bUpdateNow)
	{
		--mnSuspendPanelUpdate;
		if (bUpdateNow)
			UpdateFloatingPanels();
	}
	
	/// <summary>
	/// The new frame takes its tab, group, orientation and position from the panel's saved floating
	/// values and starts with that single panel.
	/// </summary>
	Autodesk.Private.Windows.RibbonPanelFrame CreatePanelFrame (RibbonPanel panel)
	{
		Autodesk.Private.Windows.RibbonPanelFrame panelFrame = new Autodesk.Private.Windows.RibbonPanelFrame();
		panelFrame.Tab = panel.Tab;
		panelFrame.FloatingGroup = panel.FloatingGroup;
		panelFrame.Orientation = panel.FloatingOrientation;
		panelFrame.Left = panel.InitialFloatingLocation.X;
		panelFrame.Top = panel.InitialFloatingLocation.Y;
		panelFrame.Panels.Add(panel);

		// The frame is a separate window outside this control's element tree, so the inherited
		// parent ribbon value is set on it directly.
		RibbonControl.SetParentRibbonControl(panelFrame, this);

		panelFrame.Closed += new EventHandler(FloatingPanelFrame_Closed);
		
		return panelFrame;       
	}

	/// <summary>
	/// Removes the closed frame from the tracked list and unhooks the handler, so a frame closed by
	/// the user is dropped without a rebuild.
	/// </summary>
	void FloatingPanelFrame_Closed(object sender, EventArgs e)
	{
		RibbonPanelFrame panelFrame = sender as RibbonPanelFrame;
		if (panelFrame == null)
			return;

		mFloatingPanelFrames.Remove(panelFrame);
		panelFrame.Closed -= new EventHandler(FloatingPanelFrame_Closed);
	}

	/// <summary>
	/// Returns the smallest positive group number no panel in any tab uses. Example: groups {1, 2,
	/// 4} in use gives 3. It returns 0 only if every positive int is taken.
	/// </summary>
	internal int GetNewFloatingGroup()
	{

		// Search for an unused floating group number.
		for (int i = 1; i < Int32.MaxValue; i++)
		{
			bool isUsed = false;

			foreach (RibbonTab tab in Tabs)
			{
				foreach (RibbonPanel panel in tab.Panels)
				{
					if (panel.FloatingGroup == i)
					{
						isUsed = true;
						break;
					}
				}
				if (isUsed)
					break;
			}

			if (!isUsed)
			{
				return i;
			}
		}

		// No unused floating panel group numbers found.
		return 0;
	}
	
	/// <summary>
	/// Contextual tabs do not count. Example: Tabs holding only two contextual tabs sets IsEmpty to
	/// true, and adding one standard tab makes it false.
	/// </summary>
	void UpdateIsEmpty()
	{
		bool emptyFlag = true;
		foreach (RibbonTab tab in Tabs)
		{
			if (tab.IsContextualTab == false)
			{
				emptyFlag = false;
				break;
			}
		}
        IsEmpty = emptyFlag;
	}

	/// <summary>
	/// The two filters are exact complements: any item, including one that is not a RibbonTab, is
	/// in MainTabs unless MergedContextualTabsFilter accepts it.
	/// </summary>
	bool MainTabsFilter(object obj)
	{
		return (MergedContextualTabsFilter(obj) == false);
	}

	bool MergedContextualTabsFilter(object obj)
	{
		RibbonTab tab = obj as RibbonTab;

		if (tab == null)
			return false;

		return (tab.IsContextualTab && tab.IsMergedContextualTab);
	}

	/// <summary>
	/// The first tab that is both active and visible wins, and every later tab has its internal
	/// active flag cleared. When no tab qualifies, the first visible tab is chosen, and null when
	/// none is visible.
	/// </summary>
	void InitializeActiveTab()
	{
		RibbonTab activeTab = null;
		RibbonTab firstVisibleTab = null;

		// First check for active and visible tabs.
		foreach (RibbonTab tab in Tabs)
		{
			if (activeTab != null)
			{
				tab.IsActiveInternal = false;
				continue;
			}
			
			if (tab.IsActive && tab.IsVisible)
			{
				activeTab = tab;
			}
			else if (firstVisibleTab == null && tab.IsVisible)
			{
				firstVisibleTab = tab;
			}
		}

		ActiveTab = activeTab != null ? activeTab : firstVisibleTab;
	}

	void ValidateActiveTab()
	{
		ActiveTab = ValidateActiveTab (ActiveTab, null);
	}
	
	/// <summary>
	/// Keeps the candidate if it is in MainTabs and can be activated. Otherwise it searches forward
	/// and then backward from the candidate's position (or from lastActiveTab's), then tries
	/// lastActiveTab, then gives null. With neither as an anchor, the first tab that can be
	/// activated wins. Example: [A, B, C] with candidate B inactivatable and C activatable gives C.
	/// </summary>
	RibbonTab ValidateActiveTab(RibbonTab newActiveTab, RibbonTab lastActiveTab)
	{
		if (newActiveTab != null && MainTabs.Contains(newActiveTab) && newActiveTab.CanActivate)
			return newActiveTab;

		// The fallback search runs over a copy of all of Tabs, not only MainTabs.
		RibbonTabCollection otherTabs = new RibbonTabCollection();
		foreach (RibbonTab otherTab in Tabs)
		{
			otherTabs.Add(otherTab);
		}

		if (newActiveTab != null || lastActiveTab != null)
		{
			int index = -1;

			if (newActiveTab != null)
				index = otherTabs.IndexOf(newActiveTab);

			if (index < 0 && lastActiveTab != null)
				index = otherTabs.IndexOf(lastActiveTab);

			if (index >= 0)
			{
				for (int i = index + 1; i < otherTabs.Count; i++)
				{
					RibbonTab tab = otherTabs[i];
					if (tab.CanActivate)
						return tab;
				}

				for (int i = index - 1; i >= 0; i--)
				{
					RibbonTab tab = otherTabs[i];
					if (tab.CanActivate)
						return tab;
				}
				
				if (lastActiveTab != null && lastActiveTab.CanActivate)
					return lastActiveTab;
				
				return null;
			}
		}

		for (int i = 0; i < otherTabs.Count; i++)
		{
			RibbonTab tab = otherTabs[i];
			if (tab.CanActivate)
				return tab;
		}

		return null;
	}
	
	/// <summary>
	/// After flipping the old and new tabs, every tab's flag is set so only the new active tab is
	/// marked. If the new tab is null, a replacement is chosen next to the old one; assigning
	/// ActiveTab runs OnActiveTabChanged again for that replacement.
	/// </summary>
	void UpdateIsActiveFlag(RibbonTab oldActiveTab, RibbonTab newActiveTab)
	{
		if (!object.ReferenceEquals(oldActiveTab, newActiveTab))
		{
			if (oldActiveTab != null)
				oldActiveTab.IsActiveInternal = false;
     
			if (newActiveTab != null)
				newActiveTab.IsActiveInternal = true;
		}

		foreach (RibbonTab tab in Tabs)
		{
			tab.IsActiveInternal = (tab == newActiveTab);
		}
		
		if (newActiveTab == null)
			ActiveTab = ValidateActiveTab(null, oldActiveTab);
	}

    void OnActiveTabChanged(DependencyPropertyChangedEventArgs args)
    {
        // A reference comparison: assigning the same tab again does not deactivate and reactivate
        // it.
        if (args.OldValue == args.NewValue)
            return;
            
        RibbonTab fromTab = args.OldValue as RibbonTab;
        RibbonTab toTab = args.NewValue as RibbonTab;
        SwitchTab (fromTab, toTab);
    }

    /// <summary>
    /// The old tab is deactivated before the flags move and the new one is activated after, so the
    /// two tabs are never active at the same time.
    /// </summary>
    void SwitchTab (RibbonTab fromTab, RibbonTab toTab)
    {
	    if (fromTab != null)
	    {
	        fromTab.Deactivate();
	    }
	    UpdateIsActiveFlag(fromTab, toTab);
	    if (toTab != null)
	    {
	        toTab.Activate();
	    }
	    
		UpdateScrollViewerHeight();
    
    }

	/// <summary>
	/// A Reset change carries no OldItems, so the ribbon's own event args subclass supplies the
	/// removed tabs in ResetItems and they are still detached. Added tabs are attached to this
	/// ribbon, and visible contextual ones are prepared for display.
	/// </summary>
	void Tabs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
    	IList oldItems = e.OldItems;
    	RibbonNotifyCollectionChangedEventArgs rbe = e as RibbonNotifyCollectionChangedEventArgs; // Also handle reset, a mistake in WPF to not use e.OldItems.
    	if (oldItems == null && rbe != null)
    		oldItems = rbe.ResetItems;
    		
		if (oldItems != null)
		{
			foreach (RibbonTab tab in oldItems)
			{
				tab.RibbonControl = null;
			}
		}

		if (e.NewItems != null)
		{
			foreach (RibbonTab tab in e.NewItems)
			{
				tab.RibbonControl = this;
				if (tab.IsContextualTab && tab.IsVisible)
					tab.PrepareTabAsMainOrContextualTab();
			}
		}

		// The active tab is not checked again before load or while a panel drag is in progress.
		if (IsLoaded && !Autodesk.Private.Windows.DragDropManager.PanelDragDropState.IsDragging)
			ValidateActiveTab();
			
		UpdateIsEmpty();
        UpdateFloatingPanels();
	}

	void DeleteStandardTabs()
	{
		RibbonTabCollection tabs = Tabs;
		RibbonTabCollection newTabs = new RibbonTabCollection();
		foreach (RibbonTab tab in tabs)
		{
            if (tab.IsContextualTab)
            {
                // Contextual tabs are 'standard' but save them.
                newTabs.Add(tab);
            }
		}
        tabs.Clear();
        Tabs = newTabs;
	}
	#endregion
	
	#region Public and Internal Properties

	/// <summary>
	/// The setter is private; OnDockChanged is the only place shown that changes the orientation.
	/// </summary>
	[DefaultValue(Orientation.Horizontal)]
    [PrivateUseOnly]
	public Orientation RibbonOrientation
    {
    	get { return (Orientation)GetValue(RibbonOrientationProperty); }
    	private set { SetValue(RibbonOrientationProperty, value); }
    }

	[PublicApi]
	[DefaultValue(RibbonAutoHideMode.None)]
	public RibbonAutoHideMode AutoHideMode 
	{ 
		get { return (RibbonAutoHideMode)GetValue(AutoHideModeProperty); }
		set { SetValue(AutoHideModeProperty, value); }
	}

	/// <summary>
	/// Turning truncation on cancels key tips; any real change closes slide-outs, and the popup bar
	/// properties derived from it are announced.
	/// </summary>
	[DefaultValue(false)]
	[InternalUseOnly]
	public bool IsTruncated
	{
		get { return mbIsTruncated; }
		set
		{
			if (mbIsTruncated == value)
				return;

			if (value && ComponentManager.AreKeyTipsActive)
				ComponentManager.AreKeyTipsActive = false;
				
			UnpinAndCloseSlideOut();
			mbIsTruncated = value;
			NotifyPropertyChanged("IsTruncated");
			NotifyPropertyChanged("IsPopupPanelBarActive");
			NotifyPropertyChanged("PopupPanelBarStaysOpen");
		}
	}
	

	/// <summary>
	/// A vertical ribbon always reports None, whatever AutoHideMode holds.
	/// </summary>
	[PrivateUseOnly]
	public RibbonAutoHideMode CurrentAutoHideMode
	{
		get
		{
			if (RibbonOrientation != Orientation.Horizontal)
				return RibbonAutoHideMode.None;
			
			return AutoHideMode;
		}
	}
	
	/// <summary>
	/// Example for a horizontal ribbon: mode HidePanelBar gives true; mode None with truncation
	/// gives true; mode None without truncation gives false. A vertical ribbon always gives false.
	/// </summary>
	[PrivateUseOnly]
	public bool IsPopupPanelBarActive
	{
		get
		{
			if (RibbonOrientation != Orientation.Horizontal)
				return false;
				
			return (CurrentAutoHideMode == RibbonAutoHideMode.HidePanelBar || IsTruncated);
		}
	}

	[PrivateUseOnly]
	public bool IsPopupPanelBarOpenWhenHidePanelBar
	{
		get { return (bool)GetValue(IsPopupPanelBarOpenWhenHidePanelBarProperty); }
		set { SetValue(IsPopupPanelBarOpenWhenHidePanelBarProperty, value); }
	}
	
	/// <summary>
	/// True only in a horizontal, truncated ribbon whose mode is not HidePanelBar, so with
	/// HidePanelBar the popup bar is active but does not stay open.
	/// </summary>
	[PrivateUseOnly]
	public bool PopupPanelBarStaysOpen
	{
		get
		{
			if (RibbonOrientation != Orientation.Horizontal)
				return false;
				
			return (CurrentAutoHideMode != RibbonAutoHideMode.HidePanelBar && IsTruncated);
		}
	}

	[DefaultValue(RibbonDock.Top)]
	[InternalUseOnly]
    public RibbonDock Dock
	{
    	get { return (RibbonDock)GetValue(DockProperty); }
    	set { SetValue(DockProperty, value); }
    }

	[InternalUseOnly]
	[DefaultValue(true)]
    public bool ShowPanelTitleInHorizontalRibbon 
    {
        get { return (bool) GetValue(ShowPanelTitleInHorizontalRibbonProperty); }
        set { SetValue(ShowPanelTitleInHorizontalRibbonProperty, value); }
    }
    
	[InternalUseOnly]
	[DefaultValue(false)]
    public bool ShowPanelTitleInVerticalRibbon 
    {
        get { return (bool) GetValue(ShowPanelTitleInVerticalRibbonProperty); }
        set { SetValue(ShowPanelTitleInVerticalRibbonProperty, value); }
    }
    
	[InternalUseOnly]
	[DefaultValue(false)]
	public bool OffsetTabs 
	{
        get { return (bool) GetValue(OffsetTabsProperty); }
        set { SetValue(OffsetTabsProperty, value); }
	}
	
	[InternalUseOnly]
    [DefaultValue(RibbonLockModes.None)]
    public RibbonLockModes LockMode
    {
    	get { return (RibbonLockModes)GetValue(LockModeProperty); }
    	set { SetValue(LockModeProperty, value); }
    }
    
	[PrivateUseOnly]
	public object EmptyRibbonBanner
	{
    	get { return GetValue(EmptyRibbonBannerProperty); }
    	private set { SetValue(EmptyRibbonBannerProperty, value); }
    }
    
	[PrivateUseOnly]
	public RibbonDragDropOptions DragDropOption
	{
    	get { return (RibbonDragDropOptions)GetValue(DragDropOptionProperty); }
    	set { SetValue(DragDropOptionProperty, value); }
    }

    internal bool IsEmpty
    {
    	get { return (bool)GetValue(IsEmptyProperty); }
    	private set { SetValue(IsEmptyProperty, value); }
    }
	
	internal double ScrollViewerHeight
	{
		get { return (double)GetValue(ScrollViewerHeightProperty); }
		private set { SetValue(ScrollViewerHeightProperty, value); }
	}
	
	internal double PanelBarOffset
	{
		get { return (double)GetValue(PanelBarOffsetProperty); }
		private set { SetValue(PanelBarOffsetProperty, value); }
	}
	
	/// <summary>
	/// Walks the logical Parent chain for a Window once and caches the answer; later reads return
	/// the cached value even if the control is moved to another host.
	/// </summary>
	internal bool IsHostedInWPFWindow
	{
		get
		{
			if (mbIsHostedInWPFWindow == null)
			{
				Window parentWindow = null;
				FrameworkElement parent = Parent as FrameworkElement;
				while (parent != null)
				{
					parentWindow = parent as Window;
					if (parentWindow != null)
						break;
						
					parent = parent.Parent as FrameworkElement;
				}
				
				mbIsHostedInWPFWindow = parentWindow != null;
			}
			
			return mbIsHostedInWPFWindow.Value;
		}
	}
	
	[InternalUseOnly]
	[DefaultValue(0.0)]
	public double PanelBarMinHeight
	{
		get { return (double)GetValue(PanelBarMinHeightProperty); }
		set { SetValue(PanelBarMinHeightProperty, value); }
	}

	[PrivateUseOnly]
	public RibbonTabBarDock TabBarDockInVerticalOrientation
	{
		get { return (RibbonTabBarDock)GetValue(TabBarDockInVerticalOrientationProperty); }
		set { SetValue(TabBarDockInVerticalOrientationProperty, value); }
	}

	[PublicApi]
	public RibbonTabCollection Tabs 
	{
		get { return (RibbonTabCollection)GetValue(TabsProperty); }
		private set { SetValue(TabsProperty, value); }
	}

	[PublicApi]
	public ReadOnlyCollection<RibbonPanel> FloatingPanels
	{
		get { return mFloatingPanelsReadOnly; }
	}

	internal ICollectionView MainTabs 
	{
		get { return (ICollectionView)GetValue(MainTabsProperty); }
		private set { SetValue(MainTabsProperty, value); }
	}

	internal ICollectionView MergedContextualTabs 
	{
		get { return (ICollectionView)GetValue(MergedContextualTabsProperty); }
		private set { SetValue(MergedContextualTabsProperty, value); }
	}

	internal RibbonPanelCollection MergedContextualPanels
	{
		get { return mMergedContextualPanels; }
	}

	/// <summary>
	/// Rebuilds the list from scratch with the panels of visible merged contextual tabs, in the
	/// view's tab order; hidden tabs contribute nothing.
	/// </summary>
	internal void UpdateMergedContextualPanels()
	{
		mMergedContextualPanels.Clear();
		
		foreach (RibbonTab tab in MergedContextualTabs)
		{
			if (!tab.IsVisible)
				continue;
				
			foreach (RibbonPanel panel in tab.Panels)
			{
				mMergedContextualPanels.Add(panel);
			}
		}
	}

	/// <summary>
	/// The view filter does not look at IsVisible, so each merged contextual tab is watched through
	/// PropertyChanged and the panel list is rebuilt when its visibility changes.
	/// </summary>
	void MergedContextualTabs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		if (e.OldItems != null)
		{
			foreach (RibbonTab tab in e.OldItems)
			{
				tab.PropertyChanged -= new PropertyChangedEventHandler(Tab_PropertyChanged);
			}
		}
		
		if (e.NewItems != null)
		{
			foreach (RibbonTab tab in e.NewItems)
			{
				tab.PropertyChanged += new PropertyChangedEventHandler(Tab_PropertyChanged);
			}
		}
		
		UpdateMergedContextualPanels();
	}
	
	void Tab_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "IsVisible")
		{
			UpdateMergedContextualPanels();
		}
	}
	
	[PublicApi]
	[DefaultValue(null)]
    public RibbonTab ActiveTab
	{
    	get { return (RibbonTab)GetValue(ActiveTabProperty); }
    	set { SetValue(ActiveTabProperty, value); }
    }

	/// <summary>
	/// Zero until the control is shown inside an HwndSource, such as a WPF window or an HwndSource
	/// used to host WPF content in another window.
	/// </summary>
	internal IntPtr HostWindowHandle 
	{ 
		get
		{
			HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
			if (hwndSource != null)
				return hwndSource.Handle;
			else
				return IntPtr.Zero;
		}
	}
	
	[InternalUseOnly]
	public static Popup ClosingPopup { get; internal set; }

	[InternalUseOnly]
	[DefaultValue(null)]
	public IRibbonControlHostWindow HostWindow
	{
		get { return mHostWindow; }
		// Subscribes to the new host's move and size events, which close slide-outs and refresh
		// the panel bar offset and the scroll height.
		set
		{
			if (mHostWindow != null)
			{
				mHostWindow.Moved -= HostWindow_Moved;
				mHostWindow.HostSizeChanged -= HostWindow_HostSizeChanged;
			}

			mHostWindow = value;

			if (mHostWindow != null)
			{
				mHostWindow.Moved += HostWindow_Moved;
				mHostWindow.HostSizeChanged += HostWindow_HostSizeChanged;
			}
		}
	}

	[InternalUseOnly]
	[DefaultValue(false)]
	public bool IsMainRibbon
	{
		// Reads true only while ComponentManager.Ribbon is this very instance. Setting false
		// clears the registration only if this instance holds it; the property change is announced
		// every time.
		get { return object.ReferenceEquals(ComponentManager.Ribbon, this); }
		set
		{
			if (value)
			{
				ComponentManager.Ribbon = this;
			}
			else if (object.ReferenceEquals(ComponentManager.Ribbon, this))
			{
				ComponentManager.Ribbon = null;
			}

            NotifyPropertyChanged("IsMainRibbon");
		}
	}
	
	#endregion
	
	#region State Support

	/// <summary>
	/// The parsed filer replaces any earlier state. If the control is not loaded yet,
	/// RibbonControl_Loaded applies it later.
	/// </summary>
	[InternalUseOnly]
	public void LoadState(string xml)
	{
		mState = new Autodesk.Private.Windows.XmlFiler();
		mState.Load(xml);
		if (IsLoaded)
			ApplyState();
	}

	/// <summary>
	/// Captures the current layout into the filer, creating the filer when there is none, and
	/// returns its serialized text.
	/// </summary>
	[InternalUseOnly]
	public string SaveState()
	{
		CaptureState();
		if (mState == null)
			return null;
			
		return mState.Save();
	}
	
	[InternalUseOnly]
	public void ResetHeight()
	{
		NeedToResetHeight = true;
	}

	internal bool NeedToResetHeight { get { return mbNeedToResetHeight; } set { mbNeedToResetHeight = value; } }

	/// <summary>
	/// The stack panel of the template that lays out the tabs' panel sets, and the smallest panel bar
	/// height the older RibbonPanelTray has measured so far (NaN until it measures).
	/// </summary>
	internal StackPanel MainTabPanelContainer { get { return RibbonUtil.GetDescendantByType(this, typeof(PanelSetListView)) as StackPanel; } }
	internal double MinPanelBarHeight { get { return mfMinPanelBarHeight; } set { mfMinPanelBarHeight = value; } }
	double mfMinPanelBarHeight = double.NaN;

	/// <summary>
	/// The panels of every tab, in tab order.
	/// </summary>
	internal RibbonPanelCollection Panels
	{
		get
		{
			RibbonPanelCollection panels = new RibbonPanelCollection();
			foreach (RibbonTab tab in Tabs)
				foreach (RibbonPanel panel in tab.Panels)
					panels.Add(panel);
			return panels;
		}
	}
	
	/// <summary>
	/// Clears unmatched quick access toolbar items first, then reads the ribbon settings that are
	/// present, then applies each saved tab's state and finally reorders Tabs to match the saved
	/// order.
	/// </summary>
	void ApplyState()
	{
		if (mState == null)
			return;

        // Ensure quick access toolbar contains only predefined items.
        CleanUpQuickAccessToolBar();

		mState.MoveToRoot();
        if (!mState.MoveToNode("RibbonControl", null))
            return;

		#region Ribbon Control State
		object val = null;
		if (mState.ReadEnum("MinimizeMode", typeof(RibbonAutoHideMode), ref val))
			AutoHideMode = (RibbonAutoHideMode)val;

		bool showPanelTitle = false;
		if (mState.ReadBoolean("ShowPanelTitleInHorizontalRibbon", ref showPanelTitle))
			ShowPanelTitleInHorizontalRibbon = showPanelTitle;
			
		if (mState.ReadBoolean("ShowPanelTitleInVerticalRibbon", ref showPanelTitle))
			 ShowPanelTitleInVerticalRibbon = showPanelTitle;
		#endregion
		
		#region Tab State
        mState.PushCurrentNode();
        mState.MoveToNode("Tabs", null);
        if (!mState.MoveToFirstChild())
            return;

		// Panel updates are held off while tabs apply their state, so the floating frames are
		// rebuilt once by ResumePanelUpdate(true) rather than once per tab.
		SuspendPanelUpdate();
		RibbonTabCollection newTabOrder = new RibbonTabCollection();
		do
		{
		    // Saved tab nodes are matched to live tabs by cookie; nodes whose cookie resolves to
		    // no current tab are skipped.
		    string cookie = mState.CurrentNodeCookie;
			if (!string.IsNullOrEmpty(cookie))
			{
				RibbonTab tab = GetObjectFromCookie(cookie) as RibbonTab;
				if (tab != null)
				{
			    	tab.ApplyState(mState);
			    	newTabOrder.Add(tab);
				}
			}
        } 
		while (mState.MoveToNextSibling()); 
		ResumePanelUpdate(true);
			
		if (ActiveTab != null)
			ActiveTab.UpdateDockedPanels();
		mState.PopCurrentNode();
		#endregion
		
		#region Reorder Tabs
		// Example: Tabs [A, B, C] and saved order [C, A]: C moves from index 2 to 0 giving [C, A,
		// B], and A is already at 1. Tabs missing from the saved state end up after the saved
		// ones.
		if (newTabOrder.Count > 0)
		{
			bool reordered = false;
			int correctIndex = 0;
			foreach (RibbonTab tab in newTabOrder)
			{
				int oldIndex = Tabs.IndexOf(tab);
				if (oldIndex < 0)
					throw new InvalidOperationException("Unexpected code reached in RibbonControl.ApplyState");
					
				if (oldIndex != correctIndex)
				{
					Tabs.Move(oldIndex, correctIndex);
					reordered = true;
				}
				correctIndex++;
			}
			
			// The main tab view is refreshed so it shows the new order.
			if (reordered)
				MainTabs.Refresh();
		}
		#endregion
	}

	/// <summary>
	/// Applies the saved node of a single tab, matched by its cookie; ShowContextualTab uses it for
	/// a tab added after the full state was applied.
	/// </summary>
	internal void ApplyState(RibbonTab tab)
	{
		if (tab == null)
			throw new ArgumentNullException("tab", "tab cannot be null.");
				
		if (mState == null)
			return;

		mState.MoveToRoot();
		if (!mState.MoveToNode("RibbonControl", null))
			return;
			
		mState.PushCurrentNode();
		if (!mState.MoveToNode("Tabs", null) || !mState.MoveToNode("Tab", tab.Cookie))
			return;
		
		tab.ApplyState(mState); 
		mState.PopCurrentNode();
	}

	/// <summary>
	/// Writes the ribbon settings and then one Tab node per tab that has a cookie, in Tabs order;
	/// SetNodeOrder puts the nodes in that order, which ApplyState later reads back as the tab
	/// order. Tabs without a cookie are not saved.
	/// </summary>
	void CaptureState()
	{
		if (mState == null)
			mState = new Autodesk.Private.Windows.XmlFiler();
			
		// The filer may still point into a previously loaded document, so the write starts from
		// the root.
		mState.MoveToRoot(); // From a saved state we may already be here
		mState.CreateNode("RibbonControl", null);
        mState.WriteEnum("MinimizeMode", typeof(RibbonAutoHideMode), AutoHideMode);
        
        mState.WriteBoolean("ShowPanelTitleInHorizontalRibbon", ShowPanelTitleInHorizontalRibbon);
        mState.WriteBoolean("ShowPanelTitleInVerticalRibbon", ShowPanelTitleInVerticalRibbon);
        
		mState.PushCurrentNode(); // Ribbon control
		mState.CreateNode("Tabs", null);
		
		Collection<XmlNode> nodeOrder = new Collection<XmlNode>();
		foreach (RibbonTab tab in Tabs)
		{
		    string cookie = tab.GetCookieForObject(null);
		    if (cookie != null)
		    {
		        mState.PushCurrentNode(); // Ribbons Tabs
                mState.CreateNode("Tab", cookie);
			    tab.CaptureState(mState);
                nodeOrder.Add(mState.CurrentNode);
			    mState.PopCurrentNode(); // Ribbons Tabs
		    }
		}
		
		if (nodeOrder.Count > 0)
		    mState.SetNodeOrder(nodeOrder);
			
		mState.PopCurrentNode(); // Ribbon control
	}
	
    /// <summary>
    /// Items for which ComponentManager gives no cookie are removed. They are gathered into a
    /// separate list first, because removing from items while enumerating it would break the
    /// enumeration.
    /// </summary>
    void CleanUpQuickAccessToolBar()
    {
        Autodesk.Windows.ToolBars.QuickAccessToolBarSource qat = ComponentManager.QuickAccessToolBar;
        if (qat == null)
            return;

        RibbonItemCollection removeList = new RibbonItemCollection();
        RibbonItemCollection items = qat.Items;
        foreach (RibbonItem item in items)
        {
            if (string.IsNullOrEmpty(ComponentManager.GetCookieForObject(item)))
            {
                removeList.Add(item);
            }
        }
        
        foreach (RibbonItem item in removeList)
        {
            items.Remove(item);
        }
    }
	
	/// <summary>
	/// Asks each tab in order and returns the first object found, or null when no tab knows the
	/// cookie.
	/// </summary>
	[PrivateUseOnly]
	public object GetObjectFromCookie(string cookie)
	{
		foreach (RibbonTab tab in Tabs)
	    {
	        object obj = tab.GetObjectFromCookie(cookie);
	        if (obj != null)
	            return obj;
	    }
	    
	    return null;
	}

	/// <summary>
	/// The first non-empty cookie any tab produces wins; an object no tab recognizes gives null.
	/// </summary>
	[PrivateUseOnly]
	public string GetCookieForObject(object obj)
	{
		string cookie = null;
        foreach (RibbonTab tab in Tabs)
        {
            cookie = tab.GetCookieForObject(obj);
            if (!string.IsNullOrEmpty(cookie))
                return cookie;
        }
        
        return null;
	}
	
	/// <summary>
	/// Moving the host cancels key tips and closes slide-outs; the -1 then 0 pair makes watchers of
	/// PanelBarOffset see a change even when it was already 0.
	/// </summary>
	void HostWindow_Moved(object sender, EventArgs e)
	{
		if (ComponentManager.AreKeyTipsActive)
			ComponentManager.AreKeyTipsActive = false;
			
		UnpinAndCloseSlideOut();
		
		PanelBarOffset = -1;
		PanelBarOffset = 0;
	}

	/// <summary>
	/// The host size is stored first, because UpdateScrollViewerHeight reads it to size a vertical
	/// ribbon.
	/// </summary>
	void HostWindow_HostSizeChanged(object sender, RibbonHostWindowSizeEventArgs e)
	{
		UnpinAndCloseSlideOut();

		mHostWindowSize = e.Size;
		UpdateScrollViewerHeight();

		PanelBarOffset = -1;
		PanelBarOffset = 0;
	}

	#endregion
	
	#region Overrides
	
	/// <summary>
	/// Each named template part is optional and is hooked up only when found: double-click on the
	/// tab border, the main and contextual tab lists, and the three auto-hide items of the tab
	/// context menu.
	/// </summary>
	[PrivateUseOnly]
	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();

		ControlTemplate template = Template;
		if (template == null)
			return;
		
		UIElement tabBorder = template.FindName("mRibbonTabBorder", this) as UIElement;
		if (tabBorder != null)
			tabBorder.MouseLeftButtonDown += new MouseButtonEventHandler(TabBar_MouseLeftButtonDown);
		
		mTabBar = template.FindName("mMainTabs", this) as Autodesk.Private.Windows.RibbonTabList;
		if (mTabBar != null)
		{
			mTabBar.RibbonControl = this;
		}
		
		Autodesk.Private.Windows.RibbonTabList mContextualTabBar = template.FindName("mContextualTabs", this) as Autodesk.Private.Windows.RibbonTabList;
		if (mContextualTabBar != null)
		{
			mContextualTabBar.RibbonControl = this;
		}
		
		ContextMenu tabContextMenu = template.FindName("PART_RibbonTabContextMenu", this) as ContextMenu;
		if (tabContextMenu != null)
		{
			mAutoHideTabMenuItem = RibbonUtil.FindMenuItemByTag(tabContextMenu, "AutoHideTab");
			if (mAutoHideTabMenuItem != null)
			{
				mAutoHideTabMenuItem.Click += new RoutedEventHandler (AutoHideTabMenuItem_Click);
			}
			
			mAutoHidePanelMenuItem = RibbonUtil.FindMenuItemByTag(tabContextMenu, "AutoHidePanel");
			if (mAutoHidePanelMenuItem != null)
			{
				mAutoHidePanelMenuItem.Click += new RoutedEventHandler (AutoHidePanelMenuItem_Click);
			}
			
			mAutoHideNoneMenuItem = RibbonUtil.FindMenuItemByTag(tabContextMenu, "AutoHideNone");
			if (mAutoHideNoneMenuItem != null)
			{
				mAutoHideNoneMenuItem.Click += new RoutedEventHandler (AutoHideNoneMenuItem_Click);
			}

			tabContextMenu.Opened += new RoutedEventHandler(TabContextMenu_Opened);
			tabContextMenu.Closed += new RoutedEventHandler(TabContextMenu_Closed);
		}
	}

	/// <summary>
	/// A double-click on the tab bar cycles the auto-hide mode, like the cycle command, and reports
	/// the switch.
	/// </summary>
	void TabBar_MouseLeftButtonDown (object sender, MouseButtonEventArgs e)
	{
		if (e.ClickCount == 2)
		{
			SwitchToNextAutoHideMode();
			MC3InstrumentSwitchAutoHideMode("COMMON.ADW.MINIMIZE_DOUBLE_CLICK_TAB_BAR_STATE");
		}
	}
	
	/// <summary>
	/// Cycles None to HidePanel to HidePanelBar and back to None; any other value goes to None. A
	/// vertical ribbon keeps its mode.
	/// </summary>
	internal void SwitchToNextAutoHideMode()
	{
		if (RibbonOrientation != Orientation.Horizontal)
			return;

		if (AutoHideMode == RibbonAutoHideMode.None)
			AutoHideMode = RibbonAutoHideMode.HidePanel;
		else if (AutoHideMode == RibbonAutoHideMode.HidePanel)
			AutoHideMode = RibbonAutoHideMode.HidePanelBar;
		else
			AutoHideMode = RibbonAutoHideMode.None;
	}
	
	/// <summary>
	/// Reporting errors are caught and dropped, so a failure there does not affect the mode switch
	/// that already happened.
	/// </summary>
	internal void MC3InstrumentSwitchAutoHideMode(string strState)
	{
		try
		{
			if (ComponentManager.IsCIPEnabled)
			{
		        MC3InstrumentSwitchAutoHideModeImp(strState);
			}
		}
		catch (Exception)
		{
		}
	}

	void MC3InstrumentSwitchAutoHideModeImp(string strState)
	{
		if (!MC3DotNetWrapper.mgMLStaticUtil.IsMC3Initialized()
			|| !MC3DotNetWrapper.mgMLFacade.IsMC3Active())
			return;

		// create a waypoint
		MC3DotNetWrapper.mgMLWaypoint mlws = 
			new MC3DotNetWrapper.mgMLWaypoint
					("COMMON.ADW.RIBBON_MINIMIZE");
		MC3DotNetWrapper.mgMLState mls = 
			new MC3DotNetWrapper.mgMLState (strState);
		// Any mode other than None and HidePanelBar is reported as HidePanel.
		string waypointMode = (AutoHideMode == RibbonAutoHideMode.None) ? "None" : 
		(AutoHideMode == RibbonAutoHideMode.HidePanelBar) ? "HidePanelBar" : "HidePanel";
		MC3DotNetWrapper.mgMLAttribute mla = 
			new MC3DotNetWrapper.mgMLAttribute ("COMMON.ADW.MINIMIZE_MODE", waypointMode);
		string ts = string.Format ("{0:F}", DateTime.Now); 
		MC3DotNetWrapper.mgMLAttribute mla2 = 
			new MC3DotNetWrapper.mgMLAttribute ("COMMON.ADW.MINIMIZE_TIME_STAMP", ts); 
		mls.AddAttribute (mla);
		mls.AddAttribute (mla2);
		mlws.AddState(mls);

		// send the waypoint to MC3
		MC3DotNetWrapper.mgMLFacade.WaypointReached(mlws);
	}
	
	/// <summary>
	/// If an earlier open was never matched by a close, that close is raised first, so listeners
	/// always see a close before the next open. Nothing further happens unless a menu is given and
	/// someone listens.
	/// </summary>
	internal void FireContextMenuOpened(object sender, ContextMenu menu, RibbonContextMenuTarget nTarget, RibbonTab tab, RibbonPanel panel, RibbonItem item)
	{
		if (mbNeedToRaiseContextMenuClosedEvent && mContextMenuEventArgs != null)
		{
			FireContextMenuClosed(mContextMenuEventSender, mContextMenuEventArgs.ContextMenu);
		}
		
		if (ContextMenuOpened != null && menu != null)
		{
			// A missing tab is taken from the panel, or from the active tab unless the target is a
			// panel frame or None.
			if (tab == null)
			{
				if (panel != null)
					tab = panel.Tab;
				else if (nTarget != RibbonContextMenuTarget.PanelFrame && nTarget != RibbonContextMenuTarget.None)
					tab = ActiveTab;
			}
				
			mbNeedToRaiseContextMenuClosedEvent = true;
			mContextMenuEventSender = sender;
			// The stored args are kept for the matching Closed event; handlers are given a
			// separate args object with the same values.
			mContextMenuEventArgs = new RibbonContextMenuEventArgs(menu, nTarget, tab, panel, item);
			ContextMenuOpened(this, new RibbonContextMenuEventArgs(menu, nTarget, tab, panel, item));
		}
	}
	
	/// <summary>
	/// Raises Closed only for the sender and menu recorded at open, then clears the pending state.
	/// A close from a different menu is ignored and the pending state is kept.
	/// </summary>
	internal void FireContextMenuClosed(object sender, ContextMenu menu)
	{
		if (!mbNeedToRaiseContextMenuClosedEvent)
			return;
			
		if (mContextMenuEventArgs == null)
			return;
			
		if (object.ReferenceEquals(mContextMenuEventSender, sender)
			&& object.ReferenceEquals(mContextMenuEventArgs.ContextMenu, menu))
		{
			if (ContextMenuClosed != null)
			{
				ContextMenuClosed(this, new RibbonContextMenuEventArgs(mContextMenuEventArgs.ContextMenu, mContextMenuEventArgs.Target, mContextMenuEventArgs.Tab, mContextMenuEventArgs.Panel, mContextMenuEventArgs.Item));
			}
			mbNeedToRaiseContextMenuClosedEvent = false;
			mContextMenuEventSender = null;
			mContextMenuEventArgs = null;
		}
	}
	
	// target element right clicked. assume that the context menu is for current active tab
	RibbonTab mCMenuTargetRibbonTab;
	/// <summary>
	/// Hit-tests at the mouse position and uses the hit element's DataContext as the target tab.
	/// When that is not a tab, the tab stays null and FireContextMenuOpened uses the active tab,
	/// because the target is Tab.
	/// </summary>
	void TabContextMenu_Opened(object sender, RoutedEventArgs e)
	{
	    ContextMenu menu = sender as ContextMenu;
	    if (menu != null)
	    {
			var element = this.InputHitTest(Mouse.GetPosition(this));
			if (element != null)
			{
				var fe = (element as FrameworkElement);
				if (fe != null)
				{
					object obj = fe.DataContext;
					mCMenuTargetRibbonTab = (obj as RibbonTab);
				}
			}
			
		    FireContextMenuOpened(this, menu, RibbonContextMenuTarget.Tab, mCMenuTargetRibbonTab, null, null);
        }
	    
		// The three auto-hide items are checked to match the current mode each time the menu
		// opens.
		if (mAutoHideTabMenuItem != null)
			mAutoHideTabMenuItem.IsChecked = (AutoHideMode == Autodesk.Internal.Windows.RibbonAutoHideMode.HidePanelBar);

		if (mAutoHidePanelMenuItem != null)
			mAutoHidePanelMenuItem.IsChecked = (AutoHideMode == Autodesk.Internal.Windows.RibbonAutoHideMode.HidePanel);

		if (mAutoHideNoneMenuItem != null)
			mAutoHideNoneMenuItem.IsChecked = (AutoHideMode == Autodesk.Internal.Windows.RibbonAutoHideMode.None);
	}
	
	/// <summary>
	/// The target tab is cleared on close, so a later open does not reuse a stale tab.
	/// </summary>
	void TabContextMenu_Closed(object sender, RoutedEventArgs e)
	{
		ContextMenu menu = sender as ContextMenu;
		if (menu != null)
			FireContextMenuClosed(this, menu);
			
		mCMenuTargetRibbonTab = null;
	}
	
	/// <summary>
	/// The three menu handlers set the mode directly rather than cycling, and all report under the
	/// same menu state name.
	/// </summary>
	void AutoHideTabMenuItem_Click (object sender, RoutedEventArgs e)
	{
		AutoHideMode = Autodesk.Internal.Windows.RibbonAutoHideMode.HidePanelBar;
		MC3InstrumentSwitchAutoHideMode("COMMON.ADW.MINIMIZE_SELECT_MINIMIZE_MENU_STATE");
	}
	
	void AutoHidePanelMenuItem_Click (object sender, RoutedEventArgs e)
	{
		AutoHideMode = Autodesk.Internal.Windows.RibbonAutoHideMode.HidePanel;
		MC3InstrumentSwitchAutoHideMode("COMMON.ADW.MINIMIZE_SELECT_MINIMIZE_MENU_STATE");
	}
	
	void AutoHideNoneMenuItem_Click (object sender, RoutedEventArgs e)
	{
		AutoHideMode = Autodesk.Internal.Windows.RibbonAutoHideMode.None;
		MC3InstrumentSwitchAutoHideMode("COMMON.ADW.MINIMIZE_SELECT_MINIMIZE_MENU_STATE");
	}

    /// <summary>
    /// While a panel is being dragged, the drop effect comes from the panel drag state and the
    /// event is marked handled so elements further up do not override it.
    /// </summary>
    protected override void OnDragOver(DragEventArgs e)
    {
        base.OnDragOver(e);
        if(Autodesk.Private.Windows.DragDropManager.PanelDragDropState.IsDragging)
        {
            e.Effects = Autodesk.Private.Windows.DragDropManager.PanelDragDropState.IsDragging ? Autodesk.Private.Windows.DragDropManager.PanelDragDropState.DropEffect : DragDropEffects.None;
            e.Handled = true;
        }
    }

	/// <summary>
	/// Scrolling down (negative delta) moves to later tabs and scrolling up to earlier ones,
	/// skipping tabs that cannot be activated and stopping at either end without wrapping. Example:
	/// active index 2 and delta -120 tries 3, then 4, and so on.
	/// </summary>
	protected override void OnMouseWheel(MouseWheelEventArgs e)
	{
		base.OnMouseWheel(e);
		
		int iActiveIndex = CurrentActiveTabIndex();
		if (iActiveIndex == -1)
			return;
			
		if (e.Delta == 0)
			return;
			
		if (ComponentManager.AreKeyTipsActive)
			return;
		
		int iDeltaSign = (e.Delta<0 ? 1 : -1);
		
		// Search for next tab in order
		int iTest = iActiveIndex + iDeltaSign;
		while (iTest >= 0 && iTest < Tabs.Count)
		{
			RibbonTab target = Tabs[iTest];
			if (target.CanActivate)
			{
				ActiveTab = Tabs[iTest];
				break;
			}
			else
			{
				iTest += iDeltaSign;
			}
		}
	}
	
	/// <summary>
	/// Returns -1 when there is no active tab or it is not in Tabs; OnMouseWheel then does nothing.
	/// </summary>
	int CurrentActiveTabIndex()
	{
		for (int i = 0; i < Tabs.Count; i++)
		{
			if (Tabs[i] == ActiveTab)
				return i;
		}
		
		return -1;
	}
	
	#endregion

	#region Non-public Members

	/// <summary>
	/// The visible floating panels of all tabs as of the last UpdateFloatingPanels run;
	/// FloatingPanels exposes this list read-only.
	/// </summary>
	RibbonPanelCollection mFloatingPanels;
	ReadOnlyCollection<RibbonPanel> mFloatingPanelsReadOnly;
	/// <summary>
	/// Frame windows currently holding floating panels; the Closed handler and CloseFloatingPanels
	/// remove frames from it.
	/// </summary>
	Autodesk.Private.Windows.RibbonPanelFrameCollection mFloatingPanelFrames;
	/// <summary>
	/// Nesting count from SuspendPanelUpdate; floating panel rebuilds are skipped while it is above
	/// zero.
	/// </summary>
	int mnSuspendPanelUpdate;
	/// <summary>
	/// Set for the length of a floating panel rebuild so a nested call returns at once.
	/// </summary>
	bool mbUpdatingFloatingPanels;
	ICommand mCommandHandler;
	/// <summary>
	/// Null until IsHostedInWPFWindow is first read, then holds the cached answer.
	/// </summary>
	bool? mbIsHostedInWPFWindow;
	IRibbonControlHostWindow mHostWindow;
	System.Windows.Controls.MenuItem mAutoHideTabMenuItem;
	System.Windows.Controls.MenuItem mAutoHidePanelMenuItem;
	System.Windows.Controls.MenuItem mAutoHideNoneMenuItem;
	Autodesk.Private.Windows.RibbonTabList mTabBar;
	/// <summary>
	/// Default 0 by 0 until the first host size event, so a vertical ribbon keeps its previous
	/// scroll height until the host reports a size.
	/// </summary>
	Size mHostWindowSize;
	bool mbIsTruncated;
	RibbonPanelCollection mMergedContextualPanels;
	/// <summary>
	/// Null until LoadState or SaveState creates it; ApplyState does nothing while it is null.
	/// </summary>
	Autodesk.Private.Windows.XmlFiler mState;
	/// <summary>
	/// True between a raised ContextMenuOpened and its matching ContextMenuClosed; the next two
	/// fields identify that pending menu.
	/// </summary>
	bool mbNeedToRaiseContextMenuClosedEvent;
	object mContextMenuEventSender;
	RibbonContextMenuEventArgs mContextMenuEventArgs;
	bool mbNeedToResetHeight;
	
	#endregion
}
