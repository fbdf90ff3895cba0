/*
 * Two string-keyed maps of Theme and TabTheme objects with no added behavior; Add throws on a
 * duplicate key, while the indexer replaces the entry.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Autodesk.Internal.Windows;


namespace Autodesk.Private.Windows
{
    class ThemeDictionary : Dictionary<String, Autodesk.Internal.Windows.Theme>
    {
        public ThemeDictionary()
        {

        }
    }
    class TabThemeDictionary : Dictionary<String, Autodesk.Internal.Windows.TabTheme>
    {
        public TabThemeDictionary()
        {

        }
    }

}
