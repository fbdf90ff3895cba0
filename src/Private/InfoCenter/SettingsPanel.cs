/*
 * The base user control for InfoCenter settings panels. Init applies the border and background on
 * every call, but only on the first call does it run InitializeComponent and then ConfigControl,
 * so subclasses build their controls before loading values into them. SaveToConfiguration,
 * ConfigControl, InitializeComponent and ValidateTextBox are empty virtual hooks for subclasses to
 * override. IsNeedToUpdatePalette lets a panel flag that its changes should refresh the palette.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Autodesk.Private.InfoCenter
{
    internal class SettingsPanel : UserControl
    {
        public static readonly string FromCADMgrName = "CADMgr";
        public static readonly string FromSettingsDlgName = "SettingsDlg";

        protected string mPanelTitle = null;
        protected bool mInitialized = false;
        protected bool mNeedToUpdatePalette = false;
        private Color mBorderColor = Color.FromArgb(127, 157, 185);
        private Color mBackColor = Color.FromArgb(250, 250, 251);

        public SettingsPanel()
        {
        }

        protected void Init()
        {
            BorderStyle = BorderStyle.FixedSingle;
            BackColor = mBackColor;

            // The styling above is reapplied on every call, but controls are built and loaded only
            // once.
            if (mInitialized)
                return;

            InitializeComponent();
            // The flag is set before ConfigControl, so an Init call made from inside ConfigControl
            // returns early instead of building the controls again.
            mInitialized = true;
            ConfigControl();
        }

        // called when Settings dialog need to show the palette.
        public virtual void SaveToConfiguration()
        {
        }

        public virtual void ConfigControl()
        {
        }

        protected virtual void InitializeComponent()
        {
        }

        public virtual void ValidateTextBox(TextBox tb)
        {
        }


        internal string Title
        {
            get
            {
                return mPanelTitle;
            }
            set
            {
                mPanelTitle = value;
            }
        }

        /// <summary>
        /// Property open for settings panels to update to call to update the palette
        /// </summary>
        public bool IsNeedToUpdatePalette
        {
            set { mNeedToUpdatePalette = value; }
            get { return mNeedToUpdatePalette; }
        }
    }
}
