/*
 * Example host: how a program hosts the library. One window with the quick access toolbar and a ribbon (one tab, one
 * panel), the application menu, the menu browser with the host's command target, and the InfoCenter, whose connector
 * points the online search and subscription services at the local stand-in server (stubs/InfoCenterServices).
 * The commands of the ribbon, toolbar and application menu come to ComponentManager.CommandHandler, here the window.
 * Run (Windows): ExampleHost.exe [port of the stand-in server, default 8080].
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Autodesk.Internal.InfoCenter;
using Autodesk.Private.Windows.ToolBars;
using Autodesk.Windows;

namespace ExampleHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            new Application().Run(new HostWindow(args.Length > 0 ? int.Parse(args[0]) : 8080));
        }
    }

    /// <summary>The main window: it runs the commands of the ribbon, the toolbar and the menus.</summary>
    public class HostWindow : Window, ICommand, IMenuBrowserCommandTarget
    {
        readonly int mPort;
        readonly MenuBrowserMenu mMenuBrowser = new MenuBrowserMenu();

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hwnd, int command);

        public HostWindow(int port)
        {
            mPort = port;
            Title = "Example host";
            Width = 900;
            Height = 500;
            ComponentManager.CommandHandler = this;

            var ribbon = new RibbonControl();
            ribbon.Tabs.Add(new RibbonTab { Id = "Home", Title = "Home", Panels = { new RibbonPanel { Source = new RibbonPanelSource
            {
                Title = "Example",
                Items = { Button("Hello", "Say hello"), Button("AppMenu", "Application menu"), Button("MenuBrowser", "Menu browser") }
            } } } });
            ComponentManager.QuickAccessToolBar.AddStandardItem(Button("QatHello", "Hello from the toolbar"));

            var commands = new MenuBrowserMenuItem { Header = "_Commands" };
            commands.Items.Add(new MenuBrowserMenuItem { Header = "Say hello", UID = "MbHello", Macro = "HELLO" });
            commands.Items.Add(new MenuBrowserMenuItem { Header = "Close", SysMenuID = 0xF060 });
            mMenuBrowser.Items.Add(commands);
            mMenuBrowser.CommandTarget = this;

            // The InfoCenter window sits at the top left of the client area, over the left of the toolbar row.
            var top = new ToolBarTrayControl { Source = ComponentManager.Settings.QuickAccessToolBarTray, MinHeight = 32, HorizontalAlignment = HorizontalAlignment.Right };
            var root = new DockPanel();
            DockPanel.SetDock(top, Dock.Top);
            DockPanel.SetDock(ribbon, Dock.Top);
            root.Children.Add(top);
            root.Children.Add(ribbon);
            root.Children.Add(new Border());
            Content = root;
        }

        static RibbonButton Button(string id, string text)
        {
            return new RibbonButton { Id = id, Text = text, ShowText = true };
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            ComponentManager.ApplicationWindow = hwnd;
            ComponentManager.ApplicationMenu.MenuContent = new MenuContent { Items = { new ApplicationMenuItem { Id = "AppMenuHello", Text = "Hello from the application menu" } } };
            ComponentManager.CreateInfoCenter(hwnd, new Connector(mPort));
            HwndSource infoCenter = ComponentManager.InfoCenterToolBarHost;
            infoCenter.SizeToContent = SizeToContent.WidthAndHeight;
            ShowWindow(infoCenter.Handle, 8); // SW_SHOWNA
        }

        static void Report(string what)
        {
            Application.Current.MainWindow.Title = "Example host: " + what;
        }

        // ICommand: ComponentManager.CommandHandler; the parameter is the item whose command runs.
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) { return true; }

        public void Execute(object parameter)
        {
            var item = parameter as RibbonItem;
            switch (item == null ? null : item.Id)
            {
                case "Hello":
                    new TaskDialog { WindowTitle = Title, MainInstruction = "Hello", ContentText = "The ribbon button's command ran.", CommonButtons = TaskDialogCommonButtons.Ok }.Show(ComponentManager.ApplicationWindow);
                    break;
                case "AppMenu":
                    ComponentManager.ApplicationMenu.IsOpen = true;
                    break;
                case "MenuBrowser":
                    MenuBrowserShow.ShowMB((int)Left + 20, (int)Top + 60, 400, mMenuBrowser, false, IntPtr.Zero, '\0');
                    break;
                default:
                    Report("command " + (item == null ? parameter : item.Text));
                    break;
            }
        }

        // IMenuBrowserCommandTarget: the menu browser asks the host to run its items; this host has no documents.
        public void Execute(MenuBrowserMenuItem menuItem) { Report("menu browser macro " + menuItem.Macro); }
        public void ExecuteSysCommand(MenuBrowserMenuItem menuItem) { Report("menu browser system command " + menuItem.SysMenuID + " (" + menuItem.Header + ")"); }
        public void Evaluate(MenuBrowserMenuItem menuItem) { }
        public bool CanExecute(string command) { return true; }
        public void PopulateLazyNode(string uid) { }
        public object GetBitmapForMenuItem(int sysMenuId) { return null; }
        public void AddRecentAction(string actionPath, string macro) { mMenuBrowser.AddToRecentActionList(actionPath, macro, false); }
        public void AddToQAT(string macro, string header, string uid) { }
        public bool CheckinQAT(string uid) { return false; }
        public void ClearRecentList(bool actions) { }
        public void PinRecentAction(int index, bool pin) { }
        public void PinRecentFile(int index, bool pin) { }
        public void OpenFile(string path, string docTitle) { }
        public void OpenFileEx(string path, bool readOnly, bool partial) { }
        public bool CanPartiallyOpen(string path) { return false; }
        public bool IsInZeroDocMode() { return true; }
        public BitmapSource GetPreviewImage(string path) { return null; }
        public bool GetExtendedDocumentToolTipXaml(string path, ref string xaml) { return false; }
        public void LoadDocumentToolTipInfo(string path, ref string version, ref string lastSaveBy, ref string openBy) { }
        public void ShowCommandToolTip(string uid, string header, string shortcut, string cmdName, string help, string tags) { }
        public void CloseCommandToolTip(bool immediately) { }
        public void MenuBrowser_Closed() { }

        /// <summary>
        /// The host's side of the InfoCenter: culture, product profile, settings key and service URLs (the stand-in
        /// server). With no client info the subscription service stays off and searches carry no user identity.
        /// </summary>
        class Connector : ICommunicationCenterConnector
        {
            readonly string mBaseUrl;

            public Connector(int port) { mBaseUrl = "http://127.0.0.1:" + port + "/"; }

            public event EventHandler<EventArgs> CurrentProfileChanged { add { } remove { } } // one profile only

            public CultureInfo CurrentUICulture() { return CultureInfo.CurrentUICulture; }

            public ProductProfile GetProductProfile()
            {
                return new ProductProfile
                {
                    ProductName = "ExampleHost",
                    ProductNameVersion = "ExampleHost 1.0",
                    ProductPath = AppDomain.CurrentDomain.BaseDirectory,
                    UserDataFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ExampleHost"),
                    ProductHKCUPath = ProductRootKey,
                    ProductHKLMPath = ProductRootKey,
                };
            }

            public void LaunchSubAwareModule(short resReqId, string courseId, string moduleId) { Report("course " + courseId + ", module " + moduleId); }
            public string ProductRootKey { get { return @"Software\ExampleHost"; } }
            public string CurrentProfileKey { get { return null; } }
            public string SubAwareClientInfo { get { return null; } }
            public string SubAwareServiceUrl { get { return mBaseUrl + "subaware"; } }
            public string SearchServiceUrl { get { return mBaseUrl + "search"; } }
        }
    }
}
