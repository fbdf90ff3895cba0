using System.Windows.Media.Imaging;

namespace Autodesk.Windows
{
    /// <summary>
    /// The host's side of the menu browser (MenuBrowserMenu.CommandTarget): it runs the commands,
    /// opens the files and keeps the recent lists and the quick access toolbar of the host.
    /// </summary>
    [PublicApi]
    public interface IMenuBrowserCommandTarget
    {
        /// <summary>Runs the macro of a command item.</summary>
        void Execute(MenuBrowserMenuItem menuItem);
        /// <summary>Runs an item that stands for a system menu command.</summary>
        void ExecuteSysCommand(MenuBrowserMenuItem menuItem);
        /// <summary>Evaluates the expression of an item (e.g. its checked or enabled state).</summary>
        void Evaluate(MenuBrowserMenuItem menuItem);
        /// <summary>Whether the command can run now.</summary>
        bool CanExecute(string command);
        /// <summary>Fills the children of a lazily loaded menu node.</summary>
        void PopulateLazyNode(string uid);
        /// <summary>The icon of a system menu item.</summary>
        object GetBitmapForMenuItem(int sysMenuId);
        /// <summary>Adds the command to the host's recent actions.</summary>
        void AddRecentAction(string actionPath, string macro);
        /// <summary>Adds the command to the quick access toolbar.</summary>
        void AddToQAT(string macro, string header, string uid);
        /// <summary>Whether the command is on the quick access toolbar.</summary>
        bool CheckinQAT(string uid);
        /// <summary>Clears the recent files, or the recent actions when actions is true.</summary>
        void ClearRecentList(bool actions);
        /// <summary>Pins or unpins a recent action.</summary>
        void PinRecentAction(int index, bool pin);
        /// <summary>Pins or unpins a recent file.</summary>
        void PinRecentFile(int index, bool pin);
        /// <summary>Opens or switches to a document.</summary>
        void OpenFile(string path, string docTitle);
        /// <summary>Opens a document read-only and/or partially.</summary>
        void OpenFileEx(string path, bool readOnly, bool partial);
        /// <summary>Whether the document can be opened partially.</summary>
        bool CanPartiallyOpen(string path);
        /// <summary>Whether no document is open.</summary>
        bool IsInZeroDocMode();
        /// <summary>The preview image of a document, or null.</summary>
        BitmapSource GetPreviewImage(string path);
        /// <summary>Gives the host's own tooltip XAML for a document; false to use the default tooltip.</summary>
        bool GetExtendedDocumentToolTipXaml(string path, ref string xaml);
        /// <summary>Reads the properties the default document tooltip shows.</summary>
        void LoadDocumentToolTipInfo(string path, ref string version, ref string lastSaveBy, ref string openBy);
        /// <summary>Shows the host's tooltip for a command.</summary>
        void ShowCommandToolTip(string uid, string header, string shortcut, string cmdName, string help, string tags);
        /// <summary>Closes the command tooltip, at once when immediately is true.</summary>
        void CloseCommandToolTip(bool immediately);
        /// <summary>Called when the menu browser window has closed.</summary>
        void MenuBrowser_Closed();
    }

    /// <summary>
    /// How MenuBrowserMenu.GetMenuItem compares the key.
    /// </summary>
    [PublicApi]
    public enum MenuItemQueryEnum
    {
        kByID,
        kByMacro,
        kByName,
    }
}
