using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Collections;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Reflection;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    internal static class RibbonUtil
    {
        private const double kFuzz = 0.000001;


        #region Collection Copy

        // Copy items in Collection
        internal static void CopyCollection<T>(ObservableCollection<T> srcCol, ObservableCollection<T> destCol)
        {
            if (destCol == null)
            {
                throw new ArgumentNullException("destCol");
            }

            foreach (T item in srcCol)
            {
                destCol.Add(item);
            }
        }




        // Copy items in Collection
        internal static void CopyCollection<T>(Collection<T> srcCol, Collection<T> destCol)
        {
            if (destCol == null)
            {
                throw new ArgumentNullException("destCol");
            }

            foreach (T item in srcCol)
            {
                destCol.Add(item);
            }
        }

        // Copy the items that match the predicate
        internal static void CopyCollectionIf<T>(Collection<T> srcCol, Collection<T> destCol, Predicate<T> match)
        {
            if (destCol == null)
            {
                throw new ArgumentNullException("destCol");
            }

            foreach (T item in srcCol)
            {
                if (match(item))
                    destCol.Add(item);
            }
        }

        #endregion


        #region Dragging Services


        internal static Point GetCursorPosition()
        {
            Win32.POINT pt;
            Win32.GetCursorPos(out pt);
            return new Point(pt.X, pt.Y);
        }

        // Check to see if elem contains the pt.
        // pt needs to be in device coordinates.
        internal static bool Contains(FrameworkElement elem, Point pt)
        {
            return Contains(elem, pt, 0, 0);
        }

        // As above, with the element's bounds inflated by dx and dy (negative values shrink them).
        internal static bool Contains(FrameworkElement elem, Point pt, double dx, double dy)
        {
            if (elem == null)
            {
                return false;
            }

            HwndSource hwndSource = (HwndSource)HwndSource.FromVisual(elem);
            if (hwndSource == null)
            {
                return false;
            }

            Point elemPt = elem.PointToScreen(new Point(0, 0));
            Rect r = new Rect(elemPt.X, elemPt.Y, elem.ActualWidth, elem.ActualHeight);
            r.Inflate(dx, dy);
            return r.Contains(pt);
        }

        // Create the Drag and Drop Window
        internal static Window CreateDragDropWindow(FrameworkElement dragElem)
        {
            return CreateDragDropWindow(dragElem, false);
        }

        // A vertical drag image is turned like the tabs of a vertical ribbon.
        internal static Window CreateDragDropWindow(FrameworkElement dragElem, bool vertical)
        {
            Window dragDropWindow = new Window();
            dragDropWindow.WindowStyle = WindowStyle.None;
            dragDropWindow.AllowsTransparency = true;
            dragDropWindow.AllowDrop = false;
            dragDropWindow.Background = null;
            dragDropWindow.IsHitTestVisible = false;
            dragDropWindow.SizeToContent = SizeToContent.WidthAndHeight;
            dragDropWindow.Topmost = true;
            dragDropWindow.ShowInTaskbar = false;
            dragDropWindow.Opacity = 0.7;

            dragDropWindow.SourceInitialized += new EventHandler((sender, args) =>
            {
                PresentationSource source = PresentationSource.FromVisual(dragDropWindow);
                IntPtr windowHandle = ((HwndSource)source).Handle;

                int windowExStyle = Win32.GetWindowLong(windowHandle, Win32.GWL_EXSTYLE);
                Win32.SetWindowLong(windowHandle, Win32.GWL_EXSTYLE, windowExStyle | Win32.WS_EX_LAYERED | NativeMethods.WS_EX_TRANSPARENT);
            });

            System.Windows.Shapes.Rectangle rect = new System.Windows.Shapes.Rectangle();
            rect.Width = dragElem.ActualWidth;
            rect.Height = dragElem.ActualHeight;
            rect.Fill = new VisualBrush(dragElem);
            if (vertical)
                rect.LayoutTransform = new RotateTransform(-90);
            dragDropWindow.Content = rect;

            return dragDropWindow;
        }
        #endregion


        #region VisualTree Helpers

        // Given an element in a DataTemplate, find its container
        public static FrameworkElement GetTemplateElement(DependencyObject depObj, DependencyObject parent)
        {
            if ((depObj == null) || (parent == null))
                return null;

            int numChildren = VisualTreeHelper.GetChildrenCount(parent);

            // Search the children first
            for (int i = 0; i < numChildren; i++)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
                if ((child != null) && (child.DataContext == depObj))
                {
                    return child;
                }
            }

            // Now search the grandchildren
            for (int i = 0; i < numChildren; i++)
            {
                FrameworkElement fwe = GetTemplateElement(depObj, VisualTreeHelper.GetChild(parent, i));
                if (fwe != null)
                {
                    return fwe;
                }
            }

            return null;
        }



        // Get all elements from a visual tree that are a certain type
        public static void GetElementsOfType(DependencyObject parent, Type type, Collection<FrameworkElement> elements)
        {
            if ((parent == null) || (type == null) || (elements == null))
                return;

            int numChildren = VisualTreeHelper.GetChildrenCount(parent);

            // Search the children first
            for (int i = 0; i < numChildren; i++)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
                if ((child != null) && type.IsInstanceOfType(child))
                {
                    elements.Add(child);
                }
            }

            // Now search the grandchildren
            for (int i = 0; i < numChildren; i++)
            {
                GetElementsOfType(VisualTreeHelper.GetChild(parent, i), type, elements);
            }
        }



        // Returns an element in a ControlTemplate by its name, if present
        public static Visual GetDescendantByName(Visual element, string name)
        {
            return GetDescendant(element, delegate(Visual visual) { return visual is FrameworkElement && (visual as FrameworkElement).Name == name; });
        }

        // The first element of the visual tree, depth first from element itself, that matches;
        // templates are applied on the way down
        static Visual GetDescendant(Visual element, Predicate<Visual> match)
        {
            if (element == null)
                return null;

            if (match(element))
                return element;

            Visual resultElement = null;
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
                resultElement = GetDescendant(visual, match);

                if (resultElement != null)
                    break;
            }
            return resultElement;
        }



        // Get the ancestor of a given type (or of a type derived from it), or null
        public static Visual GetAncestor(Visual element, Type type)
        {
            return GetAncestor(element, type, false);
        }

        // With crossPopups, the root of a popup (it has no visual parent) goes on to its logical
        // parent, so elements in a popup find the popup and its owner.
        public static Visual GetAncestor(Visual element, Type type, bool crossPopups)
        {
            FrameworkElement fe = element as FrameworkElement;
            while (fe != null)
            {
                if (type.IsInstanceOfType(fe))
                {
                    return fe;
                }
                DependencyObject parent = VisualTreeHelper.GetParent(fe);
                if (parent == null && crossPopups)
                {
                    parent = fe.Parent;
                }
                fe = parent as FrameworkElement;
            }
            return null;
        }

        // Returns the first element (depth first) of a given type or of a type derived from it
        public static Visual GetDescendantByType(Visual element, Type type)
        {
            return GetDescendant(element, type.IsInstanceOfType);
        }

        // The DataContext of the element or of its nearest ancestor whose DataContext is of the type
        public static object FindDataContext(FrameworkElement element, Type type)
        {
            for (FrameworkElement fe = element; fe != null; fe = VisualTreeHelper.GetParent(fe) as FrameworkElement)
            {
                if (type.IsInstanceOfType(fe.DataContext))
                    return fe.DataContext;
            }
            return null;
        }

        // The list box item under the mouse, or null
        internal static ListBoxItem GetListBoxHitItem(ListBox listBox)
        {
            Visual hit = listBox.InputHitTest(Mouse.GetPosition(listBox)) as Visual;
            return GetAncestor(hit, typeof(ListBoxItem)) as ListBoxItem;
        }

        #endregion VisualTree Helpers

        #region Element Enumeration



        // Collection version
        public static Collection<object> EnumerateChildren(Collection<object> objects)
        {
            Collection<object> enumeratedObjects = new Collection<object>();
            foreach (object obj in objects)
            {
                EnumerateChildren(obj, enumeratedObjects);
            }
            return enumeratedObjects;
        }

        // Given an object, return the list of child objects
        public static void EnumerateChildren(object obj, Collection<object> enumeratedObjects)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            if (enumeratedObjects == null)
            {
                throw new ArgumentNullException("enumeratedObjects");
            }

            // First check to see if we've processed this object already
            if (enumeratedObjects.IndexOf(obj) >= 0)
            {
                return;
            }

            // Add it now
            enumeratedObjects.Add(obj);

            // Process it.  We start from the "top", but we cannot skip any of the
            // levels, since they can be sparesly populated.
            if (obj is RibbonDropDownButton)
            {

                RibbonDropDownButton button = obj as RibbonDropDownButton;

                // If we're using a panel source, we don't rely on anything else
                if (button.PanelSource != null)
                {
                    EnumerateChildren(button.PanelSource, enumeratedObjects);
                    return;
                }
                else if (button.Items != null)
                {
                    foreach (object child in button.Items)
                    {
                        EnumerateChildren(child, enumeratedObjects);
                    }
                }
            }
            else if (obj is RibbonPanelSource)
            {
                RibbonPanelSource panel = obj as RibbonPanelSource;

                foreach (RibbonItem item in panel.Items)
                {
                    EnumerateChildren(item, enumeratedObjects);
                }
            }
            else if (obj is RibbonPanelSourceCollection)
            {
                RibbonPanelSourceCollection panelSources = obj as RibbonPanelSourceCollection;

                foreach (RibbonPanelSource panel in panelSources)
                {
                    EnumerateChildren(panel, enumeratedObjects);
                }
            }
            else if (obj is RibbonPanel)
            {
                RibbonPanel panel = obj as RibbonPanel;

                // If we're using a panel source, we don't rely on the panels however
                if ((panel.Source != null) && (enumeratedObjects.IndexOf(panel.Source) < 0))
                {
                    EnumerateChildren(panel.Source, enumeratedObjects);
                    return;
                }
            }
            else if (obj is RibbonPanelCollection)
            {
                RibbonPanelCollection panels = obj as RibbonPanelCollection;
                foreach (RibbonPanel panel in panels)
                {
                    EnumerateChildren(panel, enumeratedObjects);
                }
            }
            else if (obj is RibbonTab)
            {
                RibbonTab tab = obj as RibbonTab;

                EnumerateChildren(tab.Panels, enumeratedObjects);
            }
            else if (obj is RibbonTabCollection)
            {
                RibbonTabCollection tabs = obj as RibbonTabCollection;

                foreach (RibbonTab tab in tabs)
                {
                    EnumerateChildren(tab, enumeratedObjects);
                }
            }
            else if (obj is RibbonControl)
            {
                RibbonControl ribbonControl = obj as RibbonControl;

                EnumerateChildren(ribbonControl.Tabs, enumeratedObjects);
            }
            else if (obj is RibbonRowPanel)
            {
                RibbonRowPanel rowPanel = obj as RibbonRowPanel;
                EnumerateChildren(rowPanel.Items, enumeratedObjects);
            }
        }

        #endregion


        #region Misc Helpers
        internal static bool FuzzyZero(double num)
        {
            return (num < kFuzz && num > -kFuzz);
        }

        internal static bool FuzzyEqual(double f1, double f2)
        {
            return FuzzyZero(f1 - f2);
        }

        // Marks a parameter as used on purpose
        internal static void UnreferencedParameter(object param)
        {
        }

        // Clicks the button as the user does: a toggle button toggles, Click is raised and the
        // button's command runs. A missing or disabled button is not clicked.
        internal static void ActivateButton(ButtonBase button)
        {
            if (button == null || !button.IsEnabled)
                return;

            typeof(ButtonBase).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, null);
        }

        // All frames of the image (an icon has one per size), or null when it cannot be loaded
        internal static ReadOnlyCollection<BitmapFrame> LoadImage(Uri uri)
        {
            try
            {
                return BitmapDecoder.Create(uri, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames;
            }
            catch (Exception)
            {
                return null;
            }
        }

        // The first RibbonItem whose Id equals id (ordinal); an empty id finds nothing
        internal static RibbonItem FindItem(string id, IEnumerable items)
        {
            if (string.IsNullOrEmpty(id) || items == null)
                return null;

            foreach (object obj in items)
            {
                RibbonItem item = obj as RibbonItem;
                if (item != null && string.CompareOrdinal(item.Id, id) == 0)
                    return item;
            }
            return null;
        }

        // Copies the settings of src to dest, except its source, which the caller sets
        internal static void CopyBinding(Binding src, Binding dest)
        {
            dest.Path = src.Path;
            dest.XPath = src.XPath;
            dest.Mode = src.Mode;
            dest.UpdateSourceTrigger = src.UpdateSourceTrigger;
            dest.Converter = src.Converter;
            dest.ConverterParameter = src.ConverterParameter;
            dest.ConverterCulture = src.ConverterCulture;
            dest.StringFormat = src.StringFormat;
            dest.FallbackValue = src.FallbackValue;
            dest.TargetNullValue = src.TargetNullValue;
        }

        // The DataTemplate for the type, from the application's resources or else from the
        // generic theme dictionary of the assembly that defines the type; null if neither has one.
        internal static DataTemplate FindDataTemplate(Type type, Assembly assembly)
        {
            DataTemplateKey key = new DataTemplateKey(type);
            if (Application.Current != null)
            {
                DataTemplate template = Application.Current.TryFindResource(key) as DataTemplate;
                if (template != null)
                    return template;
            }

            try
            {
                Uri uri = new Uri("/" + assembly.GetName().Name + ";component/Themes/generic.xaml", UriKind.Relative);
                ResourceDictionary dictionary = Application.LoadComponent(uri) as ResourceDictionary;
                return (dictionary != null) ? dictionary[key] as DataTemplate : null;
            }
            catch (System.IO.IOException)
            {
                return null;
            }
        }

        // The date group of a document: today, yesterday, a day of this week, last week, two or
        // three weeks ago, last month or older
        internal static string GetTimeGroup(DateTime dt)
        {
            int nDayOfWeek = (int)DateTime.Today.DayOfWeek;
            TimeSpan ts = DateTime.Today - dt.Date;
            string key;
            if (ts.TotalDays == 0)
                key = "MbToday";
            else if (ts.TotalDays == 1)
                key = "MbYesterday";
            else if (ts.TotalDays < nDayOfWeek)
                key = "Mb" + dt.DayOfWeek;
            else if (ts.TotalDays < nDayOfWeek + 7)
                key = "MbLastWeek";
            else if (ts.TotalDays < nDayOfWeek + 14)
                key = "MbTwoWeeksAgo";
            else if (ts.TotalDays < nDayOfWeek + 21)
                key = "MbThreeWeeksAgo";
            else if ((dt.Month == (DateTime.Today.Month - 1) && dt.Year == DateTime.Today.Year)
                || (dt.Month == 12 && DateTime.Today.Month == 1 && dt.Year == DateTime.Today.Year - 1))
                key = "MbLastMonth";
            else
                key = "MbOlder";
            return (string)ComponentManager.Resources[key];
        }

        private static Dictionary<string, string> mFileTypeGroups = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // The type group of a document: the description the system registers for its extension
        // (e.g. "Text Document" for .txt), or an empty string
        internal static string GetFileTypeGroup(string ext)
        {
            string group;
            if (!mFileTypeGroups.TryGetValue(ext, out group))
            {
                group = "";
                using (Microsoft.Win32.RegistryKey extKey = ext.Length > 0 ? Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext) : null)
                {
                    string progId = (extKey != null) ? extKey.GetValue("") as string : null;
                    if (!string.IsNullOrEmpty(progId))
                    {
                        using (Microsoft.Win32.RegistryKey typeKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(progId))
                        {
                            if (typeKey != null && typeKey.GetValue("") != null)
                                group = typeKey.GetValue("").ToString();
                        }
                    }
                }
                mFileTypeGroups.Add(ext, group);
            }
            return group;
        }
        #endregion

        // Keep a window within the bounds of the monitor
        internal static Point GetDraggedWindowPosition(Window wnd, Point start)
        {
            Win32.POINT pt;
            Win32.GetCursorPos(out pt);
            Point downPnt = new Point(pt.X - start.X, pt.Y - start.Y);

            if (downPnt.X < SystemParameters.VirtualScreenLeft)
                downPnt.X = SystemParameters.VirtualScreenLeft;
            else if ((downPnt.X + wnd.ActualWidth) > (SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth))
                downPnt.X = (SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth) - wnd.ActualWidth;

            if (downPnt.Y < SystemParameters.VirtualScreenTop)
                downPnt.Y = SystemParameters.VirtualScreenTop;
            else if ((downPnt.Y + wnd.ActualHeight) > (SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight))
                downPnt.Y = (SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight) - wnd.ActualHeight;

            return downPnt;
        }

        /// <summary>
        /// Returns a string with the "&amp;" shortcut convention converted to the "_" convention.
        /// One ampersand indicates a shortcut, two ampersands a literal ampersand.
        /// </summary>
        /// <param name="sText">A string with zero or more ampersands.</param>
        /// <returns>The string with the first shortcut ampersand replaced by an underscore.</returns>
        public static string ConvertShortcut(string sText)
        {
            int nLength = sText.Length;
            int nPrevIndex = 0;           

            nPrevIndex = sText.IndexOf('&', nPrevIndex);
            if (nPrevIndex < 0)
            {
                // Nothing to do
                return sText;
            }
            // else have an ampersand in the text.

            bool bShortcutFound = false;
            StringBuilder sb = new StringBuilder(sText);

            while (nPrevIndex >= 0)
            {
                // Have an ampersand
                if ((nPrevIndex + 1 < sb.Length) && (sb[nPrevIndex + 1] == '&'))
                {
                    // remove the second ampersand.
                    sb.Remove(nPrevIndex, 1);
                }
                else
                {
                    if (!bShortcutFound)
                    {
                        // Have a shortcutkey - replace the ampersand with an underscore.
                        sb[nPrevIndex] = '_';
                        bShortcutFound = true;
                    }
                }

                // Look for the next on
                String sTmp = sb.ToString();
                nPrevIndex = sTmp.IndexOf('&', nPrevIndex = nPrevIndex + 1);
            }
            return sb.ToString();
        }

        public static ushort MakeWord(int a, int b)
        {
            return (ushort)(((byte)((a) & 0xff)) | ((ushort)((byte)((b) & 0xff))) << 8);
        }

        public static long MakeLong(int a, int b)
        {
            return (ushort)((a) & 0xffff) | (long)((ushort)((b) & 0xffff)) << 16;
        }

        public static ushort Loword(int l)
        {
            return ((ushort)((l) & 0xffff));
        }

        public static ushort Hiword(int l)
        {
            return ((ushort)((long)(l) >> 16));
        }

        public static byte Lobyte(int l)
        {
            return ((byte)((l) & 0xff));
        }

        public static byte Hibyte(int l)
        {
            return ((byte)((long)(l) >> 8));
        }


        public static bool IsControlKeyPressed
        {
            get
            {
                int state = Win32.GetKeyState(0x11);

                return (state & 0x8000) == 0x8000;
            }
        }


        /// <summary>
        /// Find a menu item given it's tag (depth first)
        /// </summary>
        /// <param name="menu"> the menu to search </param>
        /// <param name="sTag"> the tag name </param>
        /// <returns>the menu item or null</returns>
        public static MenuItem FindMenuItemByTag(MenuBase menu, string sTag)
        {
            foreach (object item in menu.Items)
            {
                MenuItem menuItem = item as MenuItem;
                if (menuItem != null)
                {
                    MenuItem found = FindMenuItemByTag(menuItem, sTag);
                    if (found != null)
                        return found;
                }
            }

            return null;
        }

        private static MenuItem FindMenuItemByTag(MenuItem menuItem, string sTag)
        {
            if (menuItem.Tag is string && string.Compare((string)menuItem.Tag, sTag, true) == 0)   // case insensitive
            {
                return menuItem;
            }

            foreach (object item in menuItem.Items)
            {
                MenuItem childItem = item as MenuItem;
                if (childItem == null)
                    continue;

                MenuItem found = FindMenuItemByTag(childItem, sTag);
                if (found != null)
                    return found;
            }

            return null;
        }
    }
}

