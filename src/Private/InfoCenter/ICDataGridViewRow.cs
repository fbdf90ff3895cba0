/*
 * Grid row that users cannot resize. It carries a string through mControlName, which stays null
 * until it is set.
 */
using System;
using System.Windows.Forms;


namespace Autodesk.Private.InfoCenter
{
    class ICDataGridViewRow : DataGridViewRow
    {
        private String Name = null;

        public ICDataGridViewRow()
        {
            ICDataGridView();
        }

        public void ICDataGridView()
        {
            this.Resizable = DataGridViewTriState.False;
        }

        public String mControlName
        {
            get { return Name; }
            set { Name = value; }
        }
    }
}
