/*
 * Exposes the Dark and Light entries of the ThemeDictionary resource, looked up by key on each
 * read.
 */
using Autodesk.Windows;
using Autodesk.Private.Windows;

namespace Autodesk.Internal.Windows
{
    /// <summary>
    /// The standard application themes, loaded from the ThemeDictionary resource.
    /// </summary>
    [InternalUseOnly]
    public static class Themes
    {
        private static ThemeDictionary mStandardThemes;

        [InternalUseOnly]
        public static Theme Dark
        {
            get { return mStandardThemes["Dark"]; }
        }

        [InternalUseOnly]
        public static Theme Light
        {
            get { return mStandardThemes["Light"]; }
        }

        /// <summary>
        /// A missing resource makes the type initializer fail. Dark, Light and every later use of
        /// the type then throw TypeInitializationException.
        /// </summary>
        static Themes()
        {
            mStandardThemes = ComponentManager.Resources["ThemeDictionary"] as ThemeDictionary;
            if (mStandardThemes == null)
            {
                throw new System.InvalidOperationException("ThemeDictionary is not found in xaml resource");
            }
        }
    }
}