namespace Autodesk.Windows
{
    using Autodesk.Private.Windows;

    // UID Generator
    public static class UidGenerator
    {
        #region Public Methods

        // Generate uids for all elements in the collection -- does not recurse
        public static void GenerateUids(Collection<object> objects, string sPrefixIn)
        {
            GenerateOrDeleteUids(objects, sPrefixIn, false, false);
        }



        // Delete uids for all elements in the collection -- does not recurse
        public static void DeleteUids(Collection<object> objects)
        {
            GenerateOrDeleteUids(objects, null, false, true);
        }

        #endregion



        #region Private Methods

        // Recursively generate UIDs
        private static void GenerateUids(Collection<object> objects, string sPrefixIn, bool bRecursive)
        {
            GenerateOrDeleteUids(objects, sPrefixIn, bRecursive, false);
        }

        private static void GenerateOrDeleteUids(Collection<object> objects, string sPrefixIn, bool bRecursive, bool bDelete)
        {
            string sPrefix = (sPrefixIn != null) ? sPrefixIn : "";

            Collection<object> objectCol = null;

            if (bRecursive)
            {
                objectCol = RibbonUtil.EnumerateChildren(objects);
            }
            else
            {
                objectCol = objects;
            }

            Collection<IRibbonContentUid> cleanUids = new Collection<IRibbonContentUid>();
            Dictionary<String, Object> used = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

            foreach (object obj in objectCol)
            {
                IRibbonContentUid iUid = obj as IRibbonContentUid;
                if (iUid != null)
                {
                    if (bDelete)
                    {
                        iUid.UID = null;
                    }
                    else
                    {
                        String sUid = iUid.UID;
                        if (String.IsNullOrEmpty(sUid) || used.ContainsKey(sUid))
                        {
                            cleanUids.Add(iUid);
                        }
                        else if (!String.IsNullOrEmpty(sUid))
                        {
                            used[sUid] = null;
                        }
                    }
                }
            }


            if (bDelete) return;



            // Now generate new UIDs
            for (int objIndex = 0; objIndex < cleanUids.Count; ++objIndex)
            {
                IRibbonContentUid iUid = cleanUids[objIndex];

                for (uint uid = 1; uid < uint.MaxValue; ++uid)
                {
                    string sUID = String.Format("{0}{1:D4}", sPrefix, uid);

                    if (used.ContainsKey(sUID))
                    {
                        continue;
                    }
                    else
                    {
                        used[sUID] = null;

                        iUid.UID = sUID;

                        break;
                    }
                }
            }
        }
        #endregion
    }



