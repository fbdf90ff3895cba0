using System.Windows.Forms;

namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// Special class to implement the numeric ip textbox.
    /// </summary>
    class InfoNumTextBox : TextBox
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public InfoNumTextBox() : base()
        {
            this.MaxLength = 2;
        }

        /// <summary>
        /// Overloaded function to only allow numeric entries into textBox.
        /// User cannot enter any kind of alpha character.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (e.KeyChar < '0' || e.KeyChar > '9')
            {
                if ((e.KeyChar != 8) && (e.KeyChar != 13))
                {
                    e.KeyChar = (char)13;
                    e.Handled = true;
                }
            }
            base.OnKeyPress(e);
        }
    }
}
