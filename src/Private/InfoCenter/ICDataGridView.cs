/*
 * Builds a WinForms grid whose look and behaviour are fixed once in the constructor: columns
 * stretch to fill the width, header height sizes itself to its text, row heights stay fixed, and
 * the row header and add-row line are hidden. A click selects the whole row, and users may drag
 * columns into a new order.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    class ICDataGridView : DataGridView
    {
        public ICDataGridView()
        {
            this.Init();
        }

        private void Init()
        {
            // turn off the tooltip
            this.ShowCellToolTips = false;
            this.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            this.Dock = DockStyle.None;
            // The new font takes the grid's current Font with a regular style, so headers follow
            // the control's font without bold.
            this.ColumnHeadersDefaultCellStyle.Font = new Font(Font, FontStyle.Regular);
            this.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            this.AllowUserToAddRows = false;
            this.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.RowHeadersVisible = false;
            this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.BackgroundColor = Color.White;
            this.AllowUserToOrderColumns = true; 
        }
    }
}
