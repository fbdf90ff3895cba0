/*
 * Provides two buttons for the toolbar template. ToolBarOverflowButton closes the overflow panel
 * when Escape is pressed. ToolBarCustomizeButton is a toggle button that owns a
 * ToolBarCustomizeMenu and shares the toolbar's customization source with it. While the menu is
 * open, an item that becomes visible is moved to the end of the toolbar item list held in the
 * button's Tag.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;
using System.Windows.Automation.Peers;

namespace Autodesk.Private.Windows.ToolBars
{
    #region ToolBarOverflowButton

    [PrivateUseOnly]
    public class ToolBarOverflowButton : ContentPresenter
    {
        #region Dependency Property Accessors

        /// <summary>
        /// Gets whether a key tip is attached to the button within this button group
        /// </summary>
        public bool IsItemKeyTipActive
        {
            get { return RibbonItemStyle.GetIsItemKeyTipActive(this); }
            set { RibbonItemStyle.SetIsItemKeyTipActive(this, value); }
        }

        #endregion Dependency Property Accessors

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Make sure the Escape key is handled (i.e. causes the overflow panel to close)
            if (e.Key == Key.Escape)
            {
                // Closes the panel only when the templated parent is a ToolBarControl; otherwise
                // Escape does nothing here.
                ToolBarControl toolbar = TemplatedParent as ToolBarControl;
                if (toolbar != null)
                    toolbar.IsOverflowOpen = false;
            }
        }
    }

    #endregion ToolBarOverflowButton

    #region ToolBarCustomizeButton
    internal class ToolBarCustomizeButton : RibbonToggleButton, IRibbonPopup
    {
        #region ToolBarCustomizeButton Members

        #region Private Member Variables
        /// <summary>
        /// Always kept equal to the menu's CustomizationSource by the setter below.
        /// </summary>
        private Autodesk.Internal.Windows.ToolBars.IToolBarCustomization mSource;
        private ToolBarCustomizeMenu mMenu;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public ToolBarCustomizeButton()
        {
            // Fixed Id; the image comes from the ComponentManager resources.
            Id = "ID_ToolBarCustomize";
            Image = ComponentManager.Resources["ToolBarCustomizeButtonImage"] as ImageSource;
            IsToolTipEnabled = false;

            mMenu = new ToolBarCustomizeMenu();
        }
        #endregion

        #region Public Members

        #region IPopup intf

        /// <summary>
        /// Handlers are removed before the menu opens and added again afterwards, so every item
        /// present after opening has exactly one handler and items from before don't keep a
        /// subscription.
        /// </summary>
        public void OnOpened(EventArgs e)
        {
            DetachVisibilityEventHandlers();
            mMenu.OnOpened(e);
            AttachVisibilityEventHandlers();
        }

        public void OnClosed(EventArgs e)
        {
            // Closing does not detach the handlers; they stay until the next open.
            mMenu.OnClosed(e);
        }

        private void DetachVisibilityEventHandlers()
        {
            ToolbarCustomizeItem item;
            foreach (RibbonItem itemTemp in mMenu.Items)
            {
                item = itemTemp as ToolbarCustomizeItem;
                if (item != null)
                {
                    item.VisibilityChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnVisibilityChanged);
                }
            }
        }

        private void AttachVisibilityEventHandlers()
        {
            ToolbarCustomizeItem item;
            foreach (RibbonItem itemTemp in mMenu.Items)
            {
                item = itemTemp as ToolbarCustomizeItem;
                if (item != null)
                {
                    item.VisibilityChanged += new System.ComponentModel.PropertyChangedEventHandler(OnVisibilityChanged);
                }
            }
        }

        private void OnVisibilityChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ToolbarCustomizeItem item = sender as ToolbarCustomizeItem;

            // Only an item whose target is now visible gets moved.
            if (item != null && item.Target.IsVisible)
            {
                RibbonItem ribItem = item.Target;
                RibbonItemCollection items = Tag as RibbonItemCollection;

                // Reset the visibility item position in the toolbar..
                if (items != null && items.Find(ribItem.Id) != null && !CustomizationSource.AreCustomizeVisiblityItemPositionsFixed)
                {
                    // Moves the item to the last position: with [A, B, C] and B shown, the list
                    // becomes [A, C, B]. The move is skipped when the source fixes positions or
                    // the item isn't in the list.
                    items.Move(items.IndexOf(ribItem), items.Count - 1);
                }
            }
        }

        #endregion IPopup intf

        #region Properties

        /// <summary>
        /// <see cref="CustomizationSource"/>
        /// </summary>
        public Autodesk.Internal.Windows.ToolBars.IToolBarCustomization CustomizationSource
        {
            set
            {
                Autodesk.Internal.Windows.ToolBars.IToolBarCustomization iValue = value;

                mSource = iValue;
                // Setting the source also updates the menu, so both always refer to the same
                // source.
                mMenu.CustomizationSource = iValue;
            }
            get
            {
                return mSource;
            }
        }

        public ToolBarCustomizeMenu Menu
        {
            get
            {
                return mMenu;
            }
        }
        #endregion
        #endregion

        #endregion
    }
    #endregion ToolBarCustomizeButton
}
