/*
 * Shows a single WPF tooltip over WinForms controls and tool strip items, using either content
 * registered per target or, for tree views, list views, list boxes, data grids and toolbars,
 * content for the item under the pointer. Registering a target subscribes to its mouse events.
 * Each mouse move hit-tests the hovered item. If that item's text is clipped, the text is shown at
 * once over the item; otherwise a delay timer is started. When the timer ticks, content is taken
 * from the contents map, then a ToolTipText property, and NeedToolTip handlers may replace it. The
 * mouse handlers share and update the owner, hovered item, row/column indices and click flag, and
 * the owners map both records each target's kind and marks that its handlers are attached.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Threading;
using Autodesk.Windows;
using System.Windows.Media;
using Autodesk.Private.Windows;

namespace Autodesk.Internal.Windows
{
    [InternalUseOnly]
    public class ControlToolTip : ToolTip
    {
        public ControlToolTip()
        {
            mInitialShowDelayTimer = new DispatcherTimer();
            // The interval is InitialShowDelay milliseconds times 10,000 ticks, so 500 ms becomes
            // 5,000,000 ticks. MouseMove reads the setting again every time it restarts the timer.
            mInitialShowDelayTimer.Interval = new TimeSpan((long)(ComponentManager.ToolTipSettings.InitialShowDelay * 10000));
            mInitialShowDelayTimer.Tick += InitialShowDelayTimer_Tick;
            // Recording the close time lets MouseMove skip the initial delay when the pointer
            // moves to another item shortly afterwards.
            this.Closed += ControlToolTip_Closed;
        }

        /// <summary>
        /// Stores Environment.TickCount in milliseconds for the BetweenShowDelay comparison in
        /// Control_MouseMove.
        /// </summary>
        private void ControlToolTip_Closed(object sender, RoutedEventArgs e)
        {
            mnTickCountWhenClose = Environment.TickCount;
        }

        /// <summary>
        /// Clears explicit content but keeps the target registered with its handlers. The contents
        /// entry is then removed rather than left as null, because a stored null would stop
        /// LoadToolTipContent from falling back to the target's ToolTipText property.
        /// </summary>
        [InternalUseOnly]
        public void SetToolTip(object target)
        {
            SetToolTip(target, null);
            mToolTipContentsMap.Remove(target);
        }

        /// <summary>
        /// Registers target as a plain control with fixed content, replacing any child-item owner
        /// type set earlier. If the tooltip is open for this target, null or empty content closes
        /// it and any other content is pushed in immediately through the tick handler.
        /// </summary>
        [InternalUseOnly]
        public void SetToolTip(object target, object content)
        {
            if (target == null)
                throw new ArgumentNullException("target", "Can't set tooltip content for a null reference");

            // This must run before the owners map is written: AddEventHandle skips targets already
            // in that map, so reversing the order would never attach the mouse handlers.
            AddEventHandle(target);
            mToolTipContentsMap[target] = content;
            mToolTipOwnersMap[target] = ToolTipOwnerType.CommonControl;

            // The refresh applies only while the pointer is on the control itself, not on one of
            // its child items.
            if (mOwner == target && mOwnerItem == null && this.IsOpen)
            {
                if (content == null || string.Empty.Equals(content))
                    this.Close();
                else
                    InitialShowDelayTimer_Tick(this, null);
            }
        }

        /// <summary>
        /// Returns only explicit content, and gives null both when nothing is stored and when null
        /// was stored; the ToolTipText fallback is not consulted here.
        /// </summary>
        [InternalUseOnly]
        public object GetToolTip(object target)
        {
            if (target == null)
                throw new ArgumentNullException("target", "Can't get tooltip content using a null reference");
            
            object content = null;
            mToolTipContentsMap.TryGetValue(target, out content);

            return content;
        }

        [InternalUseOnly]
        public void RemoveToolTip(object target)
        {
            if (target == null)
                throw new ArgumentNullException("target", "Can't remove tooltip content of a null reference");

            // Handlers are detached before the map entries go, because RemoveEventHandle acts only
            // on targets still in the owners map.
            RemoveEventHandle(target);
            mToolTipContentsMap.Remove(target);
            mToolTipOwnersMap.Remove(target);
        }

        [InternalUseOnly]
        public void RemoveAll()
        {
            if (this.IsOpen)
                this.IsOpen = false;

            // The loop only detaches handlers while it enumerates Keys; both maps are cleared
            // after it, since changing a dictionary during enumeration would throw.
            foreach (object owner in mToolTipOwnersMap.Keys)
            {
                this.RemoveEventHandle(owner);
            }

            mToolTipContentsMap.Clear();
            mToolTipOwnersMap.Clear();
        }

        /// <summary>
        /// Registers a list-like WinForms control so that the tooltip follows the item under the
        /// pointer. Each recognised type has its native item tooltips switched off so two tooltips
        /// don't overlap, and other types register as CommonControl. A target that is already
        /// registered keeps its handlers and content and only gets its owner type replaced.
        /// </summary>
        [InternalUseOnly]
        public void SetToolTipForChildItems(object target)
        {
            if (target == null)
                throw new ArgumentNullException("target", "Can't set tooltip content for a null reference");

            ToolTipOwnerType ownerType = ToolTipOwnerType.CommonControl;

            System.Windows.Forms.TreeView treeView = null;
            System.Windows.Forms.ListView listView = null;
            System.Windows.Forms.DataGridView dataGridView = null;
            System.Windows.Forms.ToolBar toolBar = null;

            if ((treeView = target as System.Windows.Forms.TreeView) != null)
            {
                // Tree views also get the TVS_NOTOOLTIPS window style, which is reapplied whenever
                // the handle is recreated or the style changes.
                ControlToolTip.SetTreeViewToolTip(treeView, false);
                treeView.ShowNodeToolTips = false;
                ownerType = ToolTipOwnerType.TreeView;
            }
            else if ((listView = target as System.Windows.Forms.ListView) != null)
            {
                listView.ShowItemToolTips = false;
                ownerType = ToolTipOwnerType.ListView;
            }
            else if (target is System.Windows.Forms.ListBox)
            {
                ownerType = ToolTipOwnerType.ListBox;
            }
            else if ((dataGridView = target as System.Windows.Forms.DataGridView) != null)
            {
                dataGridView.ShowCellToolTips = false;
                ownerType = ToolTipOwnerType.DataGridView;
            }
            else if ((toolBar = target as System.Windows.Forms.ToolBar) != null)
            {
                toolBar.ShowToolTips = false;
                ownerType = ToolTipOwnerType.ToolBar;
            }

            // As in SetToolTip, handlers are attached before the owners map entry is written.
            AddEventHandle(target);
            mToolTipOwnersMap[target] = ownerType;
        }

        #region EventHandle
        /// <summary>
        /// Subscribes mouse handlers only for Control or ToolStripItem targets; other objects, such
        /// as tree nodes, can hold content but raise no events here. Presence in the owners map
        /// prevents double subscription, which is why callers add the entry only after this call.
        /// </summary>
        private void AddEventHandle(object obj)
        {
            if (mToolTipOwnersMap.ContainsKey(obj))
                return;

            System.Windows.Forms.Control control = obj as System.Windows.Forms.Control;
            if (control != null)
            {
                control.MouseMove += Control_MouseMove;
                control.MouseLeave += Control_MouseLeave;
                control.MouseEnter += Control_MouseEnter;
                control.MouseUp += Control_MouseUp;
            }
            else
            {
                System.Windows.Forms.ToolStripItem item = obj as System.Windows.Forms.ToolStripItem;
                if (item != null)
                {
                    item.MouseMove += Control_MouseMove;
                    item.MouseLeave += Control_MouseLeave;
                    item.MouseEnter += Control_MouseEnter;
                    item.MouseUp += Control_MouseUp;
                }
            }
        }

        /// <summary>
        /// Mirrors AddEventHandle. It does nothing for targets missing from the owners map, so it
        /// must run before their entry is removed.
        /// </summary>
        private void RemoveEventHandle(object obj)
        {
            if (!mToolTipOwnersMap.ContainsKey(obj))
                return;

            System.Windows.Forms.Control control = obj as System.Windows.Forms.Control;
            if (control != null)
            {
                control.MouseMove -= Control_MouseMove;
                control.MouseLeave -= Control_MouseLeave;
                control.MouseEnter -= Control_MouseEnter;
                control.MouseUp -= Control_MouseUp;
            }
            else
            {
                System.Windows.Forms.ToolStripItem item = obj as System.Windows.Forms.ToolStripItem;
                if (item != null)
                {
                    item.MouseMove -= Control_MouseMove;
                    item.MouseLeave -= Control_MouseLeave;
                    item.MouseEnter -= Control_MouseEnter;
                    item.MouseUp -= Control_MouseUp;
                }
            }
        }

        /// <summary>
        /// A click hides the tooltip and sets mbClicked so that further moves over the same item
        /// don't bring it back. MouseMove clears the flag once the pointer reaches a different
        /// item.
        /// </summary>
        private void Control_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            mbClicked = true;
            mInitialShowDelayTimer.Stop();
            this.Close();
        }

        /// <summary>
        /// Starts tracking sender with no item yet. If the tooltip is still open, re-entering the
        /// same control whose tooltip had no item calls StopFadingOut, and any other entry calls
        /// SkipFadingOut.
        /// </summary>
        private void Control_MouseEnter(object sender, EventArgs e)
        {
            mOwner = sender;
            mOwnerItem = null;

            if (this.IsOpen)
            {
                if (mPreviourOwner == mOwner && mPreviourOwnerItem == null)
                    this.StopFadingOut();
                else
                    this.SkipFadingOut();
            }
        }

        /// <summary>
        /// Saves what was hovered for MouseEnter's comparison, then resets all hover state, cancels
        /// a pending show and closes the tooltip.
        /// </summary>
        private void Control_MouseLeave(object sender, EventArgs e)
        {
            mPreviourOwner = mOwner;
            mPreviourOwnerItem = mOwnerItem;
            mOwner = null;
            mOwnerItem = null;
            mbClicked = false;
            mInitialShowDelayTimer.Stop();
            this.Close();
        }

        /// <summary>
        /// Handles each move: it syncs the owner, hit-tests the item, and shows clipped item text
        /// immediately. Otherwise it restarts the delay, so the tooltip appears only after the
        /// pointer rests for InitialShowDelay.
        /// </summary>
        private void Control_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // If the pointer reaches another registered control without its Enter event having
            // arrived, a leave for the old owner and an enter for the new one are synthesized.
            if (mOwner != sender)
            {
                Control_MouseLeave(mOwner, null);
                Control_MouseEnter(sender, null);
            }

            // res is true only when the hovered item, row or column changed. A change clears the
            // click suppression, while staying on the item that was clicked returns early.
            bool res = LoadCurrentOwnerItem(e.X, e.Y);
            if (res)
                mbClicked = false;
            else if (mbClicked)
                return;

            bool hasHiddenText = false;
            // Clipped text appears immediately at the item's screen position. A new item without
            // clipped text closes any open tooltip, so the tooltip can open again for that item.
            if (res)
            {
                double x, y;
                string hiddenText = GetHiddenText(out x, out y);
                if (!string.IsNullOrEmpty(hiddenText))
                {
                    mInitialShowDelayTimer.Stop();
                    this.Content = hiddenText;
                    this.Show((int)x, (int)y);
                    hasHiddenText = true;
                }
                else if (this.IsOpen)
                    this.IsOpen = false;
            }

            if (!hasHiddenText && !this.IsOpen)
            {
                // Over an item and within BetweenShowDelay milliseconds of the last close, content
                // shows with no wait. For example, closed at tick 10,000, now 10,040, delay 100:
                // 40 <= 100, so it shows at once.
                if (mOwnerItem != null
                    && ((Environment.TickCount - mnTickCountWhenClose) <= System.Windows.Controls.ToolTipService.GetBetweenShowDelay(this)))
                {
                    InitialShowDelayTimer_Tick(null, null);
                }
                else
                {
                    // Stop followed by Start resets the countdown, so every move pushes the show
                    // time further back.
                    mInitialShowDelayTimer.Stop();
                    mInitialShowDelayTimer.Interval = new TimeSpan((long)(ComponentManager.ToolTipSettings.InitialShowDelay * 10000));
                    mInitialShowDelayTimer.Start();
                }
            }
        }

        #endregion EventHandle

        /// <summary>
        /// Acts as a one-shot: it stops the timer, resolves the content and lets NeedToolTip
        /// handlers inspect or replace it using the current owner and item. Only null keeps the
        /// tooltip hidden; an empty string is still shown. It is also called directly with null
        /// arguments for immediate display.
        /// </summary>
        void InitialShowDelayTimer_Tick(object sender, EventArgs e)
        {
            this.mInitialShowDelayTimer.Stop();

            object content = LoadToolTipContent();

            if (this.mNeedToolTipHandler != null)
            {
                NeedToolTipEventArgs needToolTipEventArgs = new NeedToolTipEventArgs(mOwner, mOwnerItem, content);
                this.mNeedToolTipHandler(this, needToolTipEventArgs);
                content = needToolTipEventArgs.Content;
            }

            if (content != null)
            {
                this.Content = content;
                this.Show();
            }
        }

        /// <summary>
        /// Hit-tests (x, y), given in the owner's client coordinates, according to the owner's
        /// type, and stores the item, row and column. It returns true only when one of them differs
        /// from the stored values, comparing items by reference, and returns false when there is no
        /// owner. The tree view, toolbar and non-detail list view cases leave row and column at 0,
        /// so only the item matters there.
        /// </summary>
        bool LoadCurrentOwnerItem(int x, int y)
        {
            object newOwnerItem = null;
            int rowIndex = 0;
            int columnIndex = 0;

            if (mOwner == null)
                return false;

            // The indexer needs the owner to be registered; owners are set only by mouse handlers,
            // which are attached only to registered targets.
            ToolTipOwnerType ownerType = mToolTipOwnersMap[mOwner];
            switch (ownerType)
            {
                case ToolTipOwnerType.TreeView:
                    {
                        System.Windows.Forms.TreeView treeView = (System.Windows.Forms.TreeView)mOwner;
                        System.Windows.Forms.TreeNode node = treeView.GetNodeAt(x, y);
                        if (node != null)
                        {
                            // Node bounds cover only the label. Widening them left by the image
                            // width, and by 16 pixels for a check box, makes the icon and check
                            // box count as part of the node. For example, bounds at X 40 with
                            // width 60 and 16-pixel images become X 24 with width 76.
                            System.Drawing.Rectangle rect = node.Bounds;

                            if (treeView.ImageList != null)
                            {
                                int imageWidth = treeView.ImageList.ImageSize.Width;
                                rect.X -= imageWidth;
                                rect.Width += imageWidth;
                            }
                            if (treeView.CheckBoxes)
                            {
                                rect.X -= 16;
                                rect.Width += 16;
                            }
                            if (rect.Contains(x, y))
                            {
                                newOwnerItem = node;
                            }
                        }
                    }
                    break;

                case ToolTipOwnerType.ListView:
                    {
                        System.Windows.Forms.ListView listView = (System.Windows.Forms.ListView)mOwner;
                        if (listView.View == System.Windows.Forms.View.Details)
                        {
                            System.Windows.Forms.ListViewHitTestInfo info = listView.HitTest(x, y);
                            System.Windows.Forms.ListViewItem item = info.Item;
                            if (item != null)
                            {
                                // Walks the columns left to right and picks the first whose right
                                // edge (sub-item left plus column width) lies beyond x, checking
                                // no more than the smaller of the sub-item and column counts. For
                                // example, with widths 100 and 80 and sub-item lefts 0 and 100, x
                                // = 130 fails 130 < 100 but passes 130 < 180, giving column 1.
                                // Column 0 maps to the item itself.
                                int subitemCount = item.SubItems.Count < listView.Columns.Count ? item.SubItems.Count : listView.Columns.Count;
                                for (int i = 0; i < subitemCount; i++)
                                {
                                    System.Windows.Forms.ListViewItem.ListViewSubItem subItem = item.SubItems[i];
                                    if (x < (subItem.Bounds.Left + listView.Columns[i].Width))
                                    {
                                        rowIndex = item.Index;
                                        columnIndex = i;
                                        if (i == 0)
                                            newOwnerItem = item;
                                        else
                                            newOwnerItem = subItem;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // In views other than Details there are no columns; the item at the
                            // point is taken, and row and column stay 0.
                            newOwnerItem = listView.GetItemAt(x, y);
                        }
                    }
                    break;

                case ToolTipOwnerType.ListBox:
                    {
                        System.Windows.Forms.ListBox listBox = (System.Windows.Forms.ListBox)mOwner;
                        // Scans every item linearly, so the cost grows with the item count. The
                        // row index is kept for GetHiddenText's item rectangle.
                        for (int i = 0; i < listBox.Items.Count; i++)
                        {
                            System.Drawing.Rectangle itemRect = listBox.GetItemRectangle(i);
                            if (itemRect.Contains(x, y))
                            {
                                rowIndex = i;
                                newOwnerItem = listBox.Items[i];
                                break;
                            }
                        }
                    }
                    break;

                case ToolTipOwnerType.ToolBar:
                    {
                        System.Windows.Forms.ToolBar toolBar = (System.Windows.Forms.ToolBar)mOwner;
                        foreach (System.Windows.Forms.ToolBarButton button in toolBar.Buttons)
                        {
                            if (button.Rectangle.Contains(x, y))
                            {
                                newOwnerItem = button;
                                break;
                            }
                        }
                    }
                    break;

                case ToolTipOwnerType.DataGridView:
                    {
                        System.Windows.Forms.DataGridView dataGridView = (System.Windows.Forms.DataGridView)mOwner;
                        System.Windows.Forms.DataGridView.HitTestInfo info = dataGridView.HitTest(x, y);
                        // A cell sets both indices. A column header uses row -1 and the column
                        // object. Other hit types, such as row headers or empty space, leave the
                        // item null.
                        if (info.Type == System.Windows.Forms.DataGridViewHitTestType.Cell)
                        {
                            rowIndex = info.RowIndex;
                            columnIndex = info.ColumnIndex;
                            newOwnerItem = dataGridView.Rows[info.RowIndex].Cells[info.ColumnIndex];
                        }
                        else if (info.Type == System.Windows.Forms.DataGridViewHitTestType.ColumnHeader)
                        {
                            rowIndex = -1;
                            columnIndex = info.ColumnIndex;
                            newOwnerItem = dataGridView.Columns[info.ColumnIndex];
                        }
                    }
                    break;
            }

            // If nothing changed, it returns false without touching state, which is how MouseMove
            // tells it is still over the same item.
            if (mnOwnerRowIndex == rowIndex && mnOwnerColumnIndex == columnIndex && mOwnerItem == newOwnerItem)
                return false;

            mOwnerItem = newOwnerItem;
            mnOwnerRowIndex = rowIndex;
            mnOwnerColumnIndex = columnIndex;

            return true;
        }

        /// <summary>
        /// Returns the hovered item's text when the item's column or the owner's client area clips
        /// it, with (x, y) set to the item's top-left corner in screen coordinates so the tooltip
        /// can overlay it. Otherwise it returns null with (0, 0). Toolbars, non-detail list views
        /// and plain controls never yield hidden text.
        /// </summary>
        string GetHiddenText(out double x, out double y)
        {
            x = y = 0;

            if (mOwnerItem == null)
                return null;

            string hiddenText = null;

            switch (mToolTipOwnersMap[mOwner])
            {
                case ToolTipOwnerType.TreeView:
                    {
                        System.Windows.Forms.TreeView treeView = (System.Windows.Forms.TreeView)mOwner;
                        System.Windows.Forms.TreeNode node = (System.Windows.Forms.TreeNode)mOwnerItem;
                        System.Drawing.Font font = node.NodeFont != null ? node.NodeFont : treeView.Font;
                        System.Drawing.Rectangle nodeBounds = node.Bounds;
                        // An unbounded proposed size keeps the measurement from being limited. The
                        // text fits when its right and bottom edges lie inside the client area;
                        // for example, left 200 plus width 150 gives a right edge of 349, beyond a
                        // client right of 300, so the text counts as clipped.
                        System.Drawing.Size textSize = new System.Drawing.Size(int.MaxValue, int.MaxValue);
                        textSize = System.Windows.Forms.TextRenderer.MeasureText(node.Text, font, textSize, System.Windows.Forms.TextFormatFlags.NoPadding);
                        if (nodeBounds.Left + textSize.Width - 1 <= treeView.ClientRectangle.Right
                            && nodeBounds.Top + textSize.Height - 1 <= treeView.ClientRectangle.Bottom)
                            break;

                        nodeBounds = treeView.RectangleToScreen(nodeBounds);
                        x = nodeBounds.Left;
                        y = nodeBounds.Top;

                        hiddenText = node.Text;
                    }
                    break;

                case ToolTipOwnerType.ListView:
                    {
                        System.Windows.Forms.ListView listView = (System.Windows.Forms.ListView)mOwner;
                        if (listView.View == System.Windows.Forms.View.Details)
                        {
                            // Column 0 is stored as the item itself, so its first sub-item
                            // supplies the text and bounds.
                            System.Windows.Forms.ListViewItem.ListViewSubItem subItem = mOwnerItem as System.Windows.Forms.ListViewItem.ListViewSubItem;
                            if (subItem == null)
                                subItem = ((System.Windows.Forms.ListViewItem)mOwnerItem).SubItems[0];

                            System.Drawing.Rectangle subItemBounds = subItem.Bounds;
                            System.Drawing.Size textSize = System.Windows.Forms.TextRenderer.MeasureText(subItem.Text, subItem.Font);
                            int firstColumnMargin = 0;
                            if (mnOwnerColumnIndex == 0)
                            {
                                System.Drawing.Rectangle labelBounds = listView.GetItemRect(0, System.Windows.Forms.ItemBoundsPortion.Label);
                                // In column 0 the label starts after the icon. The margin is the
                                // gap between the label's left edge, measured on item 0, and the
                                // sub-item's left edge, minus one.
                                firstColumnMargin = labelBounds.Left - subItemBounds.Left - 1;
                            }
                            else
                            {
                                // Adding some margin to fit the layout of ListView.
                                textSize.Width += 5;
                            }

                            int columnWidth = listView.Columns[mnOwnerColumnIndex].Width;
                            // If text is not fully displayed
                            if ((subItemBounds.Left + textSize.Width + firstColumnMargin > listView.ClientRectangle.Right)
                                || (textSize.Width + firstColumnMargin > columnWidth))
                            {
                                subItemBounds = listView.RectangleToScreen(subItemBounds);

                                // The tooltip's x is shifted by the label margin, but never by
                                // more than the column width.
                                x = subItemBounds.Left + (firstColumnMargin < columnWidth ? firstColumnMargin : columnWidth);
                                y = subItemBounds.Top;

                                hiddenText = subItem.Text;
                            }
                        }
                    }
                    break;

                case ToolTipOwnerType.DataGridView:
                    {
                        System.Windows.Forms.DataGridView dataGridView = (System.Windows.Forms.DataGridView)mOwner;
                        System.Windows.Forms.DataGridViewCell cell = mOwnerItem as System.Windows.Forms.DataGridViewCell;
                        System.Windows.Forms.DataGridViewColumn column = mOwnerItem as System.Windows.Forms.DataGridViewColumn;
                        if (cell != null)
                        {
                            System.Drawing.Rectangle cellDisplayRectangle = dataGridView.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, true);
                            System.Drawing.Size cellPreferredSize = cell.PreferredSize;
                            // The cell fits when its preferred width is within the column width
                            // and its right edge stays inside the grid's client area.
                            if (cellPreferredSize.Width <= cell.OwningColumn.Width
                                && (cellDisplayRectangle.Left + cell.PreferredSize.Width <= dataGridView.ClientRectangle.Right))
                                break;

                            // A clipped cell whose value is null yields no text.
                            if (cell.Value != null)
                            {
                                cellDisplayRectangle = dataGridView.RectangleToScreen(cellDisplayRectangle);
                                x = cellDisplayRectangle.Left;
                                y = cellDisplayRectangle.Top;
                                hiddenText = cell.Value.ToString();
                            }
                        }
                        else if (column != null && string.IsNullOrEmpty(column.ToolTipText))
                        {
                            System.Drawing.Rectangle columnDisplayRectangle = dataGridView.GetColumnDisplayRectangle(column.Index, true);
                            System.Drawing.Size columnHeaderPreferredSize = System.Windows.Forms.TextRenderer.MeasureText(column.HeaderText, dataGridView.Font);
                            int columnHeaderPreferredWidth = columnHeaderPreferredSize.Width;

                            if (columnHeaderPreferredWidth <= column.Width
                                && columnDisplayRectangle.Left + columnHeaderPreferredWidth <= dataGridView.ClientRectangle.Right)
                                break;

                            columnDisplayRectangle = dataGridView.RectangleToScreen(columnDisplayRectangle);
                            x = columnDisplayRectangle.Left;
                            y = columnDisplayRectangle.Top;
                            hiddenText = column.HeaderText;
                        }
                    }
                    break;

                case ToolTipOwnerType.ListBox:
                    {
                        System.Windows.Forms.ListBox listBox = (System.Windows.Forms.ListBox)mOwner;
                        string text = mOwnerItem.ToString();
                        System.Drawing.Size textSize = System.Windows.Forms.TextRenderer.MeasureText(text, listBox.Font);
                        // The text is compared with the list box's client width rather than the
                        // item rectangle, and the item rectangle is used only for positioning.
                        if (textSize.Width > listBox.ClientRectangle.Width)
                        {
                            System.Drawing.Rectangle rect = listBox.GetItemRectangle(mnOwnerRowIndex);
                            rect = listBox.RectangleToScreen(rect);
                            x = rect.Left;
                            y = rect.Top;
                            hiddenText = text;
                        }
                    }
                    break;
            }

            return hiddenText;
        }

        /// <summary>
        /// Backing delegate for NeedToolTip; it is invoked directly in InitialShowDelayTimer_Tick.
        /// </summary>
        private System.EventHandler<NeedToolTipEventArgs> mNeedToolTipHandler;

        [InternalUseOnly]
        public event EventHandler<NeedToolTipEventArgs> NeedToolTip
        {
            // Synchronized makes add and remove lock on this instance.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.mNeedToolTipHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.mNeedToolTipHandler -= value;
            }
        }

        /// <summary>
        /// Content comes from the hovered item, or from the owner when there is no item. An
        /// explicit contents-map entry wins even when its value is null; otherwise the target's
        /// ToolTipText is used, and empty text counts as none. Map keys compare by Equals, so list
        /// box items that are equal strings share one entry.
        /// </summary>
        object LoadToolTipContent()
        {
            object content = null;

            object target = mOwnerItem != null ? mOwnerItem : mOwner;
            if (!mToolTipContentsMap.TryGetValue(target, out content))
            {
                string toolTipText = GetToolTipTextProperty(target);
                if (!string.IsNullOrEmpty(toolTipText))
                    content = toolTipText;
            }

            return content;
        }

        /// <summary>
        /// Reflection reads a public ToolTipText property from any type, which covers WinForms
        /// items such as TreeNode, ListViewItem, ToolBarButton and DataGridViewCell. It returns
        /// null when there is no such property or no public getter, and a non-string property fails
        /// the cast. target must be non-null.
        /// </summary>
        protected static string GetToolTipTextProperty(object target)
        {
            Type targetType = target.GetType();
            System.Reflection.PropertyInfo info = targetType.GetProperty("ToolTipText");
            if (info != null)
            {
                System.Reflection.MethodInfo getMethod = info.GetGetMethod();
                if (getMethod != null)
                {
                    string retVal = (string)getMethod.Invoke(target, new object[0]);
                    return retVal;
                }
            }
            return null;
        }
        /// <summary>
        /// Sets or clears TVS_NOTOOLTIPS on the native tree view; reading Handle creates the handle
        /// if it doesn't exist yet. Disabling also subscribes so the bit is reapplied after handle
        /// recreation or style changes, and enabling unsubscribes. Null is ignored. The handler
        /// casts sender to TreeView, so only TreeView instances may be disabled.
        /// </summary>
        [InternalUseOnly]
        public static void SetTreeViewToolTip(System.Windows.Forms.Control treeView, bool enable)
        {
            if (treeView == null)
                return;

            if (enable)
            {
                Win32.ModifyStyle(treeView.Handle, Win32.TVS_NOTOOLTIPS, 0);
                treeView.HandleCreated -= TreeView_StyleOrHandleChanged;
                treeView.StyleChanged -= TreeView_StyleOrHandleChanged;
            }
            else
            {
                Win32.ModifyStyle(treeView.Handle, 0, Win32.TVS_NOTOOLTIPS);
                treeView.HandleCreated += TreeView_StyleOrHandleChanged;
                treeView.StyleChanged += TreeView_StyleOrHandleChanged;
            }
        }

        static void TreeView_StyleOrHandleChanged(object sender, EventArgs e)
        {
            // Reapplies the bit. ModifyStyle writes only when the bit is missing, so repeated
            // events cost a single read.
            Win32.ModifyStyle(((System.Windows.Forms.TreeView)sender).Handle, 0, Win32.TVS_NOTOOLTIPS);
        }

        internal static class Win32
        {
            public const int GWL_STYLE = -16;
            public const int TVS_NOTOOLTIPS = 0x0080;

            /// <summary>
            /// Clears the remove bits and sets the add bits in GWL_STYLE, writing only when the
            /// value changes. For example, style 0x0037 with add 0x0080 becomes 0x00B7; if 0x0080
            /// is already set, nothing is written.
            /// </summary>
            public static void ModifyStyle(IntPtr hWnd, int remove, int add)
            {
                IntPtr result;
                IntPtr style = Autodesk.Windows.NativeMethods.GetWindowLongPtr(hWnd, GWL_STYLE);
                IntPtr value = (IntPtr)((style.ToInt32() & ~remove) | add);

                if (style.ToInt32() == value.ToInt32())
                    return;

                result = Autodesk.Windows.NativeMethods.SetWindowLongPtr(hWnd, GWL_STYLE, value);
                RibbonUtil.UnreferencedParameter(result);
            }
        }

        /// <summary>
        /// Explicit content per target or item. A null value is a deliberate entry that blocks the
        /// ToolTipText fallback.
        /// </summary>
        private Dictionary<object, object> mToolTipContentsMap = new Dictionary<object, object>();
        /// <summary>
        /// Holds every registered target with its hit-test kind; membership also means mouse
        /// handlers are attached.
        /// </summary>
        private Dictionary<Object,ToolTipOwnerType> mToolTipOwnersMap = new Dictionary<Object, ToolTipOwnerType>();
        /// <summary>
        /// The control under the pointer and the item hit within it; both are null after
        /// MouseLeave.
        /// </summary>
        private object mOwner;
        private object mOwnerItem;
        /// <summary>
        /// Owner and item as they were at the last MouseLeave, compared in MouseEnter.
        /// </summary>
        private object mPreviourOwner;
        private object mPreviourOwnerItem;
        /// <summary>
        /// Row and column of the hovered item for list views, list boxes and grids; the row is -1
        /// for a grid column header.
        /// </summary>
        private int mnOwnerRowIndex;
        private int mnOwnerColumnIndex;
        /// <summary>
        /// Set by a mouse-up, it suppresses showing until the hovered item changes or the pointer
        /// leaves.
        /// </summary>
        private bool mbClicked;
        private int mnTickCountWhenClose;
        private DispatcherTimer mInitialShowDelayTimer;
    }
}
