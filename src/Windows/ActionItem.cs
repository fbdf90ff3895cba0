/*
 * A recent-action entry: a menu item whose header and UID are the action path. It keeps the macro
 * and carries a pinned flag that protects it from eviction.
 */
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows;

namespace Autodesk.Windows
{
    class ActionItem : MenuBrowserMenuItem
    {
        protected bool mbPinned;
        public bool Pinned
        {
          get { return this.mbPinned; }
          set { this.mbPinned = value; }
        }

        public ActionItem()
        {
        }
    
        /// <summary>
        /// Copies the item's current path and macro, always unpinned.
        /// </summary>
        public ActionItem(MenuBrowserMenuItem item)
        : this(item.ActionPath, item.Macro, false)
        {
        }
    
        public ActionItem(string fullName, string macro, bool pinned)
        {
            mbPinned = pinned;

            this.Header = fullName;
            this.UID = fullName;
            this.Macro = macro;
        }
    }
}
