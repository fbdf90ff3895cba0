/*
 * Panel collection that runs drag and drop of ribbon panels, either one panel from a tab or all
 * panels of a floating frame. DoDragDrop removes the dragged panel, shows a window following the
 * cursor, runs a blocking WPF drag, then floats, restores or repositions panels according to the
 * DropResult in RibbonControl.PanelDragDropState. During a drag, placeholder panels mark the
 * prospective drop spot, and AddDroppedPanels turns that spot into a position in the tab's Panels
 * list. The collection-changed handler keeps members' ParentCollection and FloatingFrame pointing
 * here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace Autodesk.Windows
{
    internal class RibbonPanelDraggableCollection : RibbonPanelCollection
    {
        public RibbonPanelDraggableCollection()
        {
            this.CollectionChanged += new NotifyCollectionChangedEventHandler(RibbonPanelDraggableCollection_CollectionChanged);
        }

        private RibbonTab mTab = null;
        private Point mDragStartPoint = new Point();
        private bool mbDragging = false;
        /// <summary>
        /// Index the dragged panel had before it was removed, or -1 for a whole-frame drag;
        /// AddIndicatorPanels uses it as the default placeholder spot.
        /// </summary>
        private int miDragPanelIndex = -1;
        private RibbonPanel mDropAtPanel = null;
        private bool mbDropBefore = false;
        /// <summary>
        /// Placeholder panels currently inserted into this collection, in order; null when none are
        /// shown.
        /// </summary>
        private RibbonPanelCollection mIndicatorPanels = null;
        /// <summary>
        /// Index of the first placeholder, or -1 when none are shown.
        /// </summary>
        private int mnIndicatorPanelsStartIndex = -1;
        private RibbonPanelFrame mFloatingFrame = null;
        /// <summary>
        /// True only when the drag window was created here and may be closed; false when the
        /// floating frame itself serves as the drag window.
        /// </summary>
        private bool mbCanDestroyDragDropWindow = false;
        private Window mDragDropWindow = null;

        public RibbonTab Tab
        {
            get
            {
                return this.mTab;
            }
            set
            {
                this.mTab = value;
            }
        }

        /// <summary>
        /// Setting the frame pushes it to every current panel; panels added later receive it from
        /// the collection-changed handler.
        /// </summary>
        public RibbonPanelFrame FloatingFrame
        {
            get
            {
                return this.mFloatingFrame;
            }
            set
            {
                this.mFloatingFrame = value;

                foreach (RibbonPanel panel in this.Items)
                {
                    panel.FloatingFrame = this.mFloatingFrame;
                }
            }
        }

        /// <summary>
        /// This setter and the DragPanelIndex setter mirror their values into the shared
        /// RibbonControl.PanelDragDropState.
        /// </summary>
        public bool IsDragging
        {
            get
            {
                return this.mbDragging;
            }
            set
            {
                this.mbDragging = value;
                RibbonControl.PanelDragDropState.IsDragging = value;
            }
        }

        public int DragPanelIndex
        {
            get
            {
                return this.miDragPanelIndex;
            }
            set
            {
                this.miDragPanelIndex = value;
                RibbonControl.PanelDragDropState.DragPanelIndex = value;
            }
        }

        /// <summary>
        /// Returns None without dragging when the collection is empty or the panel is not a member.
        /// A null control means every panel of the collection is dragged together with the floating
        /// frame.
        /// </summary>
        public DragDropEffects DoDragDrop(RibbonPanelControl dragPanelCtrl, Point dragStartPoint, MouseEventArgs e)
        {
            if (this.Count < 1)
            {
                return DragDropEffects.None;
            }

            RibbonPanel panel = null;

            if (dragPanelCtrl != null)
            {
                panel = dragPanelCtrl.Panel;
            }

            UIElement dragSource = new Button(); // just a dummy element for drag and drop

            if (dragSource == null)
            {
                return DragDropEffects.None;
            }

            int nDragPanelIndex = -1;

            if (panel != null)
            {
                nDragPanelIndex = this.IndexOf(panel);

                if (nDragPanelIndex < 0)
                {
                    return DragDropEffects.None;
                }
            }

            this.mDragStartPoint = dragStartPoint;

            GiveFeedbackEventHandler gfe = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
            dragSource.GiveFeedback += gfe;
            QueryContinueDragEventHandler qcde = new QueryContinueDragEventHandler(DragSource_QueryContinueDrag);
            dragSource.QueryContinueDrag += qcde;

            this.IsDragging = true;
            this.DragPanelIndex = nDragPanelIndex;
            this.CreateDragDropWindow(dragPanelCtrl);

            if (panel != null)
            {
                // Removing the panel leaves a gap at its old spot; its index stays in
                // DragPanelIndex so a cancelled drag can put it back.
                this.Remove(panel); // indicator
            }

            // there might be other drag source, let's reset the state first
            RibbonControl.PanelDragDropState.Reset();
            // DropFloated is the default: unless the result is changed during the drag, ending it
            // floats the panel.
            RibbonControl.PanelDragDropState.DropResult = DragDropResult.DropFloated;

            RibbonPanelCollection dropPanels = new RibbonPanelCollection();

            if (panel != null)
            {
                dropPanels.Add(panel);
            }
            else
            {
                RibbonUtil.CopyCollection(this, dropPanels);
            }

            DataObject dataObj = new DataObject(RibbonControl.DragFormatPanel, dropPanels, false);
            // DragDrop.DoDragDrop blocks until the drag ends, while GiveFeedback and
            // QueryContinueDrag fire on the dummy source.
            DragDropEffects result = DragDrop.DoDragDrop(dragSource, dataObj, DragDropEffects.Copy | DragDropEffects.Move);
            Point dropLocation = new Point(this.mDragDropWindow.Left, this.mDragDropWindow.Top);

            if (mDragDropWindow == null)
            {
                dropLocation = RibbonUtil.GetDraggedWindowPosition(this.mDragDropWindow, this.mDragStartPoint);
            }

            // make it closer to the header of the tab
            dropLocation.X -= 16;
            dropLocation.Y -= 2.66666;

            // A single panel dropped as floating goes to the window position in a new floating
            // group, with tab reorganisation suspended so the property changes apply as one
            // update.
            if (panel != null && RibbonControl.PanelDragDropState.DropResult == DragDropResult.DropFloated)
            {
                RibbonTab tab = this.Tab;

                if (tab != null)
                {
                    tab.SuspendPanelOrganizationUpdate();
                    panel.InitialFloatingLocation = dropLocation;
                    panel.IsFloating = true;
                    panel.FloatingGroup = tab.GetNewFloatingGroup();
                    tab.ResumePanelOrganizationUpdate(true);
                }
            }
            else if ((RibbonControl.PanelDragDropState.DropResult == DragDropResult.DropCanceled ||
                RibbonControl.PanelDragDropState.DropResult == DragDropResult.DropCopied) && panel != null)
            {
                // A cancelled or copied drag puts the panel back at its old index, or at the end
                // when that index is now past it; for example, old index 3 in a collection of 3
                // gives Add.
                if (nDragPanelIndex >= 0 && nDragPanelIndex < this.Count)
                {
                    this.Insert(nDragPanelIndex, panel);
                }
                else
                {
                    this.Add(panel);
                }
            }
            else if (this.FloatingFrame != null)
            {
                // Any other end of a whole-frame drag gives every panel the drop location as its
                // floating position.
                foreach (RibbonPanel p in this.Items)
                {
                    p.InitialFloatingLocation = dropLocation;
                }
            }

            // Cleanup runs for every outcome: the drag window first, then the drag flag, the
            // source handlers and the shared drag state.
            this.DestroyDragDropWindow();
            this.IsDragging = false;

            dragSource.GiveFeedback -= gfe;
            dragSource.QueryContinueDrag -= qcde;
            this.ResetDragState();
            return result;
        }

        /// <summary>
        /// Add the temperal panels while dragging
        /// </summary>
        /// <param name="dropPanels"></param>
        /// <param name="hitPanel"></param>
        /// <param name="bAddBefore"></param>
        public void AddIndicatorPanels(RibbonPanelCollection dropPanels, RibbonPanel hitPanel, bool bAddBefore)
        {
            // Hovering over a placeholder itself changes nothing, so the placeholders do not chase
            // their own position.
            if (hitPanel != null && hitPanel.ShowAsDropIndicator)
            {
                return;
            }

            if (dropPanels == null || dropPanels.Count < 1)
            {
                return;
            }

            // in case the drag panel is removed for indication, we should not add indicator panels on it
            // because the user can drag the panel and cancel it, which will cause the lose of the drop at
            // panel
            int nNewIndex = this.miDragPanelIndex;

            if (hitPanel != null)
            {
                // With a hit panel the spot is its index, or one past it when dropping after it;
                // for example, a hit at 2 with a drop after gives 3.
                nNewIndex = this.IndexOf(hitPanel);

                if (!bAddBefore)
                {
                    nNewIndex++;
                }

                this.mDropAtPanel = hitPanel;
                this.mbDropBefore = bAddBefore;
            }
            else if (this.mIndicatorPanels != null && this.mIndicatorPanels.Count > 0)
            {
                // Without a hit panel, placeholders already shown stay where they are.
                return;
            }

            // A negative index, as in a whole-frame drag with no hit panel, becomes 0, and the
            // first panel is recorded as the drop target if none was recorded yet.
            if (nNewIndex < 0)
            {
                nNewIndex = 0;

                if (this.mDropAtPanel == null && nNewIndex < this.Count)
                {
                    this.mDropAtPanel = this.Items[0];
                    this.mbDropBefore = true;
                }
            }

            if (this.mIndicatorPanels != null && this.mIndicatorPanels.Count > 0)
            {
                MoveIndicatorPanels(nNewIndex);
            }
            else
            {
                this.mIndicatorPanels = CreateIndicatorPanels(dropPanels, nNewIndex);
            }
        }

        public void RemoveIndicatorPanels()
        {
            if (this.mIndicatorPanels != null)
            {
                foreach (RibbonPanel panel in this.mIndicatorPanels)
                {
                    this.Remove(panel);
                }

                this.mIndicatorPanels.Clear();
                this.mIndicatorPanels = null;
                this.mnIndicatorPanelsStartIndex = -1;
            }
        }

        public void MoveIndicatorPanels(int nNewIndex)
        {
            if (this.mIndicatorPanels == null || this.mIndicatorPanels.Count < 1)
            {
                return;
            }

            // Nothing moves when the new index falls inside the current run, from the start up to
            // start plus count, since the placeholders already fill that spot.
            if (nNewIndex < 0 || (nNewIndex >= this.mnIndicatorPanelsStartIndex &&
                nNewIndex < this.mnIndicatorPanelsStartIndex + this.mIndicatorPanels.Count))
            {
                // no need to move
                return;
            }

            foreach (RibbonPanel panel in this.mIndicatorPanels)
            {
                this.Remove(panel);
            }

            // while removing, the index might be pushed
            if (this.mnIndicatorPanelsStartIndex < nNewIndex)
            {
                nNewIndex -= this.mIndicatorPanels.Count;
            }

            {
                int nIndex = nNewIndex;

                foreach (RibbonPanel panel in this.mIndicatorPanels)
                {
                    this.Insert(nIndex++, panel);
                }

                this.mnIndicatorPanelsStartIndex = nNewIndex;
            }
        }

        /// <summary>
        /// Commits a drop at the placeholders and does nothing unless some are shown. The panels
        /// are reordered in the tab's Panels list, not in this collection.
        /// </summary>
        public void AddDroppedPanels(RibbonPanelCollection dropPanels)
        {
            if (dropPanels == null || dropPanels.Count < 1)
            {
                return;
            }

            if (this.mIndicatorPanels == null || this.mIndicatorPanels.Count < 1)
            {
                return;
            }

            RibbonTab tab = dropPanels[0].Tab;

            if (tab == null)
            {
                return;
            }

            tab.SuspendPanelOrganizationUpdate();

            int nIndex = int.MaxValue;

            for (int i = 0; i < this.mIndicatorPanels.Count; i++)
            {
                int n = this.IndexOf(this.mIndicatorPanels[i]);

                if (n < nIndex)
                {
                    nIndex = n;
                }
            }

            if (nIndex < 0)
            {
                return;
            }

            RibbonPanel insertAfterPanel = null;
            bool bInsertBefore = false;

            // The anchor is the panel just in front of the run, dropped after; if the run starts
            // at 0, it is the first panel after the run, dropped before; a run filling the whole
            // collection has no anchor.
            if (nIndex > 0)
            {
                insertAfterPanel = this.Items[nIndex - 1];
            }
            else if (nIndex == 0 && this.mIndicatorPanels.Count < this.Count)
            {
                insertAfterPanel = this.Items[this.mIndicatorPanels.Count];
                bInsertBefore = true;
            }

            RibbonPanelCollection panels = tab.Panels;

            // Dropped panels leave the tab's list first, so the anchor's index is found without
            // them.
            foreach (RibbonPanel panel in dropPanels)
            {
                panels.Remove(panel);
            }

            int nPanelsAfterIndex = -1;

            if (insertAfterPanel != null)
            {
                nPanelsAfterIndex = panels.IndexOf(insertAfterPanel);
            }

            // When there is no anchor, or it is missing from the tab list, the index falls back to
            // 0.
            if (nPanelsAfterIndex < 0)
            {
                nPanelsAfterIndex = 0;
            }

            foreach (RibbonPanel panel in dropPanels)
            {
                if (bInsertBefore)
                {
                    panels.Insert(nPanelsAfterIndex, panel);
                }
                else
                {
                    if (nPanelsAfterIndex + 1 < panels.Count)
                    {
                        panels.Insert(nPanelsAfterIndex + 1, panel);
                    }
                    else
                    {
                        panels.Add(panel);
                    }
                }

                // A panel floats exactly when this collection has a floating frame, and it then
                // takes that frame's position and group.
                panel.IsFloating = (this.FloatingFrame != null);

                if (this.FloatingFrame != null)
                {
                    panel.InitialFloatingLocation = new Point(this.FloatingFrame.Left, this.FloatingFrame.Top);
                    panel.FloatingGroup = this.FloatingFrame.FloatingGroup;
                }

                // A panel docked into the tab is collapsed if it was expanded and not pinned.
                if (!panel.IsFloating && panel.IsExpanded && !panel.IsPinned)
                {
                    panel.IsExpanded = false;
                }

                // Advancing after each insert keeps dropped panels in their original order; an
                // anchor at 4 puts them at 5, 6 and so on, or at 4, 5 when inserting before it.
                nPanelsAfterIndex++;
            }

            tab.ResumePanelOrganizationUpdate(true);

            this.mIndicatorPanels.Clear();
            this.mIndicatorPanels = null;
            this.mnIndicatorPanelsStartIndex = -1;
        }

        /// <summary>
        /// Removed panels drop their ParentCollection and FloatingFrame only while these still
        /// point at this collection and its frame; added panels are adopted and refresh their title
        /// bar orientation.
        /// </summary>
        private void RibbonPanelDraggableCollection_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (RibbonPanel panel in e.OldItems)
                {
                    if (panel.ParentCollection != null && object.ReferenceEquals(panel.ParentCollection, this))
                    {
                        panel.ParentCollection = null;
                    }

                    if (panel.FloatingFrame != null && object.ReferenceEquals(panel.FloatingFrame, this.FloatingFrame))
                    {
                        panel.FloatingFrame = null;
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (RibbonPanel panel in e.NewItems)
                {
                    panel.ParentCollection = this;
                    panel.FloatingFrame = this.FloatingFrame;
                    panel.UpdateTitleBarOrientation();
                }
            }
        }

        private void DragSource_GiveFeedback(Object sender, GiveFeedbackEventArgs e)
        {
            // Default drag cursors are used only for a Copy effect; marking the event handled
            // keeps WPF from applying its default cursors for other effects.
            e.UseDefaultCursors = (e.Effects == DragDropEffects.Copy);
            e.Handled = true;
        }

        private void DragSource_QueryContinueDrag(Object sender, QueryContinueDragEventArgs e)
        {
            // Escape cancels the drag and records DropCanceled, which DoDragDrop reads to put the
            // panel back; otherwise the drag window follows the cursor on each query.
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
                RibbonControl.PanelDragDropState.DropResult = DragDropResult.DropCanceled;
            }
            else
            {
                UpdateDragDropWindowLocation();
            }
        }

        private void CreateDragDropWindow(RibbonPanelControl dragPanelCtrl)
        {
            this.mbCanDestroyDragDropWindow = false;

            if (dragPanelCtrl != null)
            {
                this.mDragDropWindow = RibbonUtil.CreateDragDropWindow(dragPanelCtrl);
                this.mbCanDestroyDragDropWindow = true;
                this.mDragDropWindow.Show();
            }
            else
            {
                // A whole-frame drag moves the floating frame itself, kept topmost while dragging.
                this.mDragDropWindow = this.FloatingFrame;
                this.mDragDropWindow.Topmost = true;
                bool hasHwndOrWinFormItem = false;

                foreach (RibbonPanel panel in this.FloatingFrame.PanelsInternal)
                {
                    if (panel.Source != null && panel.Source.HasHwndOrWinFormItem())
                    {
                        hasHwndOrWinFormItem = true;
                        break;
                    }
                }

                // The transparent extended style is added only when no panel in the frame holds an
                // HWND or WinForms item; DestroyDragDropWindow clears it again.
                if (!hasHwndOrWinFormItem)
                {
                    System.Windows.Interop.HwndSource source = PresentationSource.FromVisual(this.mDragDropWindow) as System.Windows.Interop.HwndSource;

                    if (source != null)
                    {
                        IntPtr hwnd = source.Handle;

                        if (hwnd != IntPtr.Zero)
                        {
                            int exStyle = Win32.GetWindowLong(hwnd, (int)WindowLongParam.EXTENDEDSTYLE);
                            Win32.SetWindowLong(hwnd, (int)WindowLongParam.EXTENDEDSTYLE, exStyle | (int)WindowsExStyles.TRANSPARENT); // to make it transparent
                        }
                    }
                }
            }

            this.UpdateDragDropWindowLocation();
        }

        private void DestroyDragDropWindow()
        {
            // A window not created here is not closed; it loses topmost and the transparent
            // extended style instead.
            if (this.mbCanDestroyDragDropWindow && this.mDragDropWindow != null)
            {
                this.mDragDropWindow.Close();
            }
            else
            {
                mDragDropWindow.Topmost = false;
                System.Windows.Interop.HwndSource source = PresentationSource.FromVisual(this.mDragDropWindow) as System.Windows.Interop.HwndSource;

                if (source != null)
                {
                    IntPtr hwnd = source.Handle;

                    if (hwnd != IntPtr.Zero)
                    {
                        int exStyle = Win32.GetWindowLong(hwnd, (int)WindowLongParam.EXTENDEDSTYLE);
                        Win32.SetWindowLong(hwnd, (int)WindowLongParam.EXTENDEDSTYLE, exStyle & ~((int)WindowsExStyles.TRANSPARENT)); // to remove transparent
                    }
                }
            }

            this.mDragDropWindow = null;
        }

        private void UpdateDragDropWindowLocation()
        {
            if (this.mDragDropWindow != null)
            {
                Point dropPoint = RibbonUtil.GetDraggedWindowPosition(this.mDragDropWindow, this.mDragStartPoint);
                this.mDragDropWindow.Left = dropPoint.X;
                this.mDragDropWindow.Top = dropPoint.Y;
            }
        }

        private void ResetDragState()
        {
            this.ResetLButtonDownPoint();
            RibbonControl.PanelDragDropState.Reset();
        }

        private void ResetLButtonDownPoint()
        {
            this.mDragStartPoint.X = this.mDragStartPoint.Y = 0;
        }

        /// <summary>
        /// Inserts one placeholder per dropped panel as a consecutive run from nIndex, appending
        /// once the end is reached, and records where the run starts. For example, 2 panels with
        /// nIndex 6 in a collection of 4 give a start of 4 and two appended placeholders.
        /// </summary>
        private RibbonPanelCollection CreateIndicatorPanels(RibbonPanelCollection dropPanels, int nIndex)
        {
            if (dropPanels.Count < 1)
            {
                mnIndicatorPanelsStartIndex = -1;

                return null;
            }

            mnIndicatorPanelsStartIndex = (nIndex < this.Count ? nIndex : this.Count);

            RibbonPanelCollection panels = new RibbonPanelCollection();

            foreach (RibbonPanel panel in dropPanels)
            {
                RibbonPanel newPanel = new RibbonPanel();

                newPanel.ShowAsDropIndicator = true;

                if (nIndex < this.Count)
                {
                    this.Insert(nIndex++, newPanel);
                }
                else
                {
                    this.Add(newPanel);
                }

                panels.Add(newPanel);
            }

            return panels;
        }
    }
}
