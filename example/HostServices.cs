/*
 * Example host, second part: what the host hands the menu browser (IMenuBrowserCommandTarget) and the InfoCenter
 * (ICommunicationCenterConnector). Its documents are names only: it writes what was asked of them to its log.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media.Imaging;
using Autodesk.Internal.InfoCenter;
using Autodesk.Windows;

namespace ExampleHost
{
    public partial class HostWindow
    {
        // The host's recent lists, newest first as in the menu browser, with their pins. The menu browser reads the pin from
        // its own record, and only a re-add sets it; a re-add moves the record to the top, so a pin re-adds the records from
        // the pinned one up to the newest, which keeps the order and the times.
        readonly List<(string Path, bool Pinned, DateTime Time)> mRecentFiles = new List<(string, bool, DateTime)>();
        readonly List<(string Path, string Macro, bool Pinned)> mRecentActions = new List<(string, string, bool)>();

        void AddRecentFile(string path, bool pinned, DateTime time)
        {
            mRecentFiles.Insert(0, (path, pinned, time));
            mMenuBrowser.AddToRecentFileList(path, pinned, time);
        }

        // IMenuBrowserCommandTarget: the menu browser asks the host to run its items and open its files.
        public void Execute(MenuBrowserMenuItem menuItem) { Log("menu browser macro " + menuItem.Macro); }
        public void ExecuteSysCommand(MenuBrowserMenuItem menuItem) { Log("menu browser system command " + menuItem.SysMenuID + " (" + menuItem.Header + ")"); }
        public void Evaluate(MenuBrowserMenuItem menuItem) { }
        public bool CanExecute(string command) { return true; }
        public void PopulateLazyNode(string uid) { }
        public object GetBitmapForMenuItem(int sysMenuId) { return null; }

        public void AddRecentAction(string actionPath, string macro)
        {
            int i = mRecentActions.FindIndex(action => action.Path == actionPath && action.Macro == macro); // moved to the top, keeping its pin
            bool pinned = i >= 0 && mRecentActions[i].Pinned;
            if (i >= 0)
                mRecentActions.RemoveAt(i);
            mRecentActions.Insert(0, (actionPath, macro, pinned));
            mMenuBrowser.AddToRecentActionList(actionPath, macro, pinned);
        }

        public void AddToQAT(string macro, string header, string uid) { Log("menu browser add to toolbar " + uid); }
        public bool CheckinQAT(string uid) { return false; }

        public void ClearRecentList(bool actions)
        {
            if (actions)
                mRecentActions.Clear();
            else
                mRecentFiles.Clear();
            Log("menu browser cleared the recent " + (actions ? "actions" : "files"));
        }

        public void PinRecentAction(int index, bool pin)
        {
            mRecentActions[index] = (mRecentActions[index].Path, mRecentActions[index].Macro, pin);
            for (int i = index; i >= 0; i--)
                mMenuBrowser.AddToRecentActionList(mRecentActions[i].Path, mRecentActions[i].Macro, mRecentActions[i].Pinned);
        }

        public void PinRecentFile(int index, bool pin)
        {
            mRecentFiles[index] = (mRecentFiles[index].Path, pin, mRecentFiles[index].Time);
            for (int i = index; i >= 0; i--)
                mMenuBrowser.AddToRecentFileList(mRecentFiles[i].Path, mRecentFiles[i].Pinned, mRecentFiles[i].Time);
        }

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
