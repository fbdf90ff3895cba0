/*
 * Displays a list of ribbon panels and acts as both the start and the target of panel drag and
 * drop. A class handler catches the BeginDrag event of panel controls and routes it to the nearest
 * enclosing list. That list either drags its whole floating frame or starts a panel drag through
 * DragDropManager on the bound collection. While a drag passes over, CanDrop vets the data and
 * DropObject places insertion indicators; a drop commits the dragged panels and marks the shared
 * drag state as moved. The bound collection is found through ItemsSource, either directly or
 * behind a collection view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Autodesk.Internal.Windows;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    class RibbonPanelList : ItemsControl
    {
        public RibbonPanelList()
        {
            AllowDrop = true;
        }

        #region IsContextualProperty

        public bool IsFloating
        {
            get { return ((bool)GetValue(IsFloatingProperty)); }
            set { SetValue(IsFloatingProperty, value); }
        }

        /// <summary>
        /// Both flags inherit down the element tree and force measure and arrange of this element
        /// and its parent when they change.
        /// </summary>
        public static readonly DependencyProperty IsContextualProperty =
            DependencyProperty.Register("IsContextual", typeof(bool),
            typeof(RibbonPanelList), new FrameworkPropertyMetadata(false,
            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
            FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange |
            FrameworkPropertyMetadataOptions.Inherits ));

        #endregion //IsContextualProperty

        #region IsFloatingProperty

        public static readonly DependencyProperty IsFloatingProperty =
            DependencyProperty.Register("IsFloating", typeof(bool),
            typeof(RibbonPanelList), new FrameworkPropertyMetadata(false,
            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
            FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange |
            FrameworkPropertyMetadataOptions.Inherits));

        #endregion //IsFloatingProperty


        #region BeginDrag

        private RibbonPanelFrame mFloatingFrame = null;
        internal RibbonPanelFrame FloatingFrame
        {
            get
            {
                if (mFloatingFrame == null)
                {
                    // The ancestor is cached only once it is found, so the tree is searched again
                    // on each access while this list sits outside a frame.
                    mFloatingFrame = RibbonUtil.GetAncestor(this, typeof(RibbonPanelFrame)) as RibbonPanelFrame;
                }
                return (mFloatingFrame);
            }
        }

        static RibbonPanelList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonPanelList), new FrameworkPropertyMetadata(typeof(RibbonPanelList)));
            // Registered on RibbonPanelControl, so the handler runs for drags started in any panel
            // control; OnBeginDrag then works out which list should handle each one.
            EventManager.RegisterClassHandler(typeof(RibbonPanelControl),
                            RibbonPanelControl.BeginDragEvent, new EventHandler<BeginDragEventArgs>(OnBeginDrag));
        }

        private static void OnBeginDrag(object sender, BeginDragEventArgs args)
        {
            RibbonPanelControl panelCtrl = sender as RibbonPanelControl;
            // Contextual panels never start a drag; for other panels the drag is handed to the
            // closest RibbonPanelList above the panel control.
            if (panelCtrl != null && !panelCtrl.Panel.IsContextualPanel)
            {
                RibbonPanelList panelList = RibbonUtil.GetAncestor(panelCtrl, typeof(RibbonPanelList)) as RibbonPanelList;
                if (panelList != null)
                {
                    panelList.BeginDrag(panelCtrl, args);
                }
            }
        }

        private void BeginDrag(RibbonPanelControl panelCtrl, BeginDragEventArgs args)
        {
            RibbonPanelDraggableCollection panels = SourceCollection;
            if (panels == null)
            {
                // Without a draggable bound collection there are no panels to move.
                return;
            }

            // Holding Ctrl bypasses both lock modes. Otherwise, with LockDockedPanels set and a
            // docked panel, the first test is true and the drag is ignored; a floating panel is
            // held only by LockFloatingPanels.
            if (RibbonControl != null && !(RibbonUtil.IsControlKeyPressed))
            {
                if ((RibbonControl.LockMode & RibbonLockModes.LockDockedPanels) == RibbonLockModes.LockDockedPanels && !panelCtrl.Panel.IsFloating ||
                    (RibbonControl.LockMode & RibbonLockModes.LockFloatingPanels) == RibbonLockModes.LockFloatingPanels && panelCtrl.Panel.IsFloating)
                {
                    return;
                }
            }

            // A frame holding at most one panel is moved as a whole instead of pulling its panel
            // out.
            if (FloatingFrame != null && panels.Count <=1)
            {
                // If we're dragging a floating panel then convert the screen to the
                // floating frame's coordinate, to prevent change of position
                // after DoDragDrop.
                Point dragOriginScreen = this.PointToScreen(args.DragOrigin);
                dragOriginScreen = panels.FloatingFrame.PointFromScreen(dragOriginScreen);
                FloatingFrame.DoDragDrop(dragOriginScreen);
            }
            else
            {
                if (RibbonControl != null)
                {
                    // Closes any slide-out before the panel drag begins.
                    RibbonControl.UnpinAndCloseSlideOut();
                }

                DragDropManager.DoDragDrop(panels, panelCtrl, args.DragOrigin);
            }
        }

        private Orientation FrameOrientation
        {
            get
            {
                // Lists outside a floating frame are treated as horizontal.
                return (FloatingFrame != null ? FloatingFrame.Orientation : Orientation.Horizontal);
            }
        }
 
        #endregion //BeginDrag

        #region Drag and Drop

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            // CanDrop sets the drag effect either way; only an accepted drag updates the insertion
            // indicators.
            if( CanDrop(e) )
            {
                DropObject(e, true);
            }
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            Point screenPos = RibbonUtil.GetCursorPosition();
            // DragLeave also fires when the cursor crosses into child elements, so indicators are
            // removed only once the cursor is really outside this list or the drop was canceled.
            bool bInside = RibbonUtil.Contains(this, screenPos, -2, -2);
            if ( !bInside || DragDropManager.PanelDragDropState.DropResult == DragDropResult.DropCanceled)
            {
                DragDropManager.RemoveIndicatorPanels();
            }
        }

        private bool IsCursorInside()
        {
            return RibbonUtil.Contains(this, RibbonUtil.GetCursorPosition());
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);            
            if (CanDrop(e))
            {
                // Commits the dragged panels, then records the move in the shared drag state.
                DropObject(e, false);
                DragDropManager.PanelDragDropState.DropResult = DragDropResult.DropMoved;
            }
        }

        private bool CanDrop(DragEventArgs e)
        {
            // Effects start at None and the event is marked handled, so every early return below
            // leaves the drop refused.
            DragDropManager.PanelDragDropState.DropEffect = DragDropEffects.None;
            e.Handled = true;
            e.Effects = DragDropEffects.None;

            IDataObject dataObj = e.Data;
            if (dataObj == null)
            {
                return false;
            }
            else if (!dataObj.GetDataPresent(DragDropManager.DragFormatPanel))
            {
                return false;
            }
            else if (!DragDropManager.PanelDragDropState.IsDragging)
            {
                // Data in the panel format is accepted only while DragDropManager reports that a
                // panel drag is in progress.
                return false;
            }

            RibbonPanelCollection panels = dataObj.GetData(DragDropManager.DragFormatPanel)
                                                as RibbonPanelCollection;
            if (panels == null || panels.Count < 1)
            {
                return false;
            }

            RibbonPanel panel = panels[0];
            if (FloatingFrame != null)
            {
                // A list inside a frame that is itself being dragged refuses drops.
                if (FloatingFrame.IsDragging)
                {
                    return false;
                }

                // If we're droping a panel that belongs to the floating frame already,
                // don't accept the drop.
                foreach (RibbonPanel person in panels)
                {
                    if (FloatingFrame.Panels.Contains(person))
                        return false;
                }
            }

            // The shared state is given the same Move effect as the event.
            e.Effects = DragDropEffects.Move;
            DragDropManager.PanelDragDropState.DropEffect = DragDropEffects.Move;
            return true;
        }

        private bool DropObject(DragEventArgs e, bool bAsIndicator)
        {
            RibbonPanelCollection panels = e.Data.GetData(DragDropManager.DragFormatPanel)
                                                as RibbonPanelCollection;
            if (panels == null)
            {
                return (false);
            }

            RibbonPanelDraggableCollection sourceCollection = SourceCollection;

            if (bAsIndicator)
            {
                // Find the panel under the dragging location
                RibbonPanel indicatorPanel = null;
                FrameworkElement indicatorCtrl = null;
                // The element under the cursor is mapped to its item container so that the panel
                // it shows can be found.
                object item = InputHitTest(e.GetPosition(this));
                if (item != null)
                {
                    DependencyObject dependencyObj = ContainerFromElement(item as DependencyObject);
                    if (dependencyObj == null && item is Visual)
                    {
                        // If we choose to drop on the pane and not the panel, there may be no panel directly under the cursor.
                        // We must look for the panels within the pane instead.
                        PanelListView panelListViewControl = RibbonUtil.GetDescendantByType(item as Visual, typeof(PanelListView)) as PanelListView;
                        if (panelListViewControl != null)
                        {
                            Point positionOnScreen = PointToScreen(e.GetPosition(this));
                            dependencyObj = panelListViewControl.FindClosestElement(positionOnScreen);
                        }
                    }

                    if (dependencyObj != null)
                    {
                        indicatorCtrl = dependencyObj as FrameworkElement;
                        // The container is mapped back to its data item; if that is not a
                        // RibbonPanel, indicatorPanel stays null.
                        object itemData = ItemContainerGenerator.ItemFromContainer(dependencyObj);
                        indicatorPanel = itemData as RibbonPanel;
                    }
                }

                // The drop goes before the target when the cursor is in its first half along the
                // layout axis. Horizontally, a control 120 wide with the cursor at X 40 gives 40 <
                // 60 and insertBefore true, while at X 80 the panels go after it.
                bool insertBefore = false;
                if (indicatorCtrl != null)
                {
                    // Orientation comes from the floating frame, otherwise from the ribbon
                    // control, and otherwise defaults to horizontal.
                    Orientation ceOrientation = (FloatingFrame != null ? FrameOrientation :
                                                 RibbonControl != null ? RibbonControl.RibbonOrientation : Orientation.Horizontal);
                    Point indicatorPoint = e.GetPosition(indicatorCtrl);

                    if ((ceOrientation == Orientation.Horizontal && indicatorPoint.X < indicatorCtrl.ActualWidth / 2) ||
                        (ceOrientation == Orientation.Vertical && indicatorPoint.Y < indicatorCtrl.ActualHeight / 2))
                    {
                        insertBefore = true;
                    }
                }

                // With no target control, the indicator panels are added with a null target panel.
                DragDropManager.AddIndicatorPanels(sourceCollection, panels,
                                                (indicatorCtrl != null ? indicatorPanel : null), insertBefore);
            }
            else
            {
                // A real drop hands the panels to DragDropManager, which places them.
                DragDropManager.AddDroppedPanels(panels);
            }

            return (true);
        }
        #endregion //DragDrop

        #region RibbonControl

        internal RibbonControl RibbonControl
        {
            // Looked up again on every access rather than cached.
            get { return (RibbonControl.GetParentRibbonControl(this)); }
        }

        #endregion
        private RibbonPanelDraggableCollection SourceCollection
        {
            get
            {
                // Works when ItemsSource is the collection itself or an ICollectionView wrapped
                // around it; any other ItemsSource yields null.
                RibbonPanelDraggableCollection panels = ItemsSource as RibbonPanelDraggableCollection;

                if (panels == null)
                {
                    System.ComponentModel.ICollectionView view = ItemsSource as System.ComponentModel.ICollectionView;
                    if (view != null)
                        panels = view.SourceCollection as RibbonPanelDraggableCollection;
                }

                return (panels);
            }
        }
    }
}
