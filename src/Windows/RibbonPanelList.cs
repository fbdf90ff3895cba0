using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

using System.Windows.Threading;

namespace Autodesk.Windows
{
    /// <summary>
    /// An itemscontrol for displaying contextual/merged/regular ribbon panels.
    /// </summary>
    internal class RibbonPanelList : ItemsControl
    {
        #region Attached Properties

        /// <summary>
        /// DependencyProperty for IsContextual
        /// </summary>
        public static readonly DependencyProperty IsContextualProperty;

        /// <summary>
        /// DependencyProperty for IsFloating
        /// </summary>
        public static readonly DependencyProperty IsFloatingProperty;

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes static members by registering attached properties.
        /// </summary>
        static RibbonPanelList()
        {
            IsContextualProperty = DependencyProperty.Register("IsContextual", typeof(bool),
                typeof(RibbonPanelList),
                new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                FrameworkPropertyMetadataOptions.AffectsParentArrange |
                FrameworkPropertyMetadataOptions.Inherits));

            IsFloatingProperty = DependencyProperty.Register("IsFloating", typeof(bool),
                typeof(RibbonPanelList),
                new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                FrameworkPropertyMetadataOptions.AffectsParentArrange |
                FrameworkPropertyMetadataOptions.Inherits));
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor
        /// </summary>
        public RibbonPanelList()
        {
            AllowDrop = true;
        }
        
        #endregion

        #region Public Properties

        /// <summary>
        /// Is this a contextual panel list
        /// </summary>
        public bool IsContextual
        {
            get
            {
                return (bool)GetValue(IsContextualProperty);
            }
            set
            {
                SetValue(IsContextualProperty, value);
            }
        }

        /// <summary>
        /// Is this a floating panel list
        /// </summary>
        public bool IsFloating
        {
            get
            {
                return (bool)GetValue(IsFloatingProperty);
            }
            set
            {
                SetValue(IsFloatingProperty, value);
            }
        }

        internal RibbonPanelFrame FloatingFrame
        {
            get
            {
                if( mFloatingFrame == null)
                {
                    mFloatingFrame = TemplatedParent as RibbonPanelFrame;
                }

                return mFloatingFrame;
            }
        }

        private Orientation FrameOrientation
        {
            get
            {
                if (FloatingFrame == null)
                    return Orientation.Horizontal;

                return FloatingFrame.FrameOrientation;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Handle drag over by showing indicator panels where the
        /// dragged panels would be dropped.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            // Make sure the cursor reflects the drop capabilities
            if (CanDrop(e))
            {
                DropObject(e, true);
            }
        }

        /// <summary>
        /// Handle drag leave by removing the indicator panels once the
        /// cursor has left this panel list.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);

            Point cursorPosition = RibbonUtil.GetCursorPosition();

            bool contains = RibbonUtil.Contains(this, cursorPosition);

            // If the drop target is outside of this panel list completely
            // We may want to remove the indicator panel (eg. on drag cancel)
            if (!contains ||
                RibbonControl.PanelDragDropState.DropResult == DragDropResult.DropCanceled)
            {
                RemoveIndicatorPanels();
                return;
            }

            // This timer will check to see if the user really wants to remove the indicator,
            // or if they are merely passing back through, as might happen if they lay out panels
            // around the inside of the ribbon and the ribbon ends up with a row wrap.
            if (mRemoveIndicatorTimer == null)
            {
                mRemoveIndicatorTimer = new DispatcherTimer();
                mRemoveIndicatorTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                mRemoveIndicatorTimer.Tick += new EventHandler(RemoveIndicatorTimer_Tick);
            }

            mRemoveIndicatorTimer.Start();
        }

        void RemoveIndicatorTimer_Tick(object sender, EventArgs e)
        {
            // If we get here we have waited the 500 ms, and the cursor is maybe up in the
            // top part where the actual tabs are.  If not, we will remove the indicator panel.
            if (!IsCursorInside())
                RemoveIndicatorPanels();
        }

