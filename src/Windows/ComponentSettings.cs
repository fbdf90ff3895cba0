/*
 * Keeps four settings in plain fields set when the object is built. The theme and the quick access
 * toolbar location can be replaced through setters. The key tip manager and the toolbar tray are
 * created once here and can only be read after that.
 */
using Autodesk.Internal.Windows;
using Autodesk.Windows.ToolBars;

namespace Autodesk.Windows
{
    /// <summary>
    /// The application level settings held by ComponentManager.Settings. Only ComponentManager
    /// creates it.
    /// </summary>
    [PrivateUseOnly]
    public class ComponentSettings
    {
        private Theme mCurrentTheme = Themes.Dark;
        /// <summary>
        /// This instance is never replaced, so every caller reading KeyTipManager gets the same
        /// object.
        /// </summary>
        private KeyTipManager mKeyTipManager = new KeyTipManager();
        private QuickAccessToolBarLocation mQuickAccessToolBarLocation = QuickAccessToolBarLocation.AboveRibbon;
        private QuickAccessToolBarTraySource mQuickAccessToolBarTray = new QuickAccessToolBarTraySource();

        internal ComponentSettings()
        {
        }

        /// <summary>
        /// The current theme; Themes.Dark by default.
        /// </summary>
        public Theme CurrentTheme
        {
            get { return mCurrentTheme; }
            // The setter stores the value with no null check and raises no change event, so only
            // later reads of this property see a new theme.
            set { mCurrentTheme = value; }
        }

        public KeyTipManager KeyTipManager
        {
            get { return mKeyTipManager; }
        }

        public QuickAccessToolBarLocation QuickAccessToolBarLocation
        {
            get { return mQuickAccessToolBarLocation; }
            set { mQuickAccessToolBarLocation = value; }
        }

        public QuickAccessToolBarTraySource QuickAccessToolBarTray
        {
            get { return mQuickAccessToolBarTray; }
        }
    }
}
