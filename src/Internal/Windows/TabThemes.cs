using System.Collections.Generic;
using Autodesk.Windows;
using Autodesk.Private.Windows;

namespace Autodesk.Internal.Windows
{
    /// <summary>
    /// The tab themes of contextual tabs: the standard ones, loaded from the TabThemeDictionary
    /// resource, and the custom ones that the host adds.
    /// </summary>
    [InternalUseOnly]
    public static class TabThemes
    {
        private static TabThemeDictionary mStandardThemes;

        private static Dictionary<string, TabTheme> mCustomThemes = new Dictionary<string, TabTheme>();

        [InternalUseOnly]
        public static TabTheme Green
        {
            get { return mStandardThemes["Green"]; }
        }

        internal static Dictionary<string, TabTheme> StandardThemes
        {
            get { return mStandardThemes; }
        }

        /// <summary>
        /// Themes added by the host; contextual tabs use them after the standard ones.
        /// </summary>
        [InternalUseOnly]
        public static Dictionary<string, TabTheme> CustomThemes
        {
            get { return mCustomThemes; }
        }

        static TabThemes()
        {
            mStandardThemes = ComponentManager.Resources["TabThemeDictionary"] as TabThemeDictionary;
            if (mStandardThemes == null)
            {
                throw new System.InvalidOperationException("TabThemeDictionary is not found in xaml resource");
            }
        }
    }
}
