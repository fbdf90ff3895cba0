/*
 * Example host, second part: what the host hands the menu browser (IMenuBrowserCommandTarget) and the InfoCenter
 * (ICommunicationCenterConnector). Its documents are names only: it writes what was asked of them to its log.
 */
using System;
using System.Globalization;
using System.Windows.Media.Imaging;
using Autodesk.Internal.InfoCenter;
using Autodesk.Windows;

namespace ExampleHost
{
    public partial class HostWindow
    {
        // IMenuBrowserCommandTarget: the menu browser asks the host to run its items and open its files.
        public void Execute(MenuBrowserMenuItem menuItem) { Log("menu browser macro " + menuItem.Macro); }
        public void ExecuteSysCommand(MenuBrowserMenuItem menuItem) { Log("menu browser system command " + menuItem.SysMenuID + " (" + menuItem.Header + ")"); }
        public void Evaluate(MenuBrowserMenuItem menuItem) { }
        public bool CanExecute(string command) { return true; }
        public void PopulateLazyNode(string uid) { }
        public object GetBitmapForMenuItem(int sysMenuId) { return null; }
        public void AddRecentAction(string actionPath, string macro) { mMenuBrowser.AddToRecentActionList(actionPath, macro, false); }
        public void AddToQAT(string macro, string header, string uid) { Log("menu browser add to toolbar " + uid); }
        public bool CheckinQAT(string uid) { return false; }
        public void ClearRecentList(bool actions) { Log("menu browser cleared the recent " + (actions ? "actions" : "files")); }
        public void PinRecentAction(int index, bool pin) { }
        public void PinRecentFile(int index, bool pin) { }
        public void OpenFile(string path, string docTitle) { Log("menu browser open " + path); }
        public void OpenFileEx(string path, bool readOnly, bool partial) { Log("menu browser open " + path); }
        public bool CanPartiallyOpen(string path) { return false; }
        public bool IsInZeroDocMode() { return false; } // "Notes" is open
        public BitmapSource GetPreviewImage(string path) { return null; }
        public bool GetExtendedDocumentToolTipXaml(string path, ref string xaml) { return false; }
        public void LoadDocumentToolTipInfo(string path, ref string version, ref string lastSaveBy, ref string openBy) { }
        public void ShowCommandToolTip(string uid, string header, string shortcut, string cmdName, string help, string tags) { }
        public void CloseCommandToolTip(bool immediately) { }
        public void MenuBrowser_Closed() { }

        /// <summary>
        /// The host's side of the InfoCenter: culture, product profile, settings key, client info and service URLs
        /// (the stand-in server). The client info carries no serial number; the services answer not on subscription.
        /// </summary>
        class Connector : ICommunicationCenterConnector
        {
            public const string RootKey = @"Software\ExampleHost";
            readonly string mBaseUrl;

            public Connector(int port) { mBaseUrl = BaseUrl(port); }

            public static string BaseUrl(int port) { return "http://127.0.0.1:" + port + "/"; }

            public event EventHandler<EventArgs> CurrentProfileChanged { add { } remove { } } // one profile only

            public CultureInfo CurrentUICulture() { return CultureInfo.CurrentUICulture; }

            public ProductProfile GetProductProfile()
            {
                return new ProductProfile
                {
                    ProductName = "ExampleHost",
                    ProductNameVersion = "ExampleHost 1.0",
                    ProductPath = AppDomain.CurrentDomain.BaseDirectory,
                    UserDataFilePath = DataFolder,
                    ProductHKCUPath = RootKey,
                    ProductHKLMPath = RootKey,
                };
            }

            public void LaunchSubAwareModule(short resReqId, string courseId, string moduleId) { Log("course " + courseId + ", module " + moduleId); }
            public string ProductRootKey { get { return RootKey; } }
            public string CurrentProfileKey { get { return null; } }
            public string SubAwareClientInfo { get { return "EXH|1.0|Release|" + CultureInfo.CurrentUICulture.Name + "||" + AppDomain.CurrentDomain.BaseDirectory; } }
            public string SubAwareServiceUrl { get { return mBaseUrl + "subaware"; } }
            public string SearchServiceUrl { get { return mBaseUrl + "search"; } }
        }
    }
}
