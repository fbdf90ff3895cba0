/*
 * An ItemsControl whose template supplies a main items panel and an overflow panel, located by
 * part name. It exposes whether items have overflowed and whether the overflow area is open.
 * Setting IsOverflowOpen to true captures the mouse to this subtree. After that, an unhandled
 * mouse down or a button click inside either panel closes the overflow again, which releases
 * capture and drops keyboard focus held in the overflow panel. RibbonItemListPanel sets the
 * attached IsOverflowItem flag on each container during measure, and it writes HasOverflowItems
 * through the internal key. The panels and the RibbonControl are looked up lazily and cached.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Owner of the item panels; layout decisions are made by RibbonItemListPanel, and this class
    /// only tracks and reacts to the overflow state.
    /// </summary>
    internal class RibbonItemList : ItemsControl
    {
        /// <summary>
        /// Each property field is read from its key right after the key is registered. The
        /// read-only properties can therefore be written only through the internal keys.
        /// </summary>
        static RibbonItemList()
        {
            //
            // Register DependencyProperty metadata
            //
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonItemList), new FrameworkPropertyMetadata(typeof(RibbonItemList)));

            //
            // Register Attached Dependency Properties
            //
            IsOverflowItemPropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsOverflowItem", typeof(bool), typeof(RibbonItemList), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.Inherits));
            // IsOverflowItem is inherited, so every descendant of a container flagged as overflow
            // also reads true.
            IsOverflowItemProperty = IsOverflowItemPropertyKey.DependencyProperty;

            //
            // Register Dependency Properties
            //
            HasOverflowItemsPropertyKey = DependencyProperty.RegisterAttachedReadOnly("HasOverflowItems", typeof(bool), typeof(RibbonItemList), new FrameworkPropertyMetadata(false));
            // Registered as attached but surfaced only through the instance getter; it is written
            // from RibbonItemListPanel's measure via HasOverflowItemsPropertyKey.
            HasOverflowItemsProperty = HasOverflowItemsPropertyKey.DependencyProperty;

            // Binds two-way by default, so a bound source also sees the false written by
            // CloseOverflowPanel.
            IsOverflowOpenProperty = DependencyProperty.Register("IsOverflowOpen", typeof(bool), typeof(RibbonItemList), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnOverflowOpenChanged)));

            // Handle Click to close the overflow panel
            EventManager.RegisterClassHandler(typeof(RibbonItemList), Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseButtonDown), true);
            // The MouseDown handler is registered with handledEventsToo and then checks Handled
            // itself, while the Click handler only receives clicks not already handled.
            EventManager.RegisterClassHandler(typeof(RibbonItemList), ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        #region Private Methods
        /// <summary>
        /// While the overflow is open, SubTree capture routes presses outside the list to this
        /// element too, so any press no child has handled closes the overflow and is then consumed.
        /// </summary>
        private static void OnMouseButtonDown(Object sender, MouseButtonEventArgs e)
        {
            RibbonItemList panel = (RibbonItemList)sender;

            // If the event is not handled already...
            if (!e.Handled)
            {
                panel.CloseOverflowPanel();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Closes only for clicks whose source button sits inside this list's own main or overflow
        /// panel. The ancestor of each type is compared by identity, so buttons in a nested list,
        /// or outside both panels, leave it open. Clicks not raised by a ButtonBase are ignored.
        /// </summary>
        private static void OnButtonClick(Object e, RoutedEventArgs args)
        {
            RibbonItemList panel = (RibbonItemList)e;
            ButtonBase button = args.OriginalSource as ButtonBase;
            if (panel.IsOverflowOpen)
            {
                if (button != null)
                {
                    if (RibbonUtil.GetAncestor(button, typeof(RibbonItemListOverflowPanel)) == panel.RibbonItemListOverflowPanel ||
                        RibbonUtil.GetAncestor(button, typeof(RibbonItemListPanel)) == panel.RibbonItemListPanel)
                    {
                        panel.CloseOverflowPanel();
                    }
                }
            }
        }

        /// <summary>
        /// ClearValue drops the local value first. If some other value source still makes the
        /// property true, the explicit assignment then forces it to false.
        /// </summary>
        private void CloseOverflowPanel()
        {
            if (IsOverflowOpen)
            {
                ClearValue(IsOverflowOpenProperty);
                if (IsOverflowOpen)
                {
                    IsOverflowOpen = false;
                }
            }
        }
        #endregion // Private Methods

        #region IsOverflowItemProperty
        /// <summary>
        /// Throws on a null element; otherwise returns the effective (possibly inherited) flag.
        /// </summary>
        public static bool GetIsOverflowItem(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (bool)element.GetValue(IsOverflowItemProperty);
        }
        #endregion //IsOverflowItemProperty

        #region IsOverflowOpenProperty
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsOverflowOpen
        {
            get
            {
                return (bool)GetValue(IsOverflowOpenProperty);
            }
            set
            {
                SetValue(IsOverflowOpenProperty, value);
            }
        }

        /// <summary>
        /// Keeps mouse capture and focus in step with the open state; the close path undoes what
        /// the open path set up.
        /// </summary>
        private static void OnOverflowOpenChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            RibbonItemList ribbonItemList = (RibbonItemList)element;
            if ((bool)e.NewValue)
            {
                // SubTree capture lets elements inside the list keep getting mouse input while
                // presses elsewhere arrive here.
                Mouse.Capture(ribbonItemList, CaptureMode.SubTree);
            }
            else
            {
                RibbonItemListOverflowPanel overflowPanel = ribbonItemList.RibbonItemListOverflowPanel;
                // Clears focus only when it is inside the overflow panel, so a closed panel does
                // not keep keyboard input.
                if (overflowPanel != null && overflowPanel.IsKeyboardFocusWithin)
                {
                    Keyboard.Focus(null);
                }

                // Releases capture only if this list still owns it, leaving capture taken by
                // another element untouched.
                if (Mouse.Captured == ribbonItemList)
                {
                    Mouse.Capture(null);
                }
            }
        }
        #endregion //IsOverflowOpenProperty

        #region Internal Methods
        /// <summary>
        /// Writes through the internal key. The value is passed to SetValue unchanged, so it must
        /// be a bool.
        /// </summary>
        internal static void SetIsOverflowItem(DependencyObject element, object value)
        {
            element.SetValue(IsOverflowItemPropertyKey, value);
        }
        #endregion // Internal Methods

        #region HasOverflowItemsProperty

        // not settable externally
        // Read-only property. Used by Style to display a button overflow.
        public bool HasOverflowItems
        {
            get
            {
                return (bool)GetValue(HasOverflowItemsProperty);
            }
        }
        #endregion //HasOverflowItemsProperty

        #region Internal Properties
        /// <summary>
        /// If the template is not applied yet, the lookup returns null, which is not cached, so the
        /// next access tries again.
        /// </summary>
        internal RibbonItemListPanel RibbonItemListPanel
        {
            get
            {
                if (mRibbonItemListPanel == null)
                {
                    mRibbonItemListPanel = FindRibbonItemListPanel();
                }
                return mRibbonItemListPanel;
            }
        }

        internal RibbonItemListOverflowPanel RibbonItemListOverflowPanel
        {
            get
            {
                if (mRibbonItemListOverflowPanel == null)
                {
                    mRibbonItemListOverflowPanel = FindRibbonItemListOverflowPanel();
                }

                return mRibbonItemListOverflowPanel;
            }
        }

        /// <summary>
        /// Cached after the first non-null result of the visual-tree walk.
        /// </summary>
        internal RibbonControl RibbonControl
        {
            get
            {
                if (mRibbonControl == null)
                {
                    mRibbonControl = FindRibbonControl();
                }

                return mRibbonControl;
            }
        }
        #endregion // Internal Properties

        #region Private Methods
        /// <summary>
        /// Returns null when the part is absent, but throws NotSupportedException when a part with
        /// that name exists with another type.
        /// </summary>
        private RibbonItemListPanel FindRibbonItemListPanel()
        {
            DependencyObject panel = GetTemplateChild("PART_RibbonItemListPanel");
            RibbonItemListPanel tabListPanel = panel as RibbonItemListPanel;

            if ((panel != null) && (tabListPanel == null))
            {
                throw new NotSupportedException();
            }

            return tabListPanel;
        }

        private RibbonItemListOverflowPanel FindRibbonItemListOverflowPanel()
        {
            DependencyObject panel = GetTemplateChild("PART_RibbonItemListOverflowPanel");
            RibbonItemListOverflowPanel tabListOverflowPanel = panel as RibbonItemListOverflowPanel;

            if ((panel != null) && (tabListOverflowPanel == null))
            {
                throw new NotSupportedException();
            }

            return tabListOverflowPanel;
        }

        /// <summary>
        /// Walks visual parents and stops at the first RibbonControl, or at the first
        /// RibbonPanelControl that already knows its RibbonControl. A panel control without one is
        /// passed over. Returns null when neither is found, for example before the list is in a
        /// visual tree.
        /// </summary>
        private RibbonControl FindRibbonControl()
        {
            DependencyObject current = VisualTreeHelper.GetParent(this);

            while (current != null)
            {
                if (current is RibbonControl)
                {
                    return (RibbonControl)current;
                }
                else if (current is RibbonPanelControl)
                {
                    RibbonPanelControl ribbonPanelControl = (RibbonPanelControl)current;

                    if (ribbonPanelControl.RibbonControl != null)
                    {
                        return ribbonPanelControl.RibbonControl;
                    }
                }
                current = VisualTreeHelper.GetParent(current);
            }

            return null;
        }
        #endregion // Private Methods

        #region Fields
        /// <summary>
        /// Caches filled on first successful lookup by the properties above.
        /// </summary>
        private RibbonItemListPanel mRibbonItemListPanel;
        private RibbonItemListOverflowPanel mRibbonItemListOverflowPanel;
        private RibbonControl mRibbonControl;

        /// <summary>
        /// Internal keys so only code in this assembly can set the read-only properties.
        /// </summary>
        internal static readonly DependencyPropertyKey IsOverflowItemPropertyKey;
        public static readonly DependencyProperty IsOverflowItemProperty;
        internal static readonly DependencyPropertyKey HasOverflowItemsPropertyKey;
        public static readonly DependencyProperty HasOverflowItemsProperty;
        public static readonly DependencyProperty IsOverflowOpenProperty;
        #endregion // Fields
    }
}
