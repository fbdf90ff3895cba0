/*
 * Example host: the host's part and no more. One window holds the quick access toolbar, ComponentManager.Ribbon (one
 * tab whose panel holds one item of each kind, and a contextual tab), a status bar, the application menu with recent
 * documents, the menu browser with the host's command target, and the InfoCenter, whose connector points the online
 * search and subscription services at the local stand-in server (stubs/InfoCenterServices). Every command comes to
 * ComponentManager.CommandHandler, here the window, which writes what ran to ExampleHost.log in its data folder and
 * to the status bar. The layout is saved on close and loaded on start.
 * Run (Windows): ExampleHost.exe [port of the stand-in server, default 8080].
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Autodesk.Internal.InfoCenter;
using Autodesk.Internal.Windows;
using Autodesk.Private.Windows.ToolBars;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;
using Microsoft.Win32;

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

    /// <summary>The main window: it runs the commands of the ribbon, the toolbars and the menus.</summary>
    public partial class HostWindow : Window, ICommand, IComponentHostService, IMenuBrowserCommandTarget
    {
        static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ExampleHost");
        readonly int mPort;
        readonly MenuBrowserMenu mMenuBrowser = new MenuBrowserMenu { ExitButtonCaption = "Exit Example host" };
        readonly RibbonControl mRibbon = new RibbonControl(); // the first ribbon created becomes ComponentManager.Ribbon
        readonly RibbonTab mContextualTab = new RibbonTab { Id = "Selection", Title = "Selection" };
        static readonly RibbonLabel Status = new RibbonLabel { Id = "Status", Text = "Ready" };

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hwnd, int command);

        public HostWindow(int port)
        {
            mPort = port;
            Title = "Example host";
            Width = 1000;
            Height = 600;
            Directory.CreateDirectory(DataFolder);
            ComponentManager.CommandHandler = this;
            ComponentManager.HostService = this;
            // Every item gets a rich tooltip; F1 over it comes back to InvokeHelp.
            ComponentManager.ItemInitialized += (s, e) => { if (e.Item.ToolTip == null) e.Item.ToolTip = new RibbonToolTip { Title = e.Item.Text, Content = "Item " + e.Item.Id, HelpTopic = e.Item.Id }; };
            ComponentDispatcher.ThreadFilterMessage += FilterMessage;

            mRibbon.Tabs.Add(new RibbonTab { Id = "Home", Title = "Home", KeyTip = "H", Panels = { new RibbonPanel { Source = HomePanel() } } });
            mContextualTab.Panels.Add(new RibbonPanel { Source = new RibbonPanelSource { Id = "SelectionPanel", Title = "Selection", Items = { new RibbonButton { Id = "Deselect", Text = "Deselect", ShowText = true } } } });
            UidGenerator.GenerateUids(new Collection<object>(mRibbon.Tabs.Cast<object>().ToList()), "Example");
            ComponentManager.QuickAccessToolBar.AddStandardItem(new RibbonButton { Id = "QatHello", Text = "Hello from the toolbar", ShowText = true });

            var commands = new MenuBrowserMenuItem { Header = "_Commands" };
            commands.Items.Add(new MenuBrowserMenuItem { Header = "Say hello", UID = "MbHello", Macro = "HELLO" });
            commands.Items.Add(new MenuBrowserMenuItem { Header = "Close", SysMenuID = 0xF060 });
            mMenuBrowser.Items.Add(commands);
            mMenuBrowser.CommandTarget = this;
            AddRecentFile(Path.Combine(DataFolder, "Plan.txt"), false, DateTime.Now.AddDays(-1));
            mMenuBrowser.AddToOpenedFileList(Path.Combine(DataFolder, "Notes.txt"), "Notes", true);

            var statusTray = new StatusBarTraySource();
            statusTray.Items.Add(new StatusBarSource { Id = "StatusBar", Items = { Status } });
            var statusBar = (UIElement)StatusBarTraySource.CreateControl();
            StatusBarTraySource.ApplySource(statusBar, statusTray);

            // The InfoCenter window sits at the top left of the client area, over the left of the top row. The toolbar sits at
            // the right of that row, or in the row below the ribbon, as ComponentManager.QuickAccessToolBarLocation says.
            var toolBar = new ToolBarTrayControl { Source = ComponentManager.Settings.QuickAccessToolBarTray, HorizontalAlignment = HorizontalAlignment.Right };
            Border top = new Border { MinHeight = 32 }, belowRibbon = new Border();
            var root = new DockPanel();
            DockPanel.SetDock(top, Dock.Top);
            DockPanel.SetDock(mRibbon, Dock.Top);
            DockPanel.SetDock(belowRibbon, Dock.Top);
            DockPanel.SetDock(statusBar, Dock.Bottom);
            root.Children.Add(top);
            root.Children.Add(statusBar);
            root.Children.Add(mRibbon);
            root.Children.Add(belowRibbon);
            root.Children.Add(new Border());
            Content = root;
            Action placeToolBar = () => { top.Child = belowRibbon.Child = null; (ComponentManager.QuickAccessToolBarLocation == QuickAccessToolBarLocation.BelowRibbon ? belowRibbon : top).Child = toolBar; };
            placeToolBar();
            ComponentManager.PropertyChanged += (s, e) => { if (e.PropertyName == "QuickAccessToolBarLocation") placeToolBar(); };

            Load("ribbon.xml", mRibbon.LoadState);
            Load("toolbar.xml", ComponentManager.LoadState);
        }

        /// <summary>One item of each kind; the items after the panel break show in the slide-out.</summary>
        RibbonPanelSource HomePanel()
        {
            var contextual = new RibbonToggleButton { Id = "Contextual", Text = "Contextual tab", ShowText = true, KeyTip = "C" };
            contextual.CheckStateChanged += (s, e) => { if (contextual.IsChecked) Dispatcher.BeginInvoke(new Action(() => mRibbon.ShowContextualTab(mContextualTab, false, true))); else mRibbon.HideContextualTab(mContextualTab); };
            var theme = new RibbonRadioButtonGroup { Id = "Theme", Text = "Theme", Items = { new RibbonToggleButton { Id = "Light", Text = "Light", ShowText = true }, new RibbonToggleButton { Id = "Dark", Text = "Dark", ShowText = true } } };
            theme.Current = theme.Items[ComponentManager.CurrentTheme == Themes.Dark ? 1 : 0];
            theme.CurrentChanged += (s, e) => ComponentManager.CurrentTheme = theme.Current == theme.Items[1] ? Themes.Dark : Themes.Light;
            var dock = new RibbonCombo { Id = "Dock", Text = "Dock", ShowText = true, Items = { Button("Top"), Button("Left"), Button("Right"), Button("Bottom") } };
            dock.CurrentChanged += (s, e) => { if (dock.Current is RibbonItem side) DockRibbon(side.Id); };
            var gallery = new RibbonGallery { Id = "Gallery", Text = "Gallery", Items = { Button("Red"), Button("Green"), Button("Blue") } };
            gallery.CurrentChanged += (s, e) => Log("gallery " + (gallery.Current as RibbonItem)?.Id);
            var spinner = new RibbonSpinner { Id = "Spinner", Text = "Spinner", Value = 1, Minimum = 0, Maximum = 10, Change = 1 };
            spinner.ValueChanged += (s, e) => Log("spinner " + spinner.Value);
            var progress = new ProgressBarSource(true, 0, 100) { Id = "Progress", CurrentOperation = "Slider" };
            progress.CancelButtonPressed += (s, e) => progress.CurrentValue = 0;
            var slider = new RibbonSlider { Id = "Slider", Minimum = 0, Maximum = 100 };
            slider.PropertyChanged += (s, e) => { if (e.PropertyName == "Value") progress.CurrentValue = slider.Value; };

            return new RibbonPanelSource
            {
                Id = "Example",
                Title = "Example",
                DialogLauncher = new RibbonCommandItem { Id = "Launcher", Text = "Preview the panel" },
                Items =
                {
                    Button("Hello", "E"), contextual,
                    new RibbonSplitButton { Id = "Split", Text = "Split", Items = { Button("DidYouKnow"), Button("Hello2") } },
                    new RibbonMenuButton { Id = "Menus", Text = "Menus", KeyTip = "M", Items = { new RibbonMenuItem { Id = "AppMenu", Text = "Application menu" }, new RibbonMenuItem { Id = "MenuBrowser", Text = "Menu browser" } } },
                    new RibbonChecklistButton { Id = "Checklist", Text = "Checklist", Items = { new RibbonToggleButton { Id = "Check1", Text = "First" }, new RibbonToggleButton { Id = "Check2", Text = "Second" } } },
                    new RibbonDropDownButton { Id = "DropDown", Text = "Drop-down", Items = { Button("Drop1"), Button("Drop2") } },
                    new RibbonSeparator(), theme, dock, gallery, new RibbonRowBreak(),
                    new RibbonTextBox { Id = "TextBox", Text = "Text", InvokesCommand = true }, spinner, slider, progress,
                    new RibbonRowPanel { Items = { new RibbonLabel { Id = "Label", Text = "Label" }, Button("InRow") } },
                    new RibbonCompositeItem { Id = "Composite", Content = new CheckBox { Content = "WPF content" } },
                    new RibbonPanelBreak(), new FormItem { Id = "Form" }, new NativeItem { Id = "Native" },
                }
            };
        }

        static RibbonButton Button(string id, string keyTip = null)
        {
            return new RibbonButton { Id = id, Text = id, ShowText = true, KeyTip = keyTip };
        }

        void DockRibbon(string side)
        {
            mRibbon.Dock = (RibbonDock)Enum.Parse(typeof(RibbonDock), side);
            DockPanel.SetDock(mRibbon, (Dock)Enum.Parse(typeof(Dock), side));
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            ComponentManager.ApplicationWindow = hwnd;
            ApplicationMenu menu = ComponentManager.ApplicationMenu;
            menu.KeyTip = "F";
            // Alt then F opens the menu below where its button would be, the top left of the client area (32 high, as the
            // top row). Its key tip shows there too: it reads the rectangle once, at the first Alt.
            ComponentManager.IsApplicationButtonVisible = true;
            EventHandler<EventArgs> placeMenu = (s, e) => menu.PlacementRectangle = new Rect(PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice.Transform(PointToScreen(new Point())), new Size(32, 32));
            placeMenu(null, null);
            menu.Opening += placeMenu;
            menu.MenuContent = new MenuContent
            {
                Items = { new ApplicationMenuItem { Id = "AppNew", Text = "New" }, new ApplicationMenuItem { Id = "AppOpen", Text = "Open" }, new ApplicationMenuItem { Id = "AppMenuHello", Text = "Hello from the application menu" } },
                RecentDocuments = { Document("Plan.txt", 1, true), Document("Notes.txt", 8, false) },
                OpenDocuments = { Document("Notes.txt", 0, false) },
            };
            menu.IsSearchEnabled = true;
            menu.SearchableContents.Add(new MenuSearch(mRibbon.FindPanel("Example", false).Source.Items));
            Load("menu.xml", menu.LoadState);

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Connector.RootKey + @"\InfoCenter\CommCenter"))
                key.SetValue("SubStatusServiceUrl", Connector.BaseUrl(mPort) + "substatus"); // read only from here
            ComponentManager.CreateInfoCenter(hwnd, new Connector(mPort));
            HwndSource infoCenter = ComponentManager.InfoCenterToolBarHost;
            infoCenter.SizeToContent = SizeToContent.WidthAndHeight;
            ShowWindow(infoCenter.Handle, 8); // SW_SHOWNA
        }

        static DocumentItem Document(string name, int daysAgo, bool pinned)
        {
            return new DocumentItem { Id = name, Text = name, FullName = Path.Combine(DataFolder, name), LastAccessTime = DateTime.Now.AddDays(-daysAgo), IsPinned = pinned };
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            Save("ribbon.xml", mRibbon.SaveState());
            Save("toolbar.xml", ComponentManager.SaveState());
            Save("menu.xml", ComponentManager.ApplicationMenu.SaveState());
        }

        static void Load(string file, Action<string> load)
        {
            string path = Path.Combine(DataFolder, file);
            if (File.Exists(path))
                load(File.ReadAllText(path));
        }

        static void Save(string file, string xml)
        {
            if (xml != null)
                File.WriteAllText(Path.Combine(DataFolder, file), xml);
        }

        static void Log(string what)
        {
            File.AppendAllText(Path.Combine(DataFolder, "ExampleHost.log"), DateTime.Now.ToString("s") + " " + what + Environment.NewLine);
            Status.Text = what;
        }

        // Key tips (Alt, F10) and F1 help over a tooltip go through the library before the window sees them.
        void FilterMessage(ref MSG msg, ref bool handled)
        {
            if (!handled)
                handled = msg.message == 0x100 && (int)msg.wParam == 0x70 ? ComponentManager.ProcessHelp() // WM_KEYDOWN, VK_F1
                    : ComponentManager.ProcessKey((uint)msg.message, msg.wParam, msg.lParam, msg.hwnd);
        }

        // IComponentHostService: the help asked for by F1 or the InfoCenter's help button.
        public void InvokeHelp(object element)
        {
            var tip = element as Autodesk.Internal.Windows.ToolTip;
            Log("help for " + (tip != null ? tip.HelpTopic : element is RibbonItem item ? item.Id : element));
        }

        // ICommand: ComponentManager.CommandHandler; the parameter is the item whose command runs.
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) { return true; }

        public void Execute(object parameter)
        {
            var item = parameter as RibbonItem;
            string id = item == null ? null : item.Id;
            Log("ran " + (item == null ? parameter : id + " (" + item.Text + ")"));
            if (item is ToolBarHistoryItem || id == "ID_Undo" || id == "ID_Redo")
            {
                UndoOrRedo(item);
                return;
            }
            if (item != null)
            {
                History(QuickAccessStandardCommands.Undo).Push(string.Copy(item.Text ?? id)); // a new object per step: the history finds entries by reference
                History(QuickAccessStandardCommands.Redo).PopAll();
            }
            switch (id)
            {
                case "Hello":
                    new TaskDialog { WindowTitle = Title, MainInstruction = "Hello", ContentText = "The ribbon button's command ran.", CommonButtons = TaskDialogCommonButtons.Ok }.Show(ComponentManager.ApplicationWindow);
                    break;
                case "DidYouKnow":
                    ComponentManager.InfoCenterPaletteManager.ShowBalloon("ExampleHost.DidYouKnow", Title, "Did you know?", new TextBlock { Text = "Alt shows the key tips." });
                    break;
                case "AppMenu":
                    ComponentManager.ApplicationMenu.IsOpen = true;
                    break;
                case "MenuBrowser":
                    MenuBrowserShow.ShowMB((int)Left + 20, (int)Top + 60, 400, mMenuBrowser, false, IntPtr.Zero, '\0');
                    break;
                case "Launcher":
                    var preview = new RibbonPanelPreviewControl { Source = mRibbon.FindPanel("Example", false).Source };
                    preview.SelectedItemChanged += (s, e) => Log("selected " + e.NewSelectedItem?.Id);
                    new Window { Title = "Panel preview", Content = preview, SizeToContent = SizeToContent.WidthAndHeight, Owner = this }.Show();
                    break;
            }
        }

        static ToolBarHistoryButton History(QuickAccessStandardCommands command)
        {
            return (ToolBarHistoryButton)ComponentManager.QuickAccessToolBar.FindStandardCommand(command);
        }

        /// <summary>Moves the steps chosen on the undo (or redo) button, or its top step, to the other button.</summary>
        void UndoOrRedo(RibbonItem item)
        {
            ToolBarHistoryButton undo = History(QuickAccessStandardCommands.Undo), redo = History(QuickAccessStandardCommands.Redo);
            bool isRedo = ReferenceEquals(item, redo) || redo.Items.Contains(item);
            ToolBarHistoryButton from = isRedo ? redo : undo, to = isRedo ? undo : redo;
            foreach (object step in from.GetSelectedItems(item))
            {
                from.Pop(step);
                to.Push(step);
                Log((isRedo ? "redid " : "undid ") + step);
            }
        }

        /// <summary>A ribbon item that hosts a Windows Forms control, with a ribbon-style tooltip.</summary>
        class FormItem : RibbonForm
        {
            protected override object CreateControl()
            {
                var list = new System.Windows.Forms.ListBox { Width = 120, Height = 44, Items = { "Windows Forms", "list box" } };
                new ControlToolTip().SetToolTip(list, "A Windows Forms control in the ribbon");
                return list;
            }
        }

        /// <summary>A ribbon item that hosts a native Win32 child window.</summary>
        class NativeItem : RibbonHwnd
        {
            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            static extern IntPtr CreateWindowEx(int exStyle, string className, string text, int style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

            [DllImport("user32.dll")]
            static extern bool DestroyWindow(IntPtr hwnd);

            protected override HandleRef BuildWindowCore(HandleRef parent)
            {
                return new HandleRef(this, CreateWindowEx(0, "STATIC", "Win32 child", 0x50000000, 0, 0, 120, 22, parent.Handle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero)); // WS_CHILD | WS_VISIBLE
            }

            protected override void DestroyWindowCore(HandleRef window)
            {
                DestroyWindow(window.Handle);
            }
        }

        /// <summary>
        /// The application menu's search: the ribbon items whose text holds the words typed. It runs on the search thread,
        /// so it searches the ids and texts taken from the items on the UI thread.
        /// </summary>
        class MenuSearch : ISearchable
        {
            readonly (string Id, string Text)[] mItems;

            public MenuSearch(RibbonItemCollection items) { mItems = items.Select(item => (item.Id, item.Text)).ToArray(); }

            public void Search(string searchText, ISearchResults results)
            {
                foreach (var item in mItems)
                    if (!results.IsSearchCanceled && item.Text != null && item.Text.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) >= 0)
                        results.Add(new SearchResult { Id = item.Id, Text = item.Text, Path = "Home > Example" });
            }
        }
    }
}