    // Versioning Manager
    public static class RibbonContentVersionManager
    {
        #region Public Methods

        // Property used to determine if the versions are generated automatically
        public static bool IsAutoVersioningEnabled
        {
            get { return mbAutoVersioningEnabled; }

            set { mbAutoVersioningEnabled = value; }
        }

        #endregion

        #region Public Methods




        // Set the value for the specified dependency and also update versions if needed
        public static void SetValue(DependencyObject depObj, DependencyProperty dp, Object value)
        {
            Object oldValue = null;
            if (mbAutoVersioningEnabled)
            {
                oldValue = depObj.GetValue(dp);
            }

            depObj.SetValue(dp, value);

            if (!mbAutoVersioningEnabled)
            {
                return;
            }

            // If no change, then done.
            if (oldValue != null && value != null &&
              oldValue.Equals(value))
            {
                return;
            }

            SetModified(depObj);
        }


        public static bool IsVersioningEnabled
        {
            get { return mbVersioningEnabled; }

            set { mbVersioningEnabled = value; }
        }

        public static int HostMajorVersion
        {
            get { return mnHostMajorVersion; }
            set { mnHostMajorVersion = value; }
        }

        public static int HostMinorVersion
        {
            get { return mnHostMinorVersion; }
            set { mnHostMinorVersion = value; }
        }

