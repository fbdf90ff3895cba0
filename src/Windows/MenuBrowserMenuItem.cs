/*
 * Represents one node of the menu browser tree: a WPF menu item that carries a UID, macro, help
 * string, tags and expression flags. It derives its action path and root item by walking Parent.
 * The recursive lookups FindMenuItemByActionPath and GetMenuItem descend only into items that
 * count as submenus, meaning non-separators without a macro. Access-key text for the header is
 * parsed lazily with '_' as the marker and cached until the header changes. The icon is fetched
 * once, on the first read of LazyIcon, from the root menu's CommandTarget.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Autodesk.Windows
{
    public class MenuBrowserMenuItem : MenuItem
    {
        public MenuBrowserMenuItem()
        {
            // string.Empty is a sentinel meaning the icon has not been fetched yet. LazyIcon
            // replaces it with null or a bitmap on the first read.
            Icon = string.Empty;
        }

        [Bindable(true)]
        public object LazyIcon
        {
            get
            {
                // The reference check against the sentinel passes once, because Icon becomes null
                // before the lookup. Items with a SysMenuID of 0 or less, or with no
                // MenuBrowserMenu ancestor, keep a null icon and are never queried again.
                if( ReferenceEquals(Icon, string.Empty) )
                {
                    Icon = null;
                    if( mnSysMenuID > 0 )
                    {
                        MenuBrowserMenu root = GetRoot();
                        if( root != null )
                            Icon = root.CommandTarget.GetBitmapForMenuItem(mnSysMenuID);
                    }
                }
                return Icon;
            }
        }

        /// <summary>
        /// Follows Parent links up to the first MenuBrowserMenu, and returns null if the item is
        /// not attached under one.
        /// </summary>
        private MenuBrowserMenu GetRoot()
        {
            for( FrameworkElement parent = (FrameworkElement)Parent ;parent != null ;
                parent = (FrameworkElement)parent.Parent )
            {
                MenuBrowserMenu menu = parent as MenuBrowserMenu;
                if( menu != null )
                    return menu;
            }
            return null;
        }

        /// <summary>
        /// Joins header texts from the top-level item down with " &gt; ". A top-level item's Parent
        /// is the menu itself, so its path is its HeaderText alone. For "_File" containing "_Open"
        /// the path is "File &gt; Open".
        /// </summary>
        public string ActionPath
        {
            get
            {
                MenuBrowserMenuItem parent = Parent as MenuBrowserMenuItem;
                if( parent != null )
                    return parent.ActionPath + " > " + this.HeaderText;
                return this.HeaderText;
            }
        }

        /// <summary>
        /// Topmost MenuBrowserMenuItem ancestor, or this item when it sits directly in the menu.
        /// Search uses its header to regroup promoted results.
        /// </summary>
        internal MenuBrowserMenuItem RootParent
        {
            get
            {
                MenuBrowserMenuItem parent = Parent as MenuBrowserMenuItem;
                if( parent != null )
                    return parent.RootParent;

                return this;
            }
        }

        public string UID
        {
            get { return this.msID; }
            set { this.msID = value; }
        }

        public string Macro
        {
            get { return this.msMacro; }
            set { this.msMacro = value; }
        }

        public string CommandDisplayName
        {
            get { return this.msCommandDisplayName; }
            set { this.msCommandDisplayName = value; }
        }

        public string Expression
        {
            get { return this.msExpression; }
            set { this.msExpression = value; }
        }

        public string Shortcut
        {
            get { return this.msShortcut; }
            set
            {
                this.msShortcut = value;
                // Mirrors the shortcut into InputGestureText so that the menu item displays it.
                this.InputGestureText = msShortcut;
            }
        }

        public string HelpString
        {
            get { return this.msHelpString; }
            set { this.msHelpString = value; }
        }

        public int SysMenuID
        {
            get { return this.mnSysMenuID; }
            set { this.mnSysMenuID = value; }
        }

        public char AccessKeyMaker
        {
            get { return this.mAccessKeyMaker; }
        }

        /// <summary>
        /// This property and the two text properties below parse on their first read and share one
        /// cached result.
        /// </summary>
        public string AccessKey
        {
            get
            {
              if( !mIsAccessKeyLocated )
                this.ParseAccessKey();
              return this.mAccessKey;
            }
        }

        public string PreAccessKeyText
        {
            get
            {
              if( !this.mIsAccessKeyLocated )
                this.ParseAccessKey();
              return this.mStrPreAccessKey;
            }
        }

        public string PostAccessKeyText
        {
            get
            {
              if( !this.mIsAccessKeyLocated )
                this.ParseAccessKey();
              return this.mStrPostAccessKey;
            }
        }

        private void ParseAccessKey()
        {
          if( mIsAccessKeyLocated )
            return;
          mIsAccessKeyLocated = true;
          ParseAccessKey(Convert.ToString(this.Header), 
            AccessKeyMaker,
            ref this.mAccessKey, ref this.mStrPreAccessKey, ref this.mStrPostAccessKey);
        }

        protected override void OnHeaderChanged(object oldHeader, object newHeader)
        {
          base.OnHeaderChanged(oldHeader, newHeader);
          // Clearing the flag makes the next access-key read parse the new header.
          mIsAccessKeyLocated = false;
        }

        /// <summary>
        /// Returns the index of the first marker that is not doubled. For "Save __As _Copy", the
        /// pair at 5 is skipped, the search resumes at 7, and 10 is returned. A marker that is the
        /// last character is skipped the same way, giving -1.
        /// </summary>
        public static int FindAccessKeyMarker(string text, char accessKeyMarker)
        {
          int textLength = text.Length;
          int pos        = 0;

          while (pos < textLength)
          {
            int ampPos = text.IndexOf(accessKeyMarker, pos);

            if (ampPos == -1)
              return -1;

            if (ampPos + 1 < textLength && text[ampPos + 1] != accessKeyMarker)
            {
              return ampPos;
            }
            else
            {
              // We found an '_', but it was part of a '__' (escape sequence), so we
              // need to keep looking.
              pos = ampPos + 2;
            }
          }

          return -1;
        }

        public static void ParseAccessKey( string strInput, char accessKeyMaker, ref string accessKey, ref string strPreAccessKey, ref string strPostAccessKey)
        {
            // Outputs start as null. With "Save __As _Copy" the key is "C", the pre text is "Save
            // _As " with the doubled marker collapsed, and the post text is "opy". Without a
            // marker, the whole input, collapsed, becomes the pre text and the key stays null.
            string defaultString = null;
            strPostAccessKey = defaultString;
            accessKey = strPreAccessKey = defaultString;

            // No header, nothing to say...
            if (strInput == null || strInput.Length == 0)
              return;

            // Locate AccessKeyMaker
            int i = FindAccessKeyMarker(strInput, accessKeyMaker);
            string escapeSequence = string.Format("{0}{0}", accessKeyMaker);

            if( i < 0 || i + 1 >= strInput.Length )
            {
              strPreAccessKey = strInput.Replace(escapeSequence, accessKeyMaker.ToString());
              return;
            }

            // Yeah it got one.
            accessKey = strInput[i + 1].ToString();
            strPreAccessKey = strInput.Substring(0,i);
            strPreAccessKey = strPreAccessKey.Replace(escapeSequence, accessKeyMaker.ToString() );

            // When the key is the last character, as in "Sav_e", the post text stays null.
            if( i + 2 < strInput.Length )
            {
              strPostAccessKey = strInput.Substring(i + 2, strInput.Length-i-2);
              strPostAccessKey = strPostAccessKey.Replace(escapeSequence, accessKeyMaker.ToString() );
              return;
            }

            strPostAccessKey = null;
        }

        public IntPtr MessageReceiver
        {
            get { return mpMessageReceiver; }
            set { mpMessageReceiver = value; }
        }

        internal bool HasTags
        {
            // Checks the field directly, so asking does not allocate the collection, unlike Tags.
            get { return (this.msTags != null && this.msTags.Count > 0); }
        }

        public StringCollection Tags
        {
            get
            {
                if( this.msTags == null )
                {
                    this.msTags = new StringCollection();
                }
                return this.msTags;
            }
        }

        public bool HasExpression
        {
            get { return this.mbHasExpression; }
            set { this.mbHasExpression = value; }
        }

        public bool IsSeparator
        {
            get { return this.mbIsSeparator; }
            set { this.mbIsSeparator = value; }
        }

        public bool IsLazyLoaded
        {
            get { return this.mbLazyLoaded; }
            set { this.mbLazyLoaded = value; }
        }

        public bool ExpressionResult
        {
            // Items without an expression report true whatever value was stored.
            get { return (!HasExpression || this.mbExpressionResult); }
            set { this.mbExpressionResult = value; }
        }
        private bool mbExpressionResult = true;
        private IntPtr mpMessageReceiver = IntPtr.Zero;

        internal bool IsSubMenu
        {
            // Any non-separator without a macro counts, including one with no children yet, so the
            // lookups descend into empty or unpopulated items.
            get { return !IsSeparator && msMacro == null; }
        }

        /// <summary>
        /// Returns itself on an exact path match and gives up early when the path does not start
        /// with its own. Unlike the menu-level version, it does not populate lazy children.
        /// </summary>
        internal MenuBrowserMenuItem FindMenuItemByActionPath(String actionPath)
        {
            if( actionPath == null || String.Empty == actionPath )
              return null;

            if( ActionPath == actionPath )
              return this;

            if( !actionPath.StartsWith(ActionPath) )
              return null;

            foreach( MenuBrowserMenuItem menuItem in Items )
            {
              if( menuItem == null || menuItem.IsSeparator )
                continue;

              if( menuItem.ActionPath == actionPath )
                return menuItem;

              // Is it within this path
              if( actionPath.StartsWith(menuItem.ActionPath) )
              {
                if( menuItem.IsSubMenu )
                {

                  MenuBrowserMenuItem mi = menuItem.FindMenuItemByActionPath(actionPath);
                  if( mi != null )
                    return mi;
                }
              }
            }

            return null;
        }

        /// <summary>
        /// Same case-insensitive comparison on the chosen field as the menu-level GetMenuItem, but
        /// without the lazy-node pass. Only descendants are compared, not the item itself.
        /// </summary>
        internal MenuBrowserMenuItem GetMenuItem(string key, MenuItemQueryEnum queryMethod)
        {
            if( key == null || String.Empty == key )
              return null;

            foreach( MenuBrowserMenuItem menuItem in Items )
            {
              if( menuItem == null || menuItem.IsSeparator )
                continue;

              string valueToCompare = null;
              switch( queryMethod )
              {
                case MenuItemQueryEnum.kByID:
                  valueToCompare = menuItem.UID;
                break;
                case MenuItemQueryEnum.kByMacro:
                  valueToCompare = menuItem.Macro;
                break;
                case MenuItemQueryEnum.kByName:
                  valueToCompare = menuItem.Name;
                break;
                default:
                  return null;
              }

              if( String.Compare(valueToCompare, key, true) == 0 )
                return menuItem;

              if( menuItem.IsSubMenu )
              {
                MenuBrowserMenuItem mi = menuItem.GetMenuItem(key, queryMethod);
                if( mi != null )
                  return mi;
              }
            }

            return null;
        }

        public void AddSubItem(MenuBrowserMenuItem item, int pos)
        {
            // Items that are not submenus ignore the call, and a position beyond the end appends.
            if( !IsSubMenu )
                return;
            if( pos > Items.Count )
                pos = Items.Count;
            Items.Insert(pos, item);
        }

        internal string HeaderText
        {
            get
            {
                // Removes every underscore, so access-key markers and escaped pairs both vanish
                // from the text used for paths and search.
                return Convert.ToString(Header).Replace("_", "");
            }
        }

        internal int Index
        {
            get { return mnIndex; }
            set { mnIndex = value; }
        }

        private int mnSysMenuID;
        private String msID;
        private String msMacro;
        private String msCommandDisplayName;
        private String msExpression;
        private String msShortcut;
        private string msHelpString;
        private bool mbHasExpression;
        private bool mbIsSeparator;
        private bool mbLazyLoaded;

        private string mAccessKey;
        private string mStrPreAccessKey;
        private string mStrPostAccessKey;
        private bool mIsAccessKeyLocated = false;
        private StringCollection msTags = null;
        private int mnIndex = -1;
        /// <summary>
        /// No code in this class assigns it, so the marker stays an underscore.
        /// </summary>
        private char mAccessKeyMaker = '_';
    }
}
