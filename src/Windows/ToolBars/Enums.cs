using System;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows;

namespace Autodesk.Windows.ToolBars
{
    /// <summary>
    /// Specifies the standard commands for the QuickAccessToolBar control.
    /// </summary>
    [Flags]
    public enum QuickAccessStandardCommands : uint
    {
        New  = 0x00000001,
        Open = 0x00000002,
        Save = 0x00000004,
        Undo = 0x00000008,
        Redo = 0x00000010,
        All  = (New | Open | Save | Undo | Redo),
        None = 0x00000000,
    }

    /// <summary>
    /// Specifies the ResizeStyle for toolbars.
    /// </summary>
    [InternalUseOnly]
    public enum ResizeStyle
    {
        ResizeEqually = 0x00000000,
        ResizeByPriority,
    }

    /// <summary>
    /// Specifies the QuickAccessToolBarLocation location.
    /// </summary>
    public enum QuickAccessToolBarLocation
    {
        AboveRibbon,
        BelowRibbon
    }

    /// <summary>
    /// Specifies the kind of toolbar tray, which decides the toolbar control that shows each source.
    /// </summary>
    [InternalUseOnly]
    public enum ToolBarTrayType
    {
        QuickAccessToolBar,
        StatusBarTray,
    }

    /// <summary>
    /// Specifies how the toolbars of a tray are laid out in rows.
    /// </summary>
    [InternalUseOnly]
    public enum ToolBarTrayRowType
    {
        SingleRow,
    }
}
