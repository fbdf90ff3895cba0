/*
 * Hosts a row of ribbon items as a WPF ItemsControl driven by a ToolBarSource, which supplies the
 * items, the context-menu content and the customization settings. The template must contain a main
 * panel and an overflow panel, which are located by part name. The main panel collapses items that
 * don't fit and lists them in OverflowItems, and IsOverflowOpen shows the overflow panel while
 * this control holds mouse capture. Class-level mouse and click handlers close that panel,
 * right-clicks build a context menu from the source, and dropped ribbon items are inserted into
 * the source's item list, so Source must be set before menus or drops are used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Input;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;

namespace Autodesk.Private.Windows.ToolBars
{
    /// <summary>
    /// Represents the toolbar element
    /// </summary>
    [PrivateUseOnly]
    [ContentProperty("Items")]
    public class ToolBarControl : ItemsControl, ICommandTarget
    {
        #region DependencyProperty

        /// <summary>
        /// Identifies the Source dependancy property
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ToolBarSource), typeof(ToolBarControl),
            new FrameworkPropertyMetadata(null, 
                    FrameworkPropertyMetadataOptions.AffectsMeasure | 
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                    FrameworkPropertyMetadataOptions.AffectsParentArrange, 
                    new PropertyChangedCallback(OnSourcePropertyChanged)));

        /// <summary>
        /// Identifies the CustomizeButton dependancy property key
        /// </summary>
        internal static readonly DependencyPropertyKey CustomizeButtonPropertyKey =
            DependencyProperty.RegisterReadOnly("CustomizeButton", typeof(ToolBarCustomizeButton), typeof(ToolBarControl),
            new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        /// <summary>
        /// Identifies the CustomizeButton dependancy property
        /// </summary>
        public static readonly DependencyProperty CustomizeButtonProperty =
           CustomizeButtonPropertyKey.DependencyProperty;

        /// <summary>
        /// OverflowItems holds the items that the main panel collapsed for lack of width, kept in
        /// toolbar order; HasOverflowItems is read-only and is written by that panel after each
        /// measure pass.
        /// </summary>
        internal static readonly DependencyProperty OverflowItemsProperty;
        internal static readonly DependencyPropertyKey HasOverflowItemsPropertyKey;
        public static readonly DependencyProperty HasOverflowItemsProperty;
        /// <summary>
        /// IsOverflowOpen binds two-way by default, and every change captures or releases the mouse
        /// in OnOverflowOpenChanged.
        /// </summary>
        public static readonly DependencyProperty IsOverflowOpenProperty;

        /// <summary>
        /// Template parts cached by the lazy accessors below after the first successful lookup.
        /// </summary>
        private ToolBarControlOverflowPanel mToolBarControlOverflowPanel;
        private ToolBarControlPanel mToolBarControlPanel;

        /// <summary>
        /// Registers the overflow properties, the default style key and the class handlers once per
        /// type, so every ToolBarControl instance shares them.
        /// </summary>
        static ToolBarControl()
        {
            IsOverflowOpenProperty =
                DependencyProperty.Register("IsOverflowOpen", typeof(bool), typeof(ToolBarControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnOverflowOpenChanged));

            OverflowItemsProperty =
                DependencyProperty.Register("OverflowItems", typeof(RibbonItemCollection), typeof(ToolBarControl),
                new FrameworkPropertyMetadata(null));

            HasOverflowItemsPropertyKey =
                DependencyProperty.RegisterReadOnly("HasOverflowItems", typeof(bool), typeof(ToolBarControl),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));

            HasOverflowItemsProperty = HasOverflowItemsPropertyKey.DependencyProperty;

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ToolBarControl),
                new FrameworkPropertyMetadata(typeof(ToolBarControl)));

            // The final true makes this handler run even for mouse-down events already marked
            // handled, although the handler itself acts only on unhandled ones.
            EventManager.RegisterClassHandler(typeof(ToolBarControl), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseButtonDown), true);
            // Click events bubble up from any button inside the template, including buttons on the
            // overflow panel.
            EventManager.RegisterClassHandler(typeof(ToolBarControl), ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
            // Register as a shortcut command target.
            InternalCommands.RegisterGenericCommandTarget(typeof(ToolBarControl));
        }

        private static void OnOverflowOpenChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            ToolBarControl bar = element as ToolBarControl;

            if ((bool)e.NewValue)
            {
                // SubTree capture sends all mouse input to this control while still letting its
                // descendants, such as overflow items, receive it; this is what lets
                // OnMouseButtonDown see clicks made outside the panel.
                Mouse.Capture(bar, CaptureMode.SubTree);
            }
            else
            {
                ToolBarControlOverflowPanel panel = bar.ToolBarControlOverflowPanel;
                // Clear out "KeyboardFocusWithin" that was set because the overflow panel contains the focus.
                if (panel != null && panel.IsKeyboardFocusWithin)
                {
                    Keyboard.Focus(null);
                }

                // Releases only a capture this control owns, so a capture taken by another element
                // is left alone.
                if (Mouse.Captured == bar)
                {
                    Mouse.Capture(null);
                }
            }
        }

        private static void OnMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            ToolBarControl sheet = (ToolBarControl)sender;
            if (!e.Handled && sheet != null)
            {
                // OriginalSource is the deepest element hit, which may be an overflow item rather
                // than the toolbar itself.
                UIElement src = e.OriginalSource as UIElement;

                // Close overflow panel when overflow panel is open and when (1) mouse is clicked inside panel's item;
                // or (2) mouse is clicked outside the panel and its items. Note that when toolbar control's overflow panel is open,
                // mouse is captured by ToolBarControl and mouse click anywhere on toolbar control, its overflow panel or its item on
                // overflow panel will come to this event handle.
                if ((src != null && RibbonUtil.GetAncestor(src, typeof(ToolBarControlOverflowPanel)) != sheet.ToolBarControlOverflowPanel) || e.RightButton != MouseButtonState.Pressed)
                {
                    // Only a right-click whose source is inside this control's own overflow panel,
                    // or that has no UIElement source, keeps the panel open.
                    sheet.CloseOverflowPanel();
                }

                // Every unhandled mouse down that reaches the toolbar is marked handled here,
                // whether or not the panel was closed.
                e.Handled = true;
            }
        }

        private static void OnButtonClick(object e, RoutedEventArgs args)
        {
            ToolBarControl bar = (ToolBarControl)e;
            Button src = args.OriginalSource as Button;

            // Close overflow panel when overflow panel is open and when (1) someone clicked a button inside panel
            // items; or (2) someone clicks a button inside panel container
            // Note that this covers the case when ToolBarControl shows up inside a regular .NET window and not
            // within AdWindow or RibbonWindow.
            if (bar != null)
            {
                // A button click under either the overflow panel or the main panel closes an open
                // overflow panel; clicks on buttons under neither panel leave it open.
                if(bar.IsOverflowOpen && src != null && ((RibbonUtil.GetAncestor(src, typeof(ToolBarControlOverflowPanel)) == bar.ToolBarControlOverflowPanel ||
                    RibbonUtil.GetAncestor(src, typeof(ToolBarControlPanel)) == bar.ToolBarControlPanel)))
                    bar.CloseOverflowPanel();
            }
        }

        /// <summary>
        /// Forwards to the virtual instance method so that derived classes can react to a new
        /// source.
        /// </summary>
        private static void OnSourcePropertyChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            ToolBarControl tbc = sender as ToolBarControl;
            if (tbc != null)
                tbc.OnSourceChanged(args);
        }

        #endregion

        #region Dependency Property Accessors
        public bool IsOverflowOpen
        {
            get { return (bool)GetValue(IsOverflowOpenProperty); }
            set { SetValue(IsOverflowOpenProperty, value); }
        }

        public bool HasOverflowItems
        {
            get { return (bool)GetValue(HasOverflowItemsProperty); }
        }

        public ToolBarSource Source
        {
            get { return (ToolBarSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// The setter is private: the constructor creates the collection once per instance, and
        /// afterwards only its contents change.
        /// </summary>
        internal RibbonItemCollection OverflowItems
        {
            get { return (RibbonItemCollection)GetValue(OverflowItemsProperty); }
            private set { SetValue(OverflowItemsProperty, value); }
        }

        /// <summary>
        /// Gets whether this toolbar control should use ComponentManager's theme
        /// colors or not. This is marked public so that it won't be a breaking change
        /// when it is really made public down the road.
        /// </summary>
        [PrivateUseOnly]
        public virtual bool UseComponentManagerTheme
        {
            // Always false here; a derived class may override it.
            get { return false; }
        }

        /// <summary>
        /// Gets the CustomizeButton that belongs to this 
        /// <see cref="ToolBarControl"/>
        /// </summary>
        internal ToolBarCustomizeButton CustomizeButton
        {
            get { return (ToolBarCustomizeButton)GetValue(CustomizeButtonProperty); }
            private set { SetValue(CustomizeButtonPropertyKey, value); }
        }

        internal ToolBarControlPanel ToolBarControlPanel
        {
            get
            {
                // Found by template part name on first use and then cached; if the template lacks
                // this part, the accessor throws instead of returning null.
                if (mToolBarControlPanel == null)
                {
                    mToolBarControlPanel = Template.FindName("PART_ToolBarControlPanel", this) as ToolBarControlPanel;
                    if (mToolBarControlPanel == null)
                    {
                        throw new NotSupportedException("PART_ToolBarControlPanel element is not found.");
                    }
                }

                return mToolBarControlPanel;
            }
        }

        internal ToolBarControlOverflowPanel ToolBarControlOverflowPanel
        {
            get
            {
                // Uses the same lookup, caching and exception as ToolBarControlPanel, for the
                // overflow panel part.
                if (mToolBarControlOverflowPanel == null)
                {
                    mToolBarControlOverflowPanel = Template.FindName("PART_ToolBarControlOverflowPanel", this) as ToolBarControlOverflowPanel;
                    if (mToolBarControlOverflowPanel == null)
                    {
                        throw new NotSupportedException("PART_ToolBarControlOverflowPanel is not found.");
                    }
                }

                return mToolBarControlOverflowPanel;
            }
        }

        #endregion Dependency Property Accessors

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public ToolBarControl()
        {
            RibbonItemStyle.Apply(this, "ToolBarItemStyle");

            // Each instance gets its own overflow collection and customize button, so two toolbars
            // never share them.
            OverflowItems = new RibbonItemCollection();
            CustomizeButton = new ToolBarCustomizeButton();

            // The three drag handlers all go through CanDrop, so the cursor feedback and the final
            // drop use the same format check.
            AllowDrop = true;
            DragEnter += new DragEventHandler(OnDragEnter);
            DragOver += new DragEventHandler(OnDragOver);
            Drop += new DragEventHandler(OnDrop);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the right-click menu for the given item, or for the whole toolbar when item is
        /// null, from the command items the source returns; both this control and the overflow
        /// panel use it. Returns null when the source offers nothing, which clears any previous
        /// menu when the result is assigned to ContextMenu. Requires Source to be set.
        /// </summary>
        internal ContextMenu GetContextMenu(RibbonItem item)
        {
            // Always clear the real context item of the current source
            Source.ClearMenuTargetItem();
            // The overflow button counts as no item, so right-clicking it shows the toolbar-wide
            // menu.
            if (item != null && item.Id != null && item.Id.Equals(QuickAccessToolBarSource.OverflowButtonId))
                item = null;
            RibbonCommandItemCollection cics = Source.GetContextMenuContent(item);

            if (cics == null || cics.Count == 0)
                return null;

            ContextMenu menu = new ContextMenu();

            MenuItem mi;
            // Each entry runs the shared GenericCommand with its command item as parameter and
            // this control as target, so execution goes through the ICommandTarget members at the
            // end of this class.
            foreach (RibbonCommandItem cic in cics)
            {
                mi = new MenuItem();
                mi.Header = cic.Text;
                mi.Command = InternalCommands.GenericCommand;
                mi.CommandParameter = cic;
                mi.CommandTarget = this;
                
                menu.Items.Add(mi);
            }

            return menu;
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);

            RibbonItem item = null;
            FrameworkElement src = e.OriginalSource as FrameworkElement;

            // Right-clicks inside the overflow panel are left to that panel's own handler, which
            // sets its own context menu.
            if (ToolBarControlOverflowPanel == RibbonUtil.GetAncestor(src, typeof(ToolBarControlOverflowPanel)))
                return;

            // The item comes from the clicked element's DataContext; an element without a
            // RibbonItem context yields the toolbar-wide menu.
            if (src != null)
                item = src.DataContext as RibbonItem;
            ContextMenu = GetContextMenu(item);

            if (!IsKeyboardFocusWithin)
                Keyboard.Focus(this);
        }

        /// <summary>
        /// Adds dropped ribbon items to Source.Items, choosing the position from where the drop
        /// landed: before the item that was hit, or at the end when the drop is on the overflow or
        /// customize button. A drop anywhere else adds nothing.
        /// </summary>
        private void OnDrop(object sender, DragEventArgs e)
        {
            // Repeats the format check, so a drop carrying unsupported data is ignored and the
            // effect stays None.
            if (!CanDrop(e))
                return;

            System.Windows.IDataObject ido = (System.Windows.IDataObject)e.Data;
            
            if (ido == null)
                return;

            // the next line could throw a COMException if the item that is
            // being dragged is from the browser and its source is a text selection.
            // VSTA-84105

            RibbonItemCollection ric = null;
            try
            {
                // Passing false turns off format conversion, so only data stored in exactly this
                // format is read.
                ric = ido.GetData(ComponentManager.RibbonItemDragFormat, false) as RibbonItemCollection;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // if we got a COM exception we will try to look at the inner data 
                // and get the content out of it.
                // VSTA-87765

                System.Reflection.FieldInfo fieldInfo =
                    ido.GetType().GetField("_innerData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                // The fallback uses reflection to walk two private _innerData fields down to a
                // Windows Forms DataObject; if any step is missing or of the wrong type, the
                // method returns without adding anything.
                if (fieldInfo == null)
                    return;

                // the type of the inner data is: ComDataObject
                // this means that the inner data contains another _innerData object in it which is
                // the type: System.Windows.Forms.DataObject

                object CDO = fieldInfo.GetValue(ido);

                fieldInfo =
                        CDO.GetType().GetField("_innerData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                if (fieldInfo == null)
                    return;

                object innerData = fieldInfo.GetValue(CDO);

                if (innerData == null)
                    return;

                System.Windows.Forms.DataObject idoWF = innerData as System.Windows.Forms.DataObject;

                if (idoWF == null)
                    return;
                
                // now we get the data from the new not fixed DataObject
                ric = idoWF.GetData(ComponentManager.RibbonItemDragFormat, false) as RibbonItemCollection;
            }
            
            // An empty or unreadable payload adds nothing.
            if (ric == null || ric.Count == 0)
                return;

            // If dropped onto existing item, insert at that index
            RibbonItem hitTestItem = GetHitTestItem(e);

            // The hit item must also be in Source.Items; a hit item the source doesn't hold falls
            // through to the button checks.
            if (hitTestItem != null && Source.Items.Find(hitTestItem.Id) != null)
            {
                int index = Source.Items.IndexOf(hitTestItem);
                // Inserting at the hit item's index places the dropped items before it and shifts
                // it to the right.
                AddItemsToSource(index, ric);
                return;
            }

            // If dropped onto the overflow button, add it to the end
            ToolBarOverflowButton overflowButton = Template.FindName("PART_ToolBarOverflowButton", this) as ToolBarOverflowButton;
            // Hit-tests at the drop point in the overflow button's own coordinates; a non-null
            // result means the pointer is over the button.
            if (overflowButton != null && overflowButton.InputHitTest(e.GetPosition(overflowButton)) != null)
            {
                AddItemsToSource(ric);
                return;
            }

            // If dropped onto the customize button, insert before it
            FrameworkElement src = e.OriginalSource as FrameworkElement;
            if (src != null)
            {
                RibbonItem item = src.DataContext as RibbonItem;
                // The customize button is recognised by the type of its element's DataContext, and
                // the dropped items are appended to the end of Source.Items.
                if (item != null && item is ToolBarCustomizeButton)
                {
                    AddItemsToSource(ric);
                    return;
                }
            }
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            // Runs on both enter and over so that Effects is refreshed at every drag position; the
            // return value is not needed here.
            CanDrop(e);
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            CanDrop(e);
        }

        private bool CanDrop(DragEventArgs e)
        {
            // Effects is reset first, so every path that rejects the data shows the no-drop
            // cursor.
            e.Effects = DragDropEffects.None;

            System.Windows.IDataObject ido = (System.Windows.IDataObject)e.Data;

            if (ido == null)
                return false;

            if (!ido.GetDataPresent(ComponentManager.RibbonItemDragFormat, false))
                return false;

            // Both copy and move are offered; the drag source decides which one applies.
            e.Effects = DragDropEffects.Copy | DragDropEffects.Move;
            return true;
        }

        private void AddItemsToSource(RibbonItemCollection items)
        {
            // Appends in collection order, so the dropped order is kept.
            foreach (RibbonItem item in items)
                Source.Items.Add(item);
        }

        private void AddItemsToSource(int index, RibbonItemCollection items)
        {
            // Insert in order, advancing the index so the dropped order is kept
            foreach (RibbonItem item in items)
            {
                // Example: with index 2 and dropped [A, B], A goes to 2 and B to 3, and the item
                // that was at 2 moves to 4.
                Source.Items.Insert(index, item);
                index++;
            }
        }

        private RibbonItem GetHitTestItem(DragEventArgs e)
        {
            // The hit element may be a nested part of an item's visual; ContainerFromElement
            // climbs to the item container holding it, and ItemFromContainer maps that container
            // back to its data item. Returns null if the result is not a RibbonItem.
            Object hitObj = this.InputHitTest(e.GetPosition(this));
            if (hitObj == null)
                return null;

            DependencyObject container = ContainerFromElement(hitObj as DependencyObject);

            if (container == null)
                return null;

            Object item = ItemContainerGenerator.ItemFromContainer(container);
            return item as RibbonItem;
        }

        /// <summary>
        /// Moves the customize button from the old source to the new one; Tag holds the new
        /// source's Items collection, which the customize button reorders when an item becomes
        /// visible.
        /// </summary>
        protected virtual void OnSourceChanged(DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == args.OldValue)
                return;

            if (args.OldValue != null)
            {
                ToolBarSource oldTb = args.OldValue as ToolBarSource;
                if (oldTb != null)
                {
                    // Clears both links, so the button stops reading and reordering the old
                    // source's items.
                    CustomizeButton.CustomizationSource = null;
                    CustomizeButton.Tag = null;
                }
            }

            if (args.NewValue != null)
            {
                ToolBarSource newTb = args.NewValue as ToolBarSource;
                if (newTb != null)
                {
                    // The customize menu receives the same source through the button's
                    // CustomizationSource setter.
                    CustomizeButton.CustomizationSource = newTb;
                    CustomizeButton.Tag = newTb.Items;
                }
            }

        }

        /// <summary>
        /// Closes the overflow panel without breaking a two-way binding on IsOverflowOpen; does
        /// nothing if the panel is already closed.
        /// </summary>
        private void CloseOverflowPanel()
        {
            if(IsOverflowOpen)
            {
                // Clear local value first if it is data binded. Otherwise, binded value does not go through and
                // backdoor closing the panel occurs.
                ClearValue(IsOverflowOpenProperty);
                // Still force to close overflow panel if its data binding happens not to close it.
                if (IsOverflowOpen)
                    IsOverflowOpen = false;
            }
        }
        #endregion

        #region ICommandTarget
        /// <summary>
        /// Commands raised from this control's context menu are executed by the ComponentManager's
        /// command handler.
        /// </summary>
        public System.Windows.Input.ICommand CommandHandlerInternal
        {
            get { return ComponentManager.CommandHandler; }
        }

        void ICommandTarget.OnPreviewExecute(object param)
        {
            // Lets the ComponentManager see a command parameter before the command executes.
            ComponentManager.OnPreviewExecute(param);
        }
        #endregion
    }
}