        #endregion Public Methods



        #region Internal Methods

        // Set initial version info on a new object
        internal static void SetInitialVersion(RibbonContentVersion ver)
        {
            if (!mbVersioningEnabled)
            {
                return;
            }

            ver.UserVersion = 0;
            if (HostMajorVersion != 0)
            {
                ver.MajorVersion = HostMajorVersion;
            }

            if (HostMinorVersion != 0)
            {
                ver.MinorVersion = HostMinorVersion;
            }
        }



        // Mark an object with the modified version info
        public static void SetModified(Object obj)
        {
            if (!mbAutoVersioningEnabled)
            {
                return;
            }

            IRibbonContentVersion iRCV = obj as IRibbonContentVersion;
            if (iRCV == null)
            {
                return;
            }

            iRCV.UserVersion = 1;
            if (HostMajorVersion != 0)
            {
                iRCV.MajorVersion = HostMajorVersion;
            }

            if (HostMinorVersion != 0)
            {
                iRCV.MinorVersion = HostMinorVersion;
            }
        }



        public static void SetModifiedInObjects(IList objects)
        {
            if (!mbAutoVersioningEnabled)
            {
                return;
            }

            foreach (Object obj in objects)
            {
                SetModified(obj);
            }
        }



        // Set the versions on all the elements in the collection
        public static void SetVersion(Collection<Object> objects, int nMajorVersion, int nMinorVersion, int nUserVersion)
        {
            // This method can be used the reset versioning to unknown state.  Or to set a good
            // version number before instancing the model.
            if (nMajorVersion < 0 && nMinorVersion < 0 && nUserVersion < 0)
            {
                throw new ArgumentException("At least one of the versions should be >= 0");
            }

            Collection<Object> enumeratedObjects = RibbonUtil.EnumerateChildren(objects);

            foreach (Object obj in enumeratedObjects)
            {
                IRibbonContentVersion iVer = obj as IRibbonContentVersion;
                if (iVer != null)
                {
                    if (nMajorVersion >= 0)
                    {
                        iVer.MajorVersion = nMajorVersion;
                    }

                    if (nMinorVersion >= 0)
                    {
                        iVer.MinorVersion = nMinorVersion;
                    }

                    if (nUserVersion >= 0)
                    {
                        iVer.UserVersion = nUserVersion;
                    }
                }
            }
        }

        #endregion


        // Static members
        static RibbonContentVersionManager()
        {
            mbVersioningEnabled = false;                    // Off by default
            mbAutoVersioningEnabled = false;                // Off by default
            mnHostMajorVersion = -1;                        // Unset by default
            mnHostMinorVersion = -1;
            
            HostMajorVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;
            HostMinorVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor;
        }



        #region Private Variables

        // Versioning members
        private static bool        mbVersioningEnabled;          // Master versioning on/off
        private static bool        mbAutoVersioningEnabled;      // Auto generation of unsaved version info
        private static int         mnHostMajorVersion;           // Host major version to use for saving
        private static int         mnHostMinorVersion;           // Host minor version to use for saving


        #endregion
    }
}
