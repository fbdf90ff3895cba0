/*
 * A popup window that shows a menu browser view and closes itself once it loses activation. Menu,
 * MenuBrowserView and the access-key setup all pass through to the mMenuBrowserView element.
 * ShowMB sets Menu first, then calls SetStartupWithAccessKey, and shows the window only when that
 * returns true.
 */
using System;

using System.Windows;
using System.Windows.Media.Animation;

namespace Autodesk.Windows
{
    /// <summary>
    /// MenuBrowser类
    /// </summary>
    public partial class MenuBrowser : Window
    {
        static internal int defaultSelectedMenuIndex;

        nint parentHwnd = 0;

        /// <summary>
        /// 初始化MenuBrowser的新实例
        /// </summary>
        public MenuBrowser()
        {
            InitializeComponent();

            // Any loss of activation, such as a click elsewhere, ends the popup's life through
            // this handler.
            Deactivated += new EventHandler(MenuBrowser_Deactivated);
        }

        /// <summary>
        /// 父窗口句柄
        /// </summary>
        internal nint ParentHwnd
        {
            get
            {
                return parentHwnd;
            }
            set
            {
                parentHwnd = value;
            }
        }

        /// <summary>
        /// 窗口失去活动触发的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MenuBrowser_Deactivated(object sender, EventArgs e)
        {
            // Exceptions from the command target's callback are swallowed so the window still
            // closes.
            try
            {
                if (this.Menu.CommandTarget != null)
                {
                    this.Menu.CommandTarget.MenuBrowser_Closed();
                }
            }
            catch (Exception)
            {
            }
            // Runs whether CommandTarget is null, its callback succeeds or it throws.
            this.Close();
        }

        /// <summary>
        /// 菜单命令类
        /// </summary>
        internal MenuBrowserMenu Menu
        {
            get
            {
                return this.mMenuBrowserView.Menu;
            }
            set
            {
                this.mMenuBrowserView.Menu = value;
            }
        }

        /// <summary>
        /// 获取菜单浏览器界面的实例
        /// </summary>
        internal MenuBrowserView MenuBrowserView
        {
            get
            {
                return this.mMenuBrowserView;
            }
        }

        /// <summary>
        /// 设置菜单命令类实例
        /// </summary>
        /// <param name="accessKey"></param>
        /// <returns>如果设置正确,且至少有一个菜单命令类实例，返回True，否则返回False</returns>
        internal bool SetStartupWithAccessKey(char accessKey)
        {
            // A false result makes ShowMB return false without ever showing this window.
            return mMenuBrowserView.SetStartupWithAccessKey(accessKey);
        }
    }
}
