using System.Collections.Generic;

namespace Autodesk.Windows
{
    /// <summary>
    /// A named look of the menu browser (MenuBrowserView.CurrentTheme).
    /// </summary>
    public class MenuBrowserTheme
    {
        public MenuBrowserTheme()
        {
        }

        public MenuBrowserTheme(string name)
        {
            mName = name;
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        private string mName;
    }

    /// <summary>
    /// The menu browser themes by name (the "ThemeDictionary" resource of MenuBrowserView).
    /// </summary>
    public class MenuBrowserThemeDictionary : Dictionary<string, MenuBrowserTheme>
    {
        /// <summary>
        /// Gives null for a name that is not in the dictionary.
        /// </summary>
        public new MenuBrowserTheme this[string name]
        {
            get
            {
                MenuBrowserTheme theme;
                TryGetValue(name, out theme);
                return theme;
            }
        }
    }
}
