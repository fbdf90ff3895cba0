using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Autodesk.Windows
{
    /// <summary>
    /// MenuBrowerShow类
    /// </summary>
    public class MenuBrowserShow
    {
        private const int HWND_TOPMOST = -1;
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;

        /// <summary>
        /// 调用user32动态链接库中的SetWindowPos方法，用以调整指定的窗口的大小、位置和Z顺序。
        /// </summary>
        /// <param name="hWnd">调整窗口的句柄，标识想要调整的窗口</param>
        /// <param name="hWndInsertAfter">调整窗口Z次序</param>
        /// <param name="x">窗口新的x轴坐标</param>
        /// <param name="y">窗口新的y轴坐标</param>
        /// <param name="cx">窗口新的宽度</param>
        /// <param name="cy">窗口新的高度</param>
        /// <param name="nFlags">窗口尺寸和窗口定位的几个重要选项，取值如下：<br>
        /// SWP_DRAWFRAME 围绕窗口画边框</br><br>
        /// SWP_HIDEWINDOW 隐藏窗口</br><br>
        /// SWP_NOACTIVE 不激活窗口</br><br>
        /// SWP_NOCOPYBITS 客户区不保存</br><br>
        /// SWP_NOMOVE 保持当前位置</br><br>
        /// SWP_NOOWNERZORDER  保持围绕父窗口的Z次序</br><br>
        /// SWP_NOREDRAW 不重绘  </br><br>
        /// SWP_NOREPOSITION 与SWP_NOOWNERZORDER相同</br><br>
        /// SWP_NOSENDCHANGING 忽略WM_WINDOWPOSCHANGUNG消息</br><br>
        /// SWP_NOSIZE 保持当前大小</br><br>
        /// SWP_NOZORDER 保持当前Z次序</br><br>
        /// SWP_SHOWWINDOW 显示窗口  </br></param>
        /// <returns>如果函数执行成功,返回非零值;如果函数执行失败,返回0值</returns>
        [DllImport("user32")]
        public static extern bool SetWindowPos(nint hWnd, nint hWndInsertAfter,
                                                         int x, int y, int cx, int cy, int nFlags);

        /// <summary>
        /// 调用user32动态链接库中的SetParent方法，用以改变某个窗口的父窗口，执行成功则返回它的原父窗口句柄，否则返回NULL。
        /// </summary>
        /// <param name="hWnd">要设置父窗口的窗口句柄</param>
        /// <param name="hParentWnd">父窗口的句柄</param>
        /// <returns>如执行成功则返回它的原父窗口句柄，否则返回NULL。</returns>
        [DllImport("user32")]
        public static extern nint SetParent(nint hWnd, nint hParentWnd);

        /// <summary>
        /// 调用user32动态链接库中的GetParent方法，以获取特定窗口的父窗口句柄。
        /// </summary>
        /// <param name="hWnd">想要获取父窗口的窗口句柄</param>
        /// <returns>执行成功则父窗口句柄，否则返回NULL。</returns>
        [DllImport("user32")]
        public static extern nint GetParent(nint hWnd);

        /// <summary>
        /// 显示MenuBrowser对象
        /// </summary>
        /// <param name="x">窗体的水平坐标</param>
        /// <param name="y">窗体的垂直坐标</param>
        /// <param name="maxHeight">窗体的最大高度</param>
        /// <param name="menuBrowserDB">一个MenuBrowserDB实例，用以描述指定的Menu Browser数据结构</param>
        /// <param name="bShowToUpper">指定浏览器窗口相对于工具栏的位置</param>
        /// <param name="menuBrowserBtnHandle">工具栏的句柄</param>
        /// <param name="accessKey">快捷键</param>
        /// <returns>如果函数执行成功,返回True值;如果函数执行失败,返回False值</returns>
        public static bool ShowMB(int x, int y, int maxHeight, MenuBrowserMenu menuBrowserDB,
                                  bool bShowToUpper, nint menuBrowserBtnHandle, char accessKey)
        {
            MenuBrowser mb = new MenuBrowser();

            mb.Menu = menuBrowserDB;

            //无可执行菜单
            if (!mb.SetStartupWithAccessKey(accessKey))
            {
                return false;
            }

            mb.Left = x;
            mb.Top = y;
            mb.MaxHeight = maxHeight;
            mb.MenuBrowserView.WindowMaxHeight = mb.MaxHeight;

            mb.MenuBrowserView.ShowDirectionIsUpper = bShowToUpper;

            mb.ParentHwnd = menuBrowserBtnHandle;

            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(mb);
            nint parentHwnd = GetParent(menuBrowserBtnHandle);//得到工具栏的父窗口，这是逻辑结构中的父窗口
            windowInteropHelper.Owner = parentHwnd;//设置菜单浏览器窗口的父窗口为工具栏的父窗口
            SetParent(windowInteropHelper.Handle, parentHwnd);//改变菜单浏览器窗口的父窗口

            //将菜单浏览按钮置于最顶层，不改变其位置和大小
            if (menuBrowserBtnHandle != IntPtr.Zero)
            {
                SetWindowPos(menuBrowserBtnHandle, (nint)HWND_TOPMOST, 0, 0, 0, 0,
                                SWP_NOSIZE | SWP_NOMOVE);
            }
            mb.Show();
            return true;
        }
    }
}