        private bool IsCursorInside()
        {
            return RibbonUtil.Contains(this, RibbonUtil.GetCursorPosition());
        }

        private void RemoveIndicatorPanels()
        {
            if (mRemoveIndicatorTimer != null && mRemoveIndicatorTimer.IsEnabled)
            {
                mRemoveIndicatorTimer.Stop();
            }

            RibbonPanelDraggableCollection panelCollection =
                ItemsSource as RibbonPanelDraggableCollection;

            if (panelCollection == null)
            {
                ICollectionView view = ItemsSource as ICollectionView;

                if (view != null)
                {
                    panelCollection = view.SourceCollection as RibbonPanelDraggableCollection;
                }
            }

            if (panelCollection != null)
            {
                panelCollection.RemoveIndicatorPanels();
            }
        }

        /// <summary>
        /// Handle drop by moving the dragged panels into this panel list.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);

            if (mRemoveIndicatorTimer != null && mRemoveIndicatorTimer.IsEnabled)
            {
                mRemoveIndicatorTimer.Stop();
            }

            if (CanDrop(e))
            {
                DropObject(e, false);

                // this is not accurate to the operation, but we can't change it without breaking the external API
                // the true drag drop effect code is reliant on the return value of this OnDrop function.
                RibbonControl.PanelDragDropState.DropResult = DragDropResult.DropMoved;
            }
        }

        #endregion
        #region Private Methods
        
        /// <summary>
        /// Test to see if this item can be dropped in this panel list.
        /// </summary>
        /// <returns>
        /// True if can drop
        /// </returns>
        private bool CanDrop(DragEventArgs e)
        {
            // Adjust to indicate the dragging is not valid for dropping
            // here. We will reset this to CopyMove or Move if it is valid.
            RibbonControl.PanelDragDropState.DropEffect = DragDropEffects.None;

            IDataObject iData = e.Data;
            if (iData == null)
                return false;

            if (!iData.GetDataPresent(RibbonControl.DragFormatPanel))
                return false;
            
            e.Handled = true;
            e.Effects = DragDropEffects.None;

            // If we are not dragging, then you can not drop this here
            if (!RibbonControl.PanelDragDropState.IsDragging)
                return false;

            RibbonPanelCollection panels =
                iData.GetData(RibbonControl.DragFormatPanel) as RibbonPanelCollection;

            if (panels == null || panels.Count < 1)
                return false;

            // Cannot drop onto a floating frame that is being dragged, nor drop panels
            // that float alone or are already in that frame.
            if( FloatingFrame != null )
            {
                if (FloatingFrame.IsDragging)
                    return false;

                bool f = true;
                foreach (RibbonPanel p in panels)
                {
                    if (p.FloatAlone)
                    {
                        f = false;
                        break;
                    }
                    if (FloatingFrame.PanelsInternal.Contains(p))
                    {
                        f = false;
                        break;
                    }
                }
                
                foreach (RibbonPanel p in FloatingFrame.PanelsInternal)
                {
                    if (p.FloatAlone)
                    {
                        f = false;
                        break;
                    }
                }

                if (!f)
                    return f;

                if (FloatingFrame.AllowsTransparency)
                {
                     foreach (RibbonPanel p in panels)
                     {
                        if (p.Source != null && p.Source.HasHwndOrWinFormItem())
                        {
                            f = false;
                            break;
                        }
                     }

                    if (!f)
                        return f;
                }
            }

            //它主要控制:上下文与非上下文的Ribbonpanel位置不能够挪动
            RibbonPanel firstPanel = panels[0];

            bool canDrop = true;
            RibbonTab panelTab = firstPanel.Tab;
            if (panelTab != null)
            {
                bool isPanelMergedContextual = firstPanel.IsMergedContextualPanel;
                if (FloatingFrame != null)
                {
                    canDrop = FloatingFrame.Tab == panelTab;
                }
                else
                {
                    canDrop = IsContextual ? isPanelMergedContextual : !isPanelMergedContextual;
                }
            }

            if (!canDrop)
                return false;

            if (canDrop)
            {
                // Set the final indication that this is a move operation, and do not
                // allow the end of the operation to return with Canceled.
                e.Effects = DragDropEffects.Move;
                RibbonControl.PanelDragDropState.DropEffect = DragDropEffects.Move;
            }

            return canDrop;
        }

        /// <summary>
        /// Drop data and move the panel into the new location within this panel list.
        /// </summary>
        /// <param name="e"></param>
        /// <returns>
        /// True if drop success otherwise False
        /// </returns>
        private bool DropObject(DragEventArgs e, bool bAsIndicator)
        {
            RibbonPanelCollection panels =
                e.Data.GetData(RibbonControl.DragFormatPanel) as RibbonPanelCollection;

            if (panels == null)
                return false;

            RibbonPanelDraggableCollection collection = ItemsSource as RibbonPanelDraggableCollection;
            if (collection == null)
            {
                ICollectionView view = ItemsSource as ICollectionView;

                if (view != null)
                {
                    collection = view.SourceCollection as RibbonPanelDraggableCollection;
                }

                if (collection == null)
                    return false;
            }

            if ( bAsIndicator )
            {
                RibbonPanel targetPanel = null;
                FrameworkElement targetPanelElement = null;

                // Which element received this drag/drop event
                object hitObject = InputHitTest(e.GetPosition(this));

                if (hitObject != null)
                {
                    DependencyObject container = ContainerFromElement(hitObject as DependencyObject);
                    if (container != null)
                    {
                        targetPanelElement = (container as FrameworkElement);
                        object targetObject = ItemContainerGenerator.ItemFromContainer(container);
                        targetPanel = targetObject as RibbonPanel;
                    }
                }

                // The starting position of the floating indicator will
                // be 'before' the panel it was dropped on if it is dropped
                // on the left/top half of that panel.
                bool bAddBefore = false;

                if (targetPanelElement != null)
                {
                    Orientation orientation = FrameOrientation;
                    Point ptRel = e.GetPosition(targetPanelElement);

                    if ((orientation == Orientation.Horizontal &&
                        ptRel.X < targetPanelElement.ActualWidth / 2.0) ||
                        (orientation == Orientation.Vertical &&
                        ptRel.Y < targetPanelElement.ActualHeight / 2.0))

                    {
                        bAddBefore = true;
                    }
                }

                collection.AddIndicatorPanels(panels, targetPanelElement != null ?
                    targetPanel : null, bAddBefore );
            }
            else
            {
                collection.AddDroppedPanels( panels );
            }

            return true;
        }

        #endregion

        #region Private Properties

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

        private RibbonControl FindRibbonControl()
        {
            DependencyObject o = VisualTreeHelper.GetParent(this);

            while (o != null)
            {
                if (o is RibbonControl)
                    return o as RibbonControl;

                //This is can be either the main ribbon or ribbon palette
                if( o is RibbonPanelControl )
                {
                    RibbonPanelControl control = o as RibbonPanelControl;

                    if (control.RibbonControl != null)
                        return control.RibbonControl;
                }

                o = VisualTreeHelper.GetParent(o);
            }

            return null;
        }
        #endregion

        #region MemberVariables

        RibbonPanelFrame mFloatingFrame = null;
        RibbonControl mRibbonControl = null;

        //
        // This timer is used to make sure the floating indicator is removed if the 
        // user paused while dragging over the drop td area.  It needs a timer, because
        // otherwise the drag to the area will go back and forth between the drop to td area
        // and the actual ribbon, which will not work acceptably when the user wants to create 
        // a row wrap in the ribbon.
        //
        private DispatcherTimer mRemoveIndicatorTimer = null;

        #endregion
    }

}
