/*
 * Holds a toolbar's state as a bindable model: each setter returns early on an unchanged value and
 * otherwise raises PropertyChanged, so bound controls refresh only on real changes. The
 * constructor hooks validation handlers onto Items, so an insert or replacement that is null, is
 * not a RibbonItem or repeats an existing Id is marked invalid with an exception attached. It also
 * watches Items and CustomizeCommands, so IsCustomizeButtonVisible is re-announced when either
 * goes from empty to non-empty or back. The width setters check against each other, so the order
 * of assignment matters, and CopyFrom keeps minimum, maximum, then current. Clone builds a new
 * instance of the runtime type and fills it through CopyFrom. SaveState and LoadState write and
 * read an Items node holding a count, the fixed-position flag, and one cookie node or separator
 * node per item; loading rebuilds Items in the saved order.
 */
namespace Autodesk.Windows.ToolBars
{
	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Markup;
	using System.Windows.Media;
	//-------------------------------------------------------------------------------
	/// <summary>
	/// ToolBarSource object, serves as the data source for Toolbars. The properties 
	/// of this object dictate properties in the toolbar, and the default layout of 
	/// the items in the toolbar. This object is also the "main" object for the User 
	/// Interface as it carries data between the actual controls, their parent data
	/// sources, and the actual data. However, the data this object carries is specific
	/// only to toolbars.
	/// </summary>
	//-------------------------------------------------------------------------------
	[PublicApi]
	[ContentProperty("Items")]
	public class ToolBarSource : ICloneable, Autodesk.Internal.Windows.ToolBars.IToolBarCustomization, INotifyPropertyChanged
	{
		/// <summary>
		/// OnPropertyChanged event when the object has changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Ribbon source Items collection. This collection represents ribbon items that
		/// will appear in the Toolbar. Once ribbon items are loaded into this collection 
		/// UIElements are created and added as children of the Toolbar and actually drawn.
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		public ValidatingRibbonItemCollection Items
		{
			get
			{
				return this.mItems;
			}

			set
			{
				// Reference comparison: assigning the same collection instance raises no
				// notification, even if its contents have changed since.
				if (Object.ReferenceEquals(this.mItems, value)) return;

				this.mItems = value;
				this.NotifyPropertyChanged("Items");
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets unique string identifier
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(null)]
		public string Id
		{
			get
			{
				return this.mstrId;
			}

			set
			{
				// Ordinal comparison handles null on either side and is case-sensitive, so
				// changing "a" to "A" counts as a change and notifies.
				if (string.CompareOrdinal(this.mstrId, value) == 0) return;

				this.mstrId = value;
				this.NotifyPropertyChanged("Id");
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets whether the controls go to disabled look and feel.
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(true)]
		public bool IsEnabled
		{
			get
			{
				return this.mbIsEnabled;
			}

			set
			{
				if (this.mbIsEnabled == value) return;

				this.mbIsEnabled = value;
				this.NotifyPropertyChanged("IsEnabled");
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the border thickness of the toolbar.
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		public Thickness BorderThickness
		{
			get
			{
				return this.mBorderThickness;
			}

			set
			{
				// Thickness equality compares all four sides, so changing any one of them
				// notifies.
				if (this.mBorderThickness == value) return;

				this.mBorderThickness = value;
				this.NotifyPropertyChanged("BorderThickness");
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the margin of the toolbar
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		public Thickness MarginThickness
		{
			get
			{
				return this.mMarginThickness;
			}

			set
			{
				if (this.mMarginThickness == value) return;

				this.mMarginThickness = value;
				this.NotifyPropertyChanged("MarginThickness");
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets whether the control is currently visible.  WARNING, InternalUseOnly.
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(true)]
		public bool IsVisible
		{
			get
			{
				return this.mbIsVisible;
			}
			set
			{
				if (this.mbIsVisible == value) return;

				this.mbIsVisible = value;
				this.NotifyPropertyChanged("IsVisible");
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the height of the toolbar.
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[TypeConverter(typeof(LengthConverter))]
		public double Height
		{
			get
			{
				return this.mdHeight;
			}
			set
			{
				// The equality test runs before the range test. NaN never equals itself, so
				// assigning NaN always passes through; NaN is not less than zero, so it is stored
				// and notifies each time.
				if (this.mdHeight == value) return;

				// Zero is accepted; only negative values are rejected, before any state changes.
				if (value < 0) throw new System.ArgumentOutOfRangeException("The height cannot be less than zero");

				this.mdHeight = value;
				this.NotifyPropertyChanged("Height");
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the minimum allowable width of the toolbar
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(0.0)]
		[TypeConverter(typeof(LengthConverter))]
		public double MinimumWidth
		{
			get
			{
				return this.mdMinimumWidth;
			}
			set
			{
				if (this.mdMinimumWidth == value) return;

				// A NaN minimum passes both checks, since NaN < 0 is false and the second test
				// skips NaN; NaN means no lower bound in the other width setters.
				if (value < 0) throw new System.ArgumentOutOfRangeException("the minimum width cannot be less than zero");
				// Example: with MaximumWidth 200, a minimum of 250 throws and 150 is stored. With
				// the default infinite maximum, every finite non-negative value passes.
				if (!double.IsNaN(value) && value > this.MaximumWidth) throw new ArgumentException(string.Format("The minimum width cannot be greater than the maximum width [{0}]",this.MaximumWidth));

				this.mdMinimumWidth = value;
				this.NotifyPropertyChanged("MinimumWidth");
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the maximum allowable width of the toolbar
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(double.PositiveInfinity)]
		[TypeConverter(typeof(LengthConverter))]
		public double MaximumWidth
		{
			get
			{
				return this.mdMaximumWidth;
			}
			set
			{
				if (this.mdMaximumWidth == value) return;

				if (value < 0) throw new System.ArgumentOutOfRangeException("The maximum width cannot be less than zero");
				// An infinite maximum skips the minimum check, and so does a NaN minimum. Example:
				// with MinimumWidth 100, a maximum of 80 throws and 120 is stored.
				if (value != double.PositiveInfinity && !double.IsNaN(this.MinimumWidth) && value < this.MinimumWidth) throw new ArgumentException(string.Format("The maximum width cannot be less than the minimum width [{0}]", this.MinimumWidth));


				this.mdMaximumWidth = value;
				this.NotifyPropertyChanged("MaximumWidth");
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the current width of the toolbar
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(double.NaN)]
		[TypeConverter(typeof(LengthConverter))]
		public double CurrentWidth
		{
			get
			{
				return this.mdCurrentWidth;
			}
			set
			{

				// The default is NaN, and NaN never equals itself, so assigning NaN again still
				// notifies.
				if (this.mdCurrentWidth == value) return;

				if (value < 0) throw new System.ArgumentOutOfRangeException("The current width cannot be less than zero");

				// NaN means no explicit width and skips both bounds. Example: with minimum 100 and
				// maximum 300, 50 and 350 throw and 200 is stored.
				if (!double.IsNaN(value))
				{
					if (!double.IsNaN(this.MinimumWidth) && value < this.MinimumWidth) throw new ArgumentException(string.Format("The current width cannot be less than the minimum width [{0}]", this.MinimumWidth));
					if (this.MaximumWidth != double.PositiveInfinity && value > this.MaximumWidth) throw new ArgumentException(string.Format("The current width cannot be greater than the maximum width [{0}]", this.MaximumWidth));
				}

				this.mdCurrentWidth = value;
				this.NotifyPropertyChanged("CurrentWidth");
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets overflow panel wrap width.
		/// </summary>
		//-------------------------------------------------------------------------------
		[PrivateUseOnly()]
		public double OverflowPanelWrapWidth
		{
			get
			{
				// The field is written only by its initializer, so the value is fixed at
				// construction: the primary screen width less 50, e.g. 1870 for a 1920-wide
				// screen.
				return this.mdOverflowPanelWrapWidth;
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the resize priority of the item. WARNING, InternalUseOnly.
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(0)]
		public int ResizePriority
		{
			get
			{
				return this.mResizePriority;
			}

			set
			{
				if (this.mResizePriority == value) return;

				this.mResizePriority = value;
				this.NotifyPropertyChanged("ResizePriority");
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the alignment of the toolbar. WARNING, InternalUseOnly.
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(HorizontalAlignment.Left)]
		public HorizontalAlignment HorizontalAlignment
		{
			get
			{
				return this.mHorizontalAlignment;
			}

			set
			{
				if (this.mHorizontalAlignment == value) return;

				this.mHorizontalAlignment = value;
				this.NotifyPropertyChanged("HorizontalAlignment");
			}
		}


		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the placement mode of the popup that contains the overflow panel. 
		/// WARNING, InternalUseOnly.
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(Autodesk.Internal.Windows.ToolBars.ToolBarPopupPlacementMode.Bottom)]
		public virtual Autodesk.Internal.Windows.ToolBars.ToolBarPopupPlacementMode OverflowPopupPlacement
		{
			get
			{
				// Always Bottom in this class. Derived types override the property to place the
				// overflow popup elsewhere.
				return Autodesk.Internal.Windows.ToolBars.ToolBarPopupPlacementMode.Bottom;
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets the ribbon item this context menu is opened on.
		/// </summary>
		//-------------------------------------------------------------------------------
		[PrivateUseOnly()]
		public RibbonItem MenuTargetRibbonItem
		{
			get
			{
				// GetContextMenuContent sets this and ClearMenuTargetItem resets it to null, so it
				// is non-null only between those two calls.
				return this.mMenuTargetRibbonItem;
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets whether key tips are supported
		/// </summary>
		//-------------------------------------------------------------------------------
		[PrivateUseOnly()]
		public bool AreKeyTipsSupported
		{
			get
			{
				return this.mbAreKeyTipsSupported;
			}
			set
			{
				if (value == this.mbAreKeyTipsSupported) return;

				this.mbAreKeyTipsSupported = value;
				this.NotifyPropertyChanged("AreKeyTipsSupported");
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets overflow button source.
		/// </summary>
		//-------------------------------------------------------------------------------
		[PrivateUseOnly()]
		public RibbonToggleButton OverflowButton
		{
			get
			{
				return this.mOverflowButton;
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets the theme for this toolbar
		/// </summary>
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		public Autodesk.Internal.Windows.ToolBars.ToolBarTheme Theme
		{
			get
			{
				return this.mTheme;
			}
			set
			{
				if (Object.ReferenceEquals(this.mTheme, value)) return;

				this.mTheme = value;
				this.NotifyPropertyChanged("Theme");
			}
		}

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets whether the Customize button should be visible
		/// </summary>
		//-------------------------------------------------------------------------------
		[PrivateUseOnly()]
		public bool IsCustomizeButtonVisible
		{
			get
			{
				// Example: CanUserControlContent true, no items, no customize command, no extra
				// commands gives false; adding the first item makes it true. The item count
				// matters only while CanUserControlContent is true, and CustomizeCommands is read
				// through the virtual getter.
				return (this.CanUserControlContent && this.Items.Count > 0) || this.HasCustomizeCommand || this.CustomizeCommands.Count > 0;
			}
		}


		//-------------------------------------------------------------------------------
		/// <summary>
		/// This is the collection of RibbonItem objects that represent the UI items that 
		/// will be displayed on screen in this toolbar.
		/// </summary>
		//-------------------------------------------------------------------------------
		private ValidatingRibbonItemCollection mItems = new ValidatingRibbonItemCollection();

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Extra commands to be added to the end of the overflow menu. 
		/// </summary>
		//-------------------------------------------------------------------------------
		private RibbonItemCollection mCommands = new RibbonItemCollection();

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Holds customize command item.
		/// </summary>
		//-------------------------------------------------------------------------------
		private RibbonCommandItem mCustomizeCommand = null;

		//-------------------------------------------------------------------------------
		// Fields
		//-------------------------------------------------------------------------------
		private string    mstrId             = string.Empty;
		/// <summary>
		/// These defaults match the DefaultValue attributes on the properties, which designers and
		/// serializers read.
		/// </summary>
		private bool      mbIsEnabled        = true;
		private Thickness mBorderThickness   = new Thickness(0.0, 0.0, 0.0, 0.0);
		private Thickness mMarginThickness   = new Thickness(0.0, 1.0, 0.0, 1.0);
		private bool      mbIsVisible        = true;
		private bool      mbHasCustomizeCommand = false;
		private bool      mbCanUserControlContent=true;
		/// <summary>
		/// The system menu bar height is read once, when the instance is created.
		/// </summary>
		private double    mdHeight           = System.Windows.SystemParameters.MenuBarHeight;
		/// <summary>
		/// NaN means no minimum; the MaximumWidth and CurrentWidth setters skip their minimum check
		/// while it is NaN.
		/// </summary>
		private double    mdMinimumWidth     = double.NaN;
		private double    mdMaximumWidth     = double.PositiveInfinity;
		/// <summary>
		/// NaN means no explicit current width, so the CurrentWidth setter skips its bounds checks
		/// for it.
		/// </summary>
		private double    mdCurrentWidth     = double.NaN;
		private int       mResizePriority    = 0;
		/// <summary>
		/// Backs AreCustomizeVisiblityItemPositionsFixed and is saved and restored with the item
		/// layout.
		/// </summary>
		private bool      mbFixedItemPositions = false;

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Content width that wraps to outside of overflow panel.
		/// </summary>
		//-------------------------------------------------------------------------------
		private double    mdOverflowPanelWrapWidth = System.Windows.SystemParameters.FullPrimaryScreenWidth-50;

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Alignment
		/// </summary>
		//-------------------------------------------------------------------------------
		private HorizontalAlignment mHorizontalAlignment = HorizontalAlignment.Left;

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets the ribbon item this context menu is opened on.
		/// </summary>
		//-------------------------------------------------------------------------------
		private RibbonItem mMenuTargetRibbonItem;

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets or sets whether the Toolbar should display key tips 
		/// </summary>
		//-------------------------------------------------------------------------------
		private bool mbAreKeyTipsSupported = false; 

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Holds the string we'll use when constructing a customize menu
		/// </summary>
		//-------------------------------------------------------------------------------
		private string mstrCustomizeCaption = null; 

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Gets overflow button source.
		/// </summary>
		//-------------------------------------------------------------------------------
		private RibbonToggleButton mOverflowButton = new RibbonToggleButton();

		//-------------------------------------------------------------------------------
		/// <summary>
		/// Current toolbar theme used in this toolbar.
		/// </summary>
		//-------------------------------------------------------------------------------
		private Autodesk.Internal.Windows.ToolBars.ToolBarTheme mTheme = Autodesk.Internal.Windows.ToolBars.ToolBarThemes.Default;

		//-------------------------------------------------------------------------------
		// Methods
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		public ToolBarSource()
		{
			// The overflow button is built once per instance with a fixed Id and image only, since
			// it is shown without text.
			this.mOverflowButton.Id = "ID_ToolBarOverflow";
			// The as cast leaves Image null when the resource is not an ImageSource.
			this.mOverflowButton.Image = ComponentManager.Resources["ToolBarOverflowButtonImage"] as ImageSource;
			this.mOverflowButton.ShowImage = true;
			this.mOverflowButton.ShowText = false;


			// Field initializers have already run, so Items returns the collection created for
			// mItems. Every insert, set, move, remove and clear on it is routed through the
			// handlers below.
			this.Items.CanClearItemsEvent += new EventHandler<ValidateItemEventArgs>(this.OnCanClearItems);
			this.Items.CanInsertItemEvent += new EventHandler<ValidateItemEventArgs>(this.OnCanInsertItem);
			this.Items.CanMoveItemEvent += new EventHandler<ValidateItemEventArgs>(this.OnCanMoveItem);
			this.Items.CanRemoveItemEvent += new EventHandler<ValidateItemEventArgs>(this.OnCanRemoveItem);
			this.Items.CanSetItemEvent += new EventHandler<ValidateItemEventArgs>(this.OnCanSetItem);
			// The count-based notification handlers below need these subscriptions to keep
			// IsCustomizeButtonVisible current.
			this.mItems.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Items_CollectionChanged);
			this.mCommands.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Commands_CollectionChanged);
		}

		private void Commands_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only the transitions that can flip visibility notify: an Add that brings the count
			// to 1, or a Remove that brings it to 0. Adding a second command changes nothing the
			// button depends on.
			if (((e.Action == NotifyCollectionChangedAction.Add) && (this.mCommands != null) && (this.mCommands.Count == 1)) ||
				((e.Action == NotifyCollectionChangedAction.Remove) && (this.mCommands != null) && (this.mCommands.Count == 0)))
			{
				this.NotifyPropertyChanged("IsCustomizeButtonVisible");
			}
		}

		private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Same rule as for commands: notify on the first item added or the last item removed.
			if (((e.Action == NotifyCollectionChangedAction.Add) && (this.mItems != null) && (this.mItems.Count == 1)) ||
				((e.Action == NotifyCollectionChangedAction.Remove) && (this.mItems != null) && (this.mItems.Count == 0)))
			{
				this.NotifyPropertyChanged("IsCustomizeButtonVisible");
			}
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		public void AddSeparatorBeforeItem(string id)
		{
			// Find returns null for an unknown Id, as the duplicate checks below rely on. That
			// null reaches the overload's null check, so an unknown Id throws
			// ArgumentNullException rather than the not-found ArgumentException.
			this.AddSeparatorBeforeItem(this.Items.Find(id));
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		public void AddSeparatorBeforeItem(RibbonItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item", "item can not be null");
			}

			if (this.Items.Contains(item))
			{
				// The separator takes the item's index, so the item moves one place right.
				// Example: [A, B, C] with a separator before B becomes [A, separator, B, C].
				int index = this.Items.IndexOf(item);

				AddSeparatorByItemIndex(index);
			}
			else
			{
				throw new ArgumentException(string.Format("Cannot find an item with Id {0} in the collection!", item.Id));
			}
		}

		//-------------------------------------------------------------------------------
		protected void AddSeparatorByItemIndex(int index)
		{
			RibbonSeparator separator = new RibbonSeparator();
			separator.SeparatorStyle = RibbonSeparatorStyle.Line;
			// The unboxing cast throws if the resource is missing or is not a boxed double.
			separator.Width = (double)ComponentManager.Resources["QATSeparatorWidth"];

			// Count itself is a valid index and appends at the end. Any other out-of-range index
			// is ignored without inserting or throwing. The insert runs through OnCanInsertItem.
			if (index >= 0 && index <= this.Items.Count)
			{
				this.Items.Insert(index, separator); 
			}
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		public ToolBarSource Clone()
		{
			// Goes through the explicit interface method so a derived type's clone keeps its
			// runtime type.
			return (ToolBarSource)(this as ICloneable).Clone();
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		public virtual void CopyFrom(ToolBarSource toolBarSource)
		{
			// A null source leaves this instance unchanged without error.
			if (toolBarSource == null) return;

			this.Id = toolBarSource.Id;
			this.IsEnabled = toolBarSource.IsEnabled;
			this.IsVisible = toolBarSource.IsVisible;
			this.Height = toolBarSource.Height;
			// Each width setter checks against this instance's present values, so order matters.
			// Copying minimum 300 and maximum 400 onto a target whose maximum is 200 throws at
			// MinimumWidth, before MaximumWidth is reached.
			this.MinimumWidth = toolBarSource.MinimumWidth;
			this.MaximumWidth = toolBarSource.MaximumWidth;
			this.CurrentWidth = toolBarSource.CurrentWidth;
			this.ResizePriority = toolBarSource.ResizePriority;
			this.HorizontalAlignment = toolBarSource.HorizontalAlignment;
			this.CustomizeCaption = toolBarSource.CustomizeCaption;
			this.HasCustomizeCommand = toolBarSource.HasCustomizeCommand;
			this.CanUserControlContent = toolBarSource.CanUserControlContent;
			this.CustomizeCommand = toolBarSource.CustomizeCommand;
			this.AreKeyTipsSupported = toolBarSource.AreKeyTipsSupported;
			this.Theme = toolBarSource.Theme;
			
			//copy items.
			this.CopyCollection(this.Items, toolBarSource.Items);
			// Both collections are cleared and refilled with the source's own item objects, so
			// source and copy share the same RibbonItem instances. The virtual CustomizeCommands
			// getter decides which command collection is copied.
			this.CopyCollection(this.CustomizeCommands, toolBarSource.CustomizeCommands);
		}

		//-------------------------------------------------------------------------------
		[PrivateUseOnly()]
		public virtual RibbonCommandItemCollection GetContextMenuContent(RibbonItem targetItem)
		{
			// Records the target so overrides and MenuTargetRibbonItem readers know which item the
			// menu was opened on. The base adds no entries, and derived types build the actual
			// menu.
			this.mMenuTargetRibbonItem = targetItem;
			return new RibbonCommandItemCollection();
		}
		
		//-------------------------------------------------------------------------------
		[PrivateUseOnly()]
		public virtual void ClearMenuTargetItem()
		{
			this.mMenuTargetRibbonItem = null;
		}

		//-------------------------------------------------------------------------------
		// ICloneable Members
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		object ICloneable.Clone()
		{
			// Activator.CreateInstance needs a public parameterless constructor on the runtime
			// type and throws MissingMethodException when there is none.
			ToolBarSource toolBarSource = (ToolBarSource)Activator.CreateInstance(this.GetType());
			toolBarSource.CopyFrom(this);
			return toolBarSource;
		}

		//-------------------------------------------------------------------------------
		// Virtual Methods
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(Autodesk.Internal.Windows.ToolBars.ToolBarPopupPlacementMode.Bottom)]
		public virtual Autodesk.Internal.Windows.ToolBars.ToolBarPopupPlacementMode CustomizeMenuPlacement
		{
			get
			{
				return Autodesk.Internal.Windows.ToolBars.ToolBarPopupPlacementMode.Bottom;
			}
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(null)]
		public virtual string CustomizeCaption
		{
			get
			{
				return this.mstrCustomizeCaption;
			}
			set
			{
				// String equality compares values and is null-safe, so setting an equal string
				// raises nothing.
				if (this.mstrCustomizeCaption == value) return;

				this.mstrCustomizeCaption = value;
				this.NotifyPropertyChanged("CustomizeCaption");
			}
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		public virtual RibbonItemCollection CustomizeVisibilityItems
		{
			get
			{
				// Returns the toolbar's own Items, so the customize visibility list is the content
				// itself unless a derived type overrides this.
				return this.Items;
			}
		}

		[InternalUseOnly()]
		[DefaultValue(false)]
		public bool AreCustomizeVisiblityItemPositionsFixed
		{
			get
			{
				// Saved by CaptureState and restored by ApplyState along with the item order.
				return this.mbFixedItemPositions;
			}
			set
			{
				if (value == this.mbFixedItemPositions) return;
				this.mbFixedItemPositions = value;
				this.NotifyPropertyChanged("AreCustomizeVisiblityItemPositionsFixed");
			}
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		public virtual RibbonItemCollection CustomizeCommands
		{
			get
			{
				return this.mCommands;
			}
			set
			{
				if (Object.ReferenceEquals(this.mCommands, value)) return;

				this.mCommands.CollectionChanged -= new NotifyCollectionChangedEventHandler(this.Commands_CollectionChanged);

				// Null is replaced with a fresh empty collection, so the base getter never returns
				// null. IsCustomizeButtonVisible relies on that when it reads Count.
				if (value != null)
				{
					this.mCommands = value;
				}
				else
				{
					this.mCommands = new RibbonItemCollection();
				}

				this.mCommands.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Commands_CollectionChanged);

				this.NotifyPropertyChanged("CustomizeCommands");
				this.NotifyPropertyChanged("IsCustomizeButtonVisible");
			}
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(false)]
		public virtual bool HasCustomizeCommand
		{
			get
			{
				return this.mbHasCustomizeCommand;
			}
			set
			{
				if (this.mbHasCustomizeCommand == value) return;
				this.mbHasCustomizeCommand = value;
				this.NotifyPropertyChanged("HasCustomizeCommand");
				// IsCustomizeButtonVisible is computed from this flag and has no setter, so its
				// change must be announced here.
				this.NotifyPropertyChanged("IsCustomizeButtonVisible");
			}
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(null)]
		public virtual RibbonCommandItem CustomizeCommand
		{
			get
			{
				return this.mCustomizeCommand;
			}
			set
			{
				if (Object.ReferenceEquals(this.mCustomizeCommand, value)) return;

				this.mCustomizeCommand = value;
				this.NotifyPropertyChanged("CustomizeCommand");
			}
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		[DefaultValue(true)]
		public virtual bool CanUserControlContent
		{
			get
			{
				return this.mbCanUserControlContent;
			}
			set
			{
				if (this.mbCanUserControlContent == value) return;

				this.mbCanUserControlContent = value;
				this.NotifyPropertyChanged("CanUserControlContent");
				// As with HasCustomizeCommand, the computed visibility depends on this flag and is
				// re-announced with it.
				this.NotifyPropertyChanged("IsCustomizeButtonVisible");
			}
		}

		internal virtual void ApplyToolBarKeyTip(Autodesk.Private.Windows.ToolBars.ToolBarControl toolBar, bool isOverflowPanel)
		{
			// The base applies no key tip; the calls only mark the parameters as used. Derived
			// types override to assign key tips.
			Autodesk.Private.Windows.RibbonUtil.UnreferencedParameter(toolBar);
			Autodesk.Private.Windows.RibbonUtil.UnreferencedParameter(isOverflowPanel);
		}

		internal virtual void RestoreRibbonItemKeyTip(Autodesk.Private.Windows.ToolBars.ToolBarControl toolBar, bool isOverflowPanel)
		{
			//restore keytip
			foreach (RibbonItem item in this.Items)
			{
				// Hidden items are skipped entirely.
				if (item.IsVisible)
				{
					// Restores only items on the side being processed. With isOverflowPanel true,
					// only items in the toolbar's overflow list; with false, only those on the
					// main bar. A null toolbar restores nothing.
					if (toolBar != null && isOverflowPanel == toolBar.OverflowItems.Contains(item))
					{
						item.RestoreKeyTip();
					}
				}
			}
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		public string SaveState()
		{
			// A fresh filer is used per call, so the XML holds only this toolbar's state.
			Autodesk.Private.Windows.XmlFiler filer = new Autodesk.Private.Windows.XmlFiler();
			filer.MoveToRoot();

			//create the children nodes.
			filer.CreateNode("Content");
			this.CaptureState(filer);

			// Returns the serialized XML text that LoadState accepts.
			return filer.Save();
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		public void LoadState(string xml)
		{
			Autodesk.Private.Windows.XmlFiler filer = new Autodesk.Private.Windows.XmlFiler();
			filer.MoveToRoot();

			// The XML is loaded after positioning at the root.
			filer.Load(xml);
			// Moves to the first child, the Content node SaveState writes. With no child, nothing
			// is applied and the current items stay.
			if (filer.MoveToFirstChild())
			{
				this.ApplyState(filer, false);
			}
		}

		//-------------------------------------------------------------------------------
		[PrivateUseOnly()]
		internal virtual void ApplyState(Autodesk.Private.Windows.XmlFiler filer, bool fromRibbonContext)
		{
			// The push and pop around the body restore the filer's position for the caller,
			// whatever the body moved to.
			filer.PushCurrentNode();
			if (filer.MoveToNode("Items"))
			{
				//reorder flag
				bool b = this.AreCustomizeVisiblityItemPositionsFixed;
				// The flag is seeded with its current value and passed by ref, so the read
				// replaces it only when the saved value is there.
				filer.ReadBoolean("AreCustomizeVisiblityItemPositionsFixed", ref b);
				this.AreCustomizeVisiblityItemPositionsFixed = b;

				int count = 0;
				// Count only decides whether to rebuild. Its value is not used to size or check
				// the loop, which walks whatever child nodes exist.
				if (filer.ReadInt("Count", ref count))
				{
					filer.PushCurrentNode();
					if (filer.MoveToFirstChild())
					{
						// Items are cleared only once a first child node is found, so an Items
						// node with no children leaves the current content in place.
						this.Items.Clear();
						do
						{
							// A non-empty cookie marks a saved item. ComponentManager resolves it
							// to the live object, and cookies that don't resolve to a RibbonItem
							// are dropped without error.
							string cookie = filer.CurrentNodeCookie;
							if (!string.IsNullOrEmpty(cookie))
							{
								RibbonItem item = ComponentManager.GetObjectFromCookie(cookie) as RibbonItem;
								if (item != null)
								{
									// Saved visibility is applied before the item is added, and
									// the add goes through OnCanInsertItem, so a duplicate Id is
									// rejected there.
									this.ApplyState(filer, item, fromRibbonContext);
									this.Items.Add(item);
								}
							}
							else if (filer.CurrentNode.Name.Equals("Separator"))
							{
								RibbonSeparator separator = new RibbonSeparator();
								this.ApplyState(filer, separator);
								this.Items.Add(separator);
							}
						} while (filer.MoveToNextSibling());
					}
					filer.PopCurrentNode();
				}
			}
			filer.PopCurrentNode();		
		}

		//-------------------------------------------------------------------------------
		[PrivateUseOnly()]
		internal virtual void CaptureState(Autodesk.Private.Windows.XmlFiler filer)
		{
			filer.PushCurrentNode();
			if (filer.MoveToNode("Items"))
			{
				// A reused Items node is emptied first, so entries from an earlier save don't mix
				// with the new ones.
				filer.CurrentNode.RemoveAll();
			}
			else
			{
				filer.CreateNode("Items");
			}
	
			// Count includes every item, even one that CaptureState writes no node for. Example:
			// three items, one with no cookie and not a separator, give Count 3 but only two child
			// nodes.
			filer.WriteInt("Count", this.Items.Count);
			filer.WriteBoolean("AreCustomizeVisiblityItemPositionsFixed", this.AreCustomizeVisiblityItemPositionsFixed);
			foreach (RibbonItem item in this.Items)
			{
				// Calls the virtual per-item overload, so derived types control how each item is
				// written.
				this.CaptureState(filer, item);				
			}

			filer.PopCurrentNode();
		}

		//-------------------------------------------------------------------------------
		protected virtual void OnCanInsertItem(object sender, ValidateItemEventArgs e)
		{
		// Each check that fails marks the event invalid with an exception and returns. Later
		// checks then assume a non-null RibbonItem.
		if (e.Item == null)
			{
				this.HandleNullItemException(e);
				return;
			}
	
			RibbonItem item = e.Item as RibbonItem;
			if (item == null)
			{
				this.HandleNotARibbonItemException(e);
				return;
			}
	
			// Any existing item with the same Id blocks the insert, including the same instance
			// added twice.
			if (this.Items.Find(item.Id) != null)
			{
				this.HandleItemExistsException(item, e);
			}
		}

		//-------------------------------------------------------------------------------
		protected virtual void OnCanSetItem(object sender, ValidateItemEventArgs e)
		{
			if (e.Item == null)
			{
				this.HandleNullItemException(e);
				return;
			}
	
			RibbonItem item = e.Item as RibbonItem;
			if (item == null)
			{
				this.HandleNotARibbonItemException(e);
				return;
			}

			// A replacement may keep the Id of the slot it replaces. Example: in [A, B], setting
			// index 1 to a new item with Id B is allowed, but Id A is rejected because A exists at
			// another index. e.Index is read as an index into Items.
			if (this.Items.Find(item.Id) != null && string.CompareOrdinal(item.Id, this.Items[e.Index].Id) != 0)
			{
				this.HandleItemExistsException(item, e);
			}
		}

		//-------------------------------------------------------------------------------
		protected virtual void OnCanRemoveItem(object sender, ValidateItemEventArgs e)
		{
			if (e.Item == null)
			{
				this.HandleNullItemException(e);
				return;
			}

			RibbonItem item = e.Item as RibbonItem;
			if (item == null)
			{
				this.HandleNotARibbonItemException(e);
				return;
			}

			// Removal is refused only when neither this instance nor any item with its Id is
			// present. A different object sharing an Id with an existing item passes.
			if (!this.Items.Contains(item) && this.Items.Find(item.Id) == null)
			{
				this.HandleItemNotFoundException(item, e);
			}
		}
	
		//-------------------------------------------------------------------------------
		protected virtual void OnCanMoveItem(object sender, ValidateItemEventArgs e)
		{
			// The base allows every move. Derived types override to refuse one by setting IsValid
			// and Exception on e.
			Autodesk.Private.Windows.RibbonUtil.UnreferencedParameter(sender);
			Autodesk.Private.Windows.RibbonUtil.UnreferencedParameter(e);
		}

		//-------------------------------------------------------------------------------
		protected virtual void OnCanClearItems(object sender, ValidateItemEventArgs e)
		{
			// The base allows every clear; ApplyState's Clear relies on that.
			Autodesk.Private.Windows.RibbonUtil.UnreferencedParameter(sender);
			Autodesk.Private.Windows.RibbonUtil.UnreferencedParameter(e);
		}

		//-------------------------------------------------------------------------------
		// Utility Methods
		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		protected void NotifyPropertyChanged(string propertyName)
		{
			// No event is raised while there are no subscribers.
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		protected void HandleNullItemException(ValidateItemEventArgs e)
		{
			// Every Handle method marks the event invalid and attaches the exception that
			// describes the rejection.
			e.IsValid = false;
			e.Exception = new ArgumentNullException("e", "item can not be null");
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		protected void HandleNotARibbonItemException(ValidateItemEventArgs e)
		{
			e.IsValid = false;
			e.Exception = new ArgumentException("item is not a RibbonItem.");
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		protected void HandleItemExistsException(RibbonItem item, ValidateItemEventArgs e)
		{
			e.IsValid = false;
			e.Exception = new ArgumentException(string.Format("An item with the Id [{0}] already exists in the collection!", item.Id));
		}

		//-------------------------------------------------------------------------------
		[InternalUseOnly()]
		protected void HandleItemNotFoundException(RibbonItem item, ValidateItemEventArgs e)
		{
			e.IsValid = false;
			e.Exception = new ArgumentException(string.Format("Cannot find an item with Id {0} in the collection!", item.Id));
		}


		/// <summary>
		/// Copy items from source collection to target collection.
		/// </summary>
		[InternalUseOnly()]
		protected void CopyCollection(RibbonItemCollection target, RibbonItemCollection source)
		{
			// The target is emptied first, then refilled in source order with the same item
			// references. Each add goes through the target's own validation, if it has any.
			target.Clear();
			foreach (RibbonItem item in source)
			{
				target.Add(item);
			}
		}

		//-------------------------------------------------------------------------------
		[PrivateUseOnly()]
		internal virtual void CaptureState(Autodesk.Private.Windows.XmlFiler filer, RibbonItem item)
		{
			// Items with a cookie are saved as Item nodes with their visibility. Separators
			// without a cookie are saved with their style and width. Anything else writes no node,
			// and so cannot be restored.
			string cookie = ComponentManager.GetCookieForObject(item);
			if (!string.IsNullOrEmpty(cookie))
			{
				filer.PushCurrentNode();
				filer.CreateNode("Item", ComponentManager.GetCookieForObject(item));
				filer.WriteBoolean("IsVisible", item.IsVisible);
				filer.PopCurrentNode();
			}
			else if (item is RibbonSeparator)
			{
				filer.PushCurrentNode();
				RibbonSeparator separator = item as RibbonSeparator;
				filer.CreateNode("Separator", null, true);
				filer.WriteEnum("Style", typeof(RibbonSeparatorStyle), separator.SeparatorStyle);
				filer.WriteDouble("Width", separator.Width);
				filer.PopCurrentNode();
			}
		}

		[PrivateUseOnly()]
		internal virtual void ApplyState(Autodesk.Private.Windows.XmlFiler filer, RibbonItem item, bool fromRibbonContext)
		{
			// The base ignores fromRibbonContext; derived types may restore differently when
			// called from a ribbon.
			Autodesk.Private.Windows.RibbonUtil.UnreferencedParameter(fromRibbonContext);

			filer.PushCurrentNode();
			// Seeded with the current value and passed by ref, so a read that fails leaves the
			// item's visibility as it was.
			bool v = item.IsVisible;
			filer.ReadBoolean("IsVisible", ref v);
			item.IsVisible = v;
			filer.PopCurrentNode();		
		}

		//-------------------------------------------------------------------------------
		[PrivateUseOnly()]
		internal virtual void ApplyState(Autodesk.Private.Windows.XmlFiler filer, RibbonSeparator separator)
		{
			filer.PushCurrentNode();
			// The style is boxed so it can go through the object-typed ref parameter, and is cast
			// back to the enum after the read; width follows the same seed-then-read pattern.
			object v = separator.SeparatorStyle;
			filer.ReadEnum("Style", typeof(RibbonSeparatorStyle), ref v);
			separator.SeparatorStyle = (RibbonSeparatorStyle)v;
			double d = separator.Width;
			filer.ReadDouble("Width", ref d);
			separator.Width = d;
			filer.PopCurrentNode();
		}
		
	}
} 
