/*
 * Runs the dragging of ribbon panels out of one panel collection and into another, or into a
 * floating state, using static fields that hold the state of a single drag at a time. DoDragDrop
 * takes the dragged panel out of its source collection, or takes every panel when a whole floating
 * frame is dragged. It shows a window that follows the cursor and blocks inside the WPF drag loop.
 * While the loop runs, AddIndicatorPanels inserts placeholder panels into the target collection
 * under the cursor to mark where the drop will land. After the loop, the result stored in
 * PanelDragDropState decides whether the panels replace those placeholders, become floating, or
 * return to their old place; the window, placeholders and state are then cleared.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;

using Autodesk.Windows;

using Autodesk.Internal;
namespace Autodesk.Private.Windows
{
	/// <summary>
	/// Every field is static, so this class supports one drag at a time and each call to DoDragDrop
	/// overwrites the state of the previous one.
	/// </summary>
	internal static class DragDropManager
	{
		#region Privates

         /// <summary>
         /// Data format name under which DoDragDrop packs the dragged RibbonPanelCollection into
         /// the DataObject; it is exposed through DragFormatPanel.
         /// </summary>
         private static readonly string msDragFormatPanel = "DragFormatPanel";
         private static readonly string msDragFormatTab = "DragFormatTab";


         /// <summary>
         /// Mouse position where the drag began, given to RibbonUtil.GetDraggedWindowPosition each
         /// time the drag window moves; ResetLButtonDownPoint sets it back to zero.
         /// </summary>
         private static System.Windows.Point mDragStartPoint;
         private static PanelDragDropState mPanelDragDropState = new PanelDragDropState();
         /// <summary>
         /// Either a new window built from the dragged element, or the source floating frame
         /// itself; mbCanDestroyDragDropWindow is true only in the first case and tells
         /// DestroyDragDropWindow whether to close the window or just undo its Topmost and
         /// extended-style changes.
         /// </summary>
         private static System.Windows.Window mDragDropWindow;
         private static bool mbCanDestroyDragDropWindow;


         /// <summary>
         /// Placeholder panels currently inserted into mCurrentTargetCollection, in insertion
         /// order; MoveIndicatorPanels shifts them as one contiguous block.
         /// </summary>
         private static RibbonPanelCollection mIndicatorPanels =
                                        new RibbonPanelCollection();

         /// <summary>
         /// Tabs marked IsHighlightedForDrop because a dropped panel belongs to a tab other than
         /// the target's; RemoveIndicatorPanels unmarks them.
         /// </summary>
         private static RibbonTabCollection mHighlightedTabs =
                                  new RibbonTabCollection();


         /// <summary>
         /// Collection the panels were taken from; read again after the drag loop to restore, float
         /// or reposition them.
         /// </summary>
         private static RibbonPanelDraggableCollection mSourceCollection;
         /// <summary>
         /// Collection that currently shows the placeholders; RemoveIndicatorPanels does not clear
         /// it, so it keeps the last target after a drag.
         /// </summary>
         private static RibbonPanelDraggableCollection mCurrentTargetCollection;
		#endregion

        /// <summary>
        /// Gets a value that represents the state of a panel being dragged or dropped.
        /// </summary>
        public static PanelDragDropState PanelDragDropState
        {
            get { return mPanelDragDropState; }
        }

		#region Internals

        /// <summary>
        /// Format string for drag-drop data for dragged panel.
        /// </summary>
        /// <value>Format string for drag-drop data for dragged panel.</value>
        internal static string DragFormatPanel
        {
            get { return msDragFormatPanel; }
        }


        /// <summary>
        /// Format string for drag-drop data for dragged tab.
        /// </summary>
        /// <value>Format string for drag-drop data for dragged tab.</value>
        internal static string DragFormatTab
        {
            get { return msDragFormatTab; }
        }

        internal static bool HasIndicatorPanels
        {
            // DoDragDrop uses this after the loop to turn a drop that would float into a move into
            // the target that is showing placeholders.
            get { return mCurrentTargetCollection != null && mIndicatorPanels.Count > 0; }
        }

		/// <summary>
		/// Blocks until the drag ends and returns the final effect. A null dragPanelCtrl means the
		/// whole source collection is dragged as a floating frame rather than a single panel.
		/// </summary>
		internal static DragDropEffects DoDragDrop(
			RibbonPanelDraggableCollection sourceCollection,
			 RibbonPanelControl dragPanelCtrl,
			 System.Windows.Point dragStartPoint)
		{
			if (sourceCollection == null)
			{
				throw new ArgumentNullException("sourceCollection", "source cannot be null");
			}

			// An empty source has nothing to drag, so no state is touched.
			if (sourceCollection.Count < 1)
			{
				return DragDropEffects.None;
			}

			mSourceCollection = sourceCollection;

			RibbonPanel dragPanel = null;
			if (dragPanelCtrl != null)
			{
				dragPanel = dragPanelCtrl.Panel;
			}

			// A new Button, not placed in any visual tree, acts as the drag source element whose
			// GiveFeedback and QueryContinueDrag events are handled during the loop.
			UIElement dragContext = new Button();

			if (dragContext == null)
			{
				return DragDropEffects.None;
			}

			// Remembers where the single panel sat so a canceled or copied drop can put it back at
			// the same position.
			int nIndex = -1;
			if (dragPanel != null)
			{
				nIndex = mSourceCollection.IndexOf(dragPanel);
				if (nIndex < 0)
				{
					return DragDropEffects.None;
				}
			}



			mDragStartPoint = dragStartPoint;

			GiveFeedbackEventHandler giveFeedbackHandler = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
			dragContext.GiveFeedback += giveFeedbackHandler;

			QueryContinueDragEventHandler queryContinueDragHandler = new QueryContinueDragEventHandler(DragSource_QueryContinueDrag);
			dragContext.QueryContinueDrag += queryContinueDragHandler;

			// Reset runs first so no DropResult or proxy flag is left over from an earlier drag;
			// CreateDragDropWindow may set the proxy flag, so it must come after Reset.
			PanelDragDropState.Reset();
			PanelDragDropState.IsDragging = true;

			// The drag window is created from the panel control while its panel is still in the
			// source collection.
			CreateDragDropWindow(dragPanelCtrl);


			if (dragPanel != null)
			{
				// Taking the panel out lets the source lay out without it during the drag; nIndex
				// keeps its old slot.
				mSourceCollection.Remove(dragPanel);
			}

			// Floated is the result assumed unless it changes during the loop, for example to
			// DropCanceled when Escape is pressed.
			PanelDragDropState.DropResult = DragDropResult.DropFloated;
			PanelDragDropState.IsDraggingFloatingFrame = (dragPanelCtrl == null);


			// The payload is the single dragged panel, or a copy of every panel in the source when
			// a whole frame is dragged.
			RibbonPanelCollection dragPanels = new RibbonPanelCollection();
			if (dragPanel != null)
			{
				dragPanels.Add(dragPanel);
			}
			else
			{
				RibbonUtil.CopyCollection(mSourceCollection, dragPanels);
			}

			DataObject data =
				new DataObject(
					DragFormatPanel,
					dragPanels,
					false);

			// Runs the modal WPF drag loop, which allows copy or move effects and returns when the
			// mouse is released or the drag is canceled.
			DragDropEffects dragDropResult =
				DragDrop.DoDragDrop(
					dragContext,
					data,
					DragDropEffects.Copy | DragDropEffects.Move);

		  
			// A drop that would float while a target shows placeholders is turned into a move: the
			// panels fill the placeholder slots.
			if ((PanelDragDropState.DropResult == DragDropResult.DropFloated) &&
				HasIndicatorPanels)
			{
				AddDroppedPanels(dragPanels);
			  
				dragDropResult = DragDropEffects.Move;
				PanelDragDropState.DropResult = DragDropResult.DropMoved;                
			}

			// The drag window's top-left corner, shifted left by 16 and up by 2.66666 units,
			// becomes the floating location given to panels below.
			System.Windows.Point topLeft = new Point(mDragDropWindow.Left, mDragDropWindow.Top);
		   
			topLeft.X -= 16;
			topLeft.Y -= 2.66666;
		   
			 // A single panel that stays floated becomes a new floating panel in a fresh floating
			 // group of its ribbon control; a canceled or copied drop puts it back; otherwise, if
			 // the source is a floating frame, that frame's panels take the new location.
			 if (dragPanel != null
					&& PanelDragDropState.DropResult ==
					DragDropResult.DropFloated)
			{				
				RibbonTab floatingPanelTab = mSourceCollection.Tab;                
				if (floatingPanelTab != null)
				{                    
					RibbonControl ribbonCtrl = floatingPanelTab.RibbonControl;
					if (ribbonCtrl != null)
					{
						// Suspending panel updates around the floating changes lets the ribbon
						// apply them together when ResumePanelUpdate(true) is called.
						ribbonCtrl.SuspendPanelUpdate();
					}                   
					dragPanel.InitialFloatingLocation = topLeft;
					dragPanel.IsFloating = true;
					if (ribbonCtrl != null)
					{                       
						dragPanel.FloatingGroup = ribbonCtrl.GetNewFloatingGroup();                        
					}                   
					if (ribbonCtrl != null)
					{
						ribbonCtrl.ResumePanelUpdate(true);
					}
				}
			}
			else if ((PanelDragDropState.DropResult ==
						   DragDropResult.DropCanceled ||
					 PanelDragDropState.DropResult ==
						  DragDropResult.DropCopied) &&
					 dragPanel != null)
			{
				// Example: a panel taken from index 3 of 5 leaves 4 panels, and 3 < 4, so it goes
				// back at 3; if the collection has shrunk to 2 in the meantime, the panel is
				// appended instead.
				if (nIndex >= 0 && nIndex < mSourceCollection.Count)
				{
					mSourceCollection.Insert(nIndex, dragPanel);
				}
				else
				{
					mSourceCollection.Add(dragPanel);
				}
			}
			else if (mSourceCollection.FloatingFrame != null)
			{
				// In proxy mode the real frame was hidden during the drag; when nothing accepted
				// the drop it is shown again where the drag window stopped.
				if (dragDropResult == DragDropEffects.None &&
					PanelDragDropState.IsDraggingFloatingFrameProxy)
				{
					mSourceCollection.FloatingFrame.Visibility = Visibility.Visible;
					mSourceCollection.FloatingFrame.Left = mDragDropWindow.Left;
					mSourceCollection.FloatingFrame.Top = mDragDropWindow.Top;
				}

				foreach (RibbonPanel panel in mSourceCollection)
				{
					panel.InitialFloatingLocation = topLeft;
				}
			}
					
			// The drag window is torn down before the handlers are detached and the state is
			// reset, so the returned effect is the only result left: after ResetDragState,
			// DropResult reads None.
			DestroyDragDropWindow();

			PanelDragDropState.IsDragging = false;
			dragContext.GiveFeedback -= giveFeedbackHandler;
			dragContext.QueryContinueDrag -= queryContinueDragHandler;

			ResetDragState();
			RemoveIndicatorPanels();

			return dragDropResult;
		}

        /// <summary>
        /// Called during a drag for the target under the cursor. It turns the hit panel and side
        /// into an insertion index and keeps that index in front of any merged contextual panels at
        /// the end. It then moves the existing placeholders there or creates new ones.
        /// </summary>
        internal static void AddIndicatorPanels(
            RibbonPanelDraggableCollection target,
            RibbonPanelCollection dropPanels,
            RibbonPanel hitPanel,
            bool bAddBefore)
        {

            // Moving over a different target collection first clears the placeholders and tab
            // highlights from the previous one.
            if (mCurrentTargetCollection != null &&
                !ReferenceEquals(mCurrentTargetCollection, target))
            {
                // Clear indicators from the previous cached collection.
                RemoveIndicatorPanels();
            }


            mCurrentTargetCollection = target;




            if (hitPanel != null)
            {
                // Hovering over a placeholder leaves the placeholders where they are.
                if (hitPanel.IsDropIndicator)
                {
                    return;
                }
            }

            if (dropPanels == null || dropPanels.Count < 1)
            {
                return;
            }

            int nIndex = -1;


            if (hitPanel != null)
            {
                nIndex = mCurrentTargetCollection.IndexOf(hitPanel);
            }
            else
            {
                // With no panel under the cursor, the insertion point is after the last panel.
                nIndex = mCurrentTargetCollection.Count - 1;
                bAddBefore = false;
            }


            // Example: for [A, B, M1, M2] where M1 and M2 are merged contextual panels, the
            // starting index is 2; a hit on M2 at index 3 is clamped to 2 and placed before it, so
            // placeholders land between B and M1.
            int nMergedPanelStartingIndex = GetMergedPanelStartingIndex();
            if (nMergedPanelStartingIndex >= 0 &&
                nIndex >= nMergedPanelStartingIndex)
            {
                nIndex = nMergedPanelStartingIndex;
                bAddBefore = true;
            }


            // Inserting after the hit panel means inserting at the next index.
            if (!bAddBefore)
            {
                ++nIndex;
            }


            // Existing placeholders are moved rather than recreated.
            if (mIndicatorPanels.Count > 0)
            {
                MoveIndicatorPanels(nIndex);
            }
            else
            {
                CreateIndicatorPanels(dropPanels, nIndex);
            }
        }

        /// <summary>
        /// Fills the placeholders in the current target with the dropped panels, then marks each
        /// dropped panel floating only when the target belongs to a floating frame. A panel from a
        /// different tab, when the target is not a floating frame, is not inserted here.
        /// </summary>
        internal static void AddDroppedPanels(RibbonPanelCollection dropPanels)
		{
			if (mCurrentTargetCollection == null || dropPanels == null || dropPanels.Count < 1)
			{
				return;
			}


			// The first dropped panel's tab decides which ribbon control has its panel updates
			// suspended; with no tab, nothing is changed.
			RibbonTab floatingTab = dropPanels[0].Tab;


			if (floatingTab == null)
			{
				return;
			}
			if (floatingTab.RibbonControl != null)
			{
				floatingTab.RibbonControl.SuspendPanelUpdate();
			}


			RibbonPanelFrame floatingFrame = mCurrentTargetCollection.FloatingFrame;


			foreach (RibbonPanel panel in dropPanels)
			{
				 if (ReferenceEquals(panel.Tab, mCurrentTargetCollection.Tab) ||
					 floatingFrame != null)
				 {
					 RibbonPanel hit = null;
					 // The first placeholder still in the target is the slot for this panel.
					 foreach (RibbonPanel panelTest in mCurrentTargetCollection)
					 {
						 if (panelTest.IsDropIndicator)
						 {
							 hit = panelTest;
							 break;
						 }
					 }

					 int nIndex =
					 mCurrentTargetCollection.IndexOf(hit);
					 if (nIndex >= 0)
					 {
						 mCurrentTargetCollection.ReplaceItem(
							 nIndex,
							 panel);
					 }
				 }


				// A panel dropped into a floating frame takes the frame's position and floating
				// group; in any other target it stops floating.
				panel.IsFloating = (floatingFrame != null);

				if (floatingFrame != null)
				{
					panel.InitialFloatingLocation =
						new Point(floatingFrame.Left, floatingFrame.Top);


					panel.FloatingGroup = floatingFrame.FloatingGroup;
				}

			}


			// Removes any placeholders that were not filled and clears the tab highlights.
			RemoveIndicatorPanels();


			if (floatingTab.RibbonControl != null)
			{
				floatingTab.RibbonControl.ResumePanelUpdate(true);
			}
		}

        /// <summary>
        /// Undoes both kinds of drop feedback: placeholder panels in the current target and
        /// highlighted tabs.
        /// </summary>
        internal static void RemoveIndicatorPanels()
        {
            if (mCurrentTargetCollection == null)
            {
                return;
            }

            foreach (RibbonPanel panel in mIndicatorPanels)
            {
                mCurrentTargetCollection.Remove(panel);
            }

            mIndicatorPanels.Clear();

            foreach (RibbonTab tab in mHighlightedTabs)
            {
                tab.IsHighlightedForDrop = false;
            }

            mHighlightedTabs.Clear();
        }

        #endregion

        #region HelperFunctions

        private static void DragSource_GiveFeedback(
			object sender,
			GiveFeedbackEventArgs e)
		{
			// Default cursors are used only for a Copy effect, and marking the event handled stops
			// further feedback processing.
			e.UseDefaultCursors =
				e.Effects == DragDropEffects.Copy;
			e.Handled = true;
		}

		private static void DragSource_QueryContinueDrag(
			object sender,
			QueryContinueDragEventArgs e)
		{
			// Escape ends the loop and records DropCanceled, so DoDragDrop puts the panel back;
			// otherwise each query moves the drag window after the mouse.
			if (e.EscapePressed)
			{
				e.Action = DragAction.Cancel;
				PanelDragDropState.DropResult = DragDropResult.DropCanceled;
				return;
			}
			UpdateDragDropWindowLocation();
		}

        /// <summary>
        /// Inserts one placeholder per dropped panel that belongs to the target's tab, or per panel
        /// when the target is a floating frame, at consecutive indexes from nIndex. Example: nIndex
        /// 2 and two such panels give placeholders at 2 and 3. A panel from another tab highlights
        /// its own tab instead.
        /// </summary>
        private static void CreateIndicatorPanels(
            RibbonPanelCollection dropPanels,
            int nIndex)
        {
            if (mCurrentTargetCollection == null)
            {
                return;
            }

            if (dropPanels.Count < 1)
            {
                return;
            }

            mIndicatorPanels.Clear();

            RibbonPanelFrame floatingFrame =
                mCurrentTargetCollection.FloatingFrame;


            foreach (RibbonPanel panel in dropPanels)
            {
                if (ReferenceEquals(panel.Tab, mCurrentTargetCollection.Tab) ||
                    floatingFrame != null)
                {
                    RibbonUtil.UnreferencedParameter(panel);
                    RibbonPanel indicatorPanel = new RibbonPanel();
                    indicatorPanel.IsDropIndicator = true;

                    // An index at or past the end appends the placeholder.
                    if (nIndex < mCurrentTargetCollection.Count)
                    {
                        mCurrentTargetCollection.Insert(nIndex++, indicatorPanel);
                    }
                    else
                    {
                        mCurrentTargetCollection.Add(indicatorPanel);
                    }

                    mIndicatorPanels.Add(indicatorPanel);
                }
                else
                {
                    panel.Tab.IsHighlightedForDrop = true;
                    mHighlightedTabs.Add(panel.Tab);
                }
            }
        }

        /// <summary>
        /// Moves the contiguous placeholder block so it starts at nNewIndex, an index taken while
        /// the block is still in the collection.
        /// </summary>
        private static void MoveIndicatorPanels(int nNewIndex)
        {
            if (mCurrentTargetCollection == null)
            {
                return;
            }

            if (mIndicatorPanels.Count < 1)
            {
                return;
            }


            int nOldIndex = mCurrentTargetCollection.IndexOf(mIndicatorPanels[0]);


            // A negative index, or one that falls inside the block's current span, leaves
            // everything unchanged.
            if (nNewIndex < 0 ||
                ((nNewIndex >= nOldIndex &&
                  nNewIndex < nOldIndex + mIndicatorPanels.Count)))
            {
                // The collection is the same. Do not update.
                return;
            }


            foreach (RibbonPanel panel in mIndicatorPanels)
            {
                mCurrentTargetCollection.Remove(panel);
            }

            // Removing the block shifts later items down by its size. Example: [a,b,P,Q,c,d,e]
            // with new index 5 (before d) becomes [a,b,c,d,e], and 5 − 2 = 3 puts P and Q before d
            // again.
            if (nOldIndex < nNewIndex)
            {
                nNewIndex -= mIndicatorPanels.Count;
            }

            int nNextIndex = nNewIndex;
            foreach (RibbonPanel panel in mIndicatorPanels)
            {
                mCurrentTargetCollection.Insert(nNextIndex++, panel);
            }
        }

        /// <summary>
        /// Scans from the end for the last panel that is not a merged contextual panel and returns
        /// the index just after it. Returns -1 when the last panel is not merged or the collection
        /// is empty, and 0 when every panel is merged.
        /// </summary>
        private static int GetMergedPanelStartingIndex()
        {
            for (int i = mCurrentTargetCollection.Count - 1; i >= 0; --i)
            {
                if (!mCurrentTargetCollection[i].IsMergedContextualPanel)
                {
                    if (i + 1 >= mCurrentTargetCollection.Count)
                    {
                        return -1;
                    }
                    else
                    {
                        return i + 1;
                    }
                }
            }
            return mCurrentTargetCollection.Count > 0 ? 0 : -1;
        }

        /// <summary>
        /// Picks the drag window. A given element gets a new window built from it. A whole frame
        /// that contains any HWND or WinForms item gets a new window copied from the frame, and the
        /// frame is hidden. Any other frame is used directly, made topmost and given the
        /// WS_EX_TRANSPARENT extended style.
        /// </summary>
        private static void CreateDragDropWindow(FrameworkElement dragElem)
		{
			if (mSourceCollection == null)
			{
				return;
			}

			// Starts false so a borrowed floating frame is never closed; only a newly created
			// window sets it true.
			mbCanDestroyDragDropWindow = false;
			if (dragElem == null)
			{
				if (mSourceCollection.FloatingFrame == null)
				{
					return;
				}
				else
				{
					bool bHwndOrWinFormItemExists = false;

					foreach (RibbonPanel panel in mSourceCollection.FloatingFrame.Panels)
					{
						if(panel.Source != null)
						{
							if(panel.Source.HasHwndOrWinFormItem())
							{
								bHwndOrWinFormItemExists = true;
								break;
							}
						}
					}

					if (bHwndOrWinFormItemExists)
					{
						dragElem = mSourceCollection.FloatingFrame;
						// Records proxy mode so DoDragDrop can show the hidden frame again after a
						// drop that nothing accepted.
						PanelDragDropState.IsDraggingFloatingFrameProxy = true;
					}
				}
			}

			if (dragElem != null)
			{
				mDragDropWindow = RibbonUtil.CreateDragDropWindow(dragElem, false);				
				if (mDragDropWindow == null)
				{
					return;
				}

				if (PanelDragDropState.IsDraggingFloatingFrameProxy &&
					mSourceCollection.FloatingFrame != null)
				{
					// The copy starts exactly over the frame it replaces before the frame is
					// hidden.
					mDragDropWindow.Left =
						mSourceCollection.FloatingFrame.Left;
					mDragDropWindow.Top =
						mSourceCollection.FloatingFrame.Top;                    
					mSourceCollection.FloatingFrame.Visibility = Visibility.Hidden;
				}

				mbCanDestroyDragDropWindow = true;
				mDragDropWindow.Show();
			}
			else
			{
				mDragDropWindow = mSourceCollection.FloatingFrame;
				mDragDropWindow.Topmost = true;
				PresentationSource source =
					PresentationSource.FromVisual(mDragDropWindow);

				if (source != null)
				{
					IntPtr hWnd = ((HwndSource)source).Handle;
					if (hWnd != IntPtr.Zero)
					{

						IntPtr dwExStyle = Autodesk.Windows.NativeMethods.GetWindowLongPtr(
							hWnd,
							(int)Autodesk.Windows.NativeMethods.GWLP_EXSTYLE);

					   
						IntPtr ret =  Autodesk.Windows.NativeMethods.SetWindowLongPtr(
							hWnd, 
							(int)Autodesk.Windows.NativeMethods.GWLP_EXSTYLE,
							new IntPtr(dwExStyle.ToInt32() | 
								(int)Autodesk.Windows.NativeMethods.WS_EX_TRANSPARENT));
						RibbonUtil.UnreferencedParameter(ret);
					}
				}
			}

			// Places the window relative to the cursor at once, before the first
			// QueryContinueDrag.
			UpdateDragDropWindowLocation();
		}

		/// <summary>
		/// Closes a window this class created; a borrowed frame instead stays open, loses Topmost
		/// and has WS_EX_TRANSPARENT cleared. The field is set to null in both cases.
		/// </summary>
		private static void DestroyDragDropWindow()
		{
			if (mbCanDestroyDragDropWindow && mDragDropWindow != null)
			{
				mDragDropWindow.Close();
			}
			else
			{
				mDragDropWindow.Topmost = false;
				PresentationSource source =
					PresentationSource.FromVisual(mDragDropWindow);

				if (source != null)
				{
					IntPtr hWnd = ((HwndSource)source).Handle;
					if (hWnd != IntPtr.Zero)
					{

						IntPtr dwExStyle = Autodesk.Windows.NativeMethods.GetWindowLongPtr(
							hWnd,
							(int)Autodesk.Windows.NativeMethods.GWLP_EXSTYLE);

						IntPtr ret = Autodesk.Windows.NativeMethods.SetWindowLongPtr(
							hWnd,
							(int)Autodesk.Windows.NativeMethods.GWLP_EXSTYLE,
							new IntPtr(dwExStyle.ToInt32() &
								~(int)Autodesk.Windows.NativeMethods.WS_EX_TRANSPARENT));
						RibbonUtil.UnreferencedParameter(ret);
					}
				}
			}
			mDragDropWindow = null;
		}

		/// <summary>
		/// The window is placed from its own bounds and the drag start point through
		/// RibbonUtil.GetDraggedWindowPosition.
		/// </summary>
		private static void UpdateDragDropWindowLocation()
		{
			if (mDragDropWindow != null)
			{
				System.Windows.Point windowPosition =
					RibbonUtil.GetDraggedWindowPosition(mDragDropWindow, mDragStartPoint);
				mDragDropWindow.Left = windowPosition.X;
				mDragDropWindow.Top = windowPosition.Y;
			}
		}

		private static void ResetDragState()
		{
			ResetLButtonDownPoint();
			PanelDragDropState.Reset();
		}

		private static void ResetLButtonDownPoint()
		{
			mDragStartPoint.X = mDragStartPoint.Y = 0;
		}

		#endregion
	}


    /// <summary>
    /// Holds the flags of the current panel drag, shared through
    /// DragDropManager.PanelDragDropState; only IsDragging raises PropertyChanged.
    /// </summary>
    internal class PanelDragDropState : INotifyPropertyChanged
    {
        #region Privates

        /// <summary>
        /// Event raised when any of the state's properties change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private DragDropResult mnDropResult;
        private DragDropEffects mnDropEffect;
        private bool mbIsDragging;
        private bool mbIsDraggingFloatingFrame;
        private bool mbIsDraggingFloatingFrameProxy;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PanelDragDropState"/> class.
        /// </summary>
        public PanelDragDropState()
        {
            this.Reset();
        }

        #endregion

        #region Functions

        /// <summary>
        /// Reset some states to default values
        /// </summary>
        public void Reset()
        {
            // IsDragging and IsDraggingFloatingFrame are left unchanged here; they are cleared by
            // setting IsDragging to false.
            mnDropResult = DragDropResult.None;
            mnDropEffect = DragDropEffects.None;
            mbIsDraggingFloatingFrameProxy = false;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether a drag-drop operation is in progress.
        /// </summary>
        /// <value>A value of <c>true</c> indicates that a drag-drop is in progress.</value>
        [PrivateUseOnly]
        public bool IsDragging 
        { 
            get
            {
                return this.mbIsDragging;
            }
            set
            {
                // Assigning the same value returns early, so listeners get no duplicate
                // notification.
                if (this.mbIsDragging == value)
                {
                    return;
                }

                this.mbIsDragging = value;

                // Ending a drag also clears IsDraggingFloatingFrame, which raises no notification
                // of its own.
                if (!value)
                {
                    this.IsDraggingFloatingFrame = false;
                }

                NotifyPropertyChanged("IsDragging");                
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the dragged panel is part of a floating frame.
        /// </summary>
        /// <value>
        /// A value of <c>true</c> indicates that the dragged panel is part of a floating frame.
        /// </value>
        public bool IsDraggingFloatingFrame 
        {
            get 
            {
                return mbIsDraggingFloatingFrame;
            }
            set
            {
                mbIsDraggingFloatingFrame = value;
            }
        }

        /// <summary>
        /// Set by CreateDragDropWindow when a copy window stands in for a hidden floating frame;
        /// cleared by Reset.
        /// </summary>
        internal bool IsDraggingFloatingFrameProxy
        {
            get
            {
                return mbIsDraggingFloatingFrameProxy;
            }
            set
            {
                mbIsDraggingFloatingFrameProxy = value;
            }
        }

        /// <summary>
        /// Gets or sets the result of a drag-drop operation.
        /// </summary>        
        public DragDropResult DropResult
        {
            get { return mnDropResult; }
            set {
                mnDropResult = value;
            }
        }

        /// <summary>
        /// Gets or sets drag-drop effects for a drag-drop operation.
        /// </summary>
        public DragDropEffects DropEffect
        {
            get { return mnDropEffect; }
            set { mnDropEffect = value; }
        }
        #endregion
        #region Internals

        /// <summary>
        /// Notifies when the specified property changes.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        protected internal void NotifyPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so it cannot become null between the check
            // and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if(handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

}
