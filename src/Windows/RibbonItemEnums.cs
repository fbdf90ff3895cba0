using System;

namespace Autodesk.Windows
{
    /// <summary>
    /// Specifies the size of a ribbon item.
    /// </summary>
    [PublicApi]
    public enum RibbonItemSize
    {
        /// <summary>
        /// Specifies the standard (small) size.
        /// </summary>
        Standard,
        /// <summary>
        /// Specifies the large size.
        /// </summary>
        Large,
    }

    /// <summary>
    /// Specifies the size of the images shown in a list.
    /// </summary>
    [PublicApi]
    public enum RibbonImageSize
    {
        /// <summary>
        /// Specifies standard (small) images.
        /// </summary>
        Standard,
        /// <summary>
        /// Specifies large images.
        /// </summary>
        Large,
    }

    /// <summary>
    /// Specifies how a gallery is displayed.
    /// </summary>
    [PublicApi]
    public enum GalleryDisplayMode
    {
        /// <summary>
        /// Specifies that the gallery is displayed as a window in the panel.
        /// </summary>
        Window,
    }

    /// <summary>
    /// Specifies the style of a RibbonDropDownButton.
    /// </summary>
    [PublicApi]
    public enum RibbonDropDownButtonStyle
    {
        /// <summary>
        /// Specifies a button that shows its current item and opens a flyout.
        /// </summary>
        Flyout,
        /// <summary>
        /// Specifies a combo-like button.
        /// </summary>
        Combo,
        /// <summary>
        /// Specifies a button that opens a menu of its items.
        /// </summary>
        Menu,
    }

    /// <summary>
    /// Specifies the list style of a RibbonDropDownButton.
    /// </summary>
    [PublicApi]
    public enum RibbonDropDownListStyle
    {
        /// <summary>
        /// Specifies a list of icons.
        /// </summary>
        Icon,
        /// <summary>
        /// Specifies a list of check boxes.
        /// </summary>
        CheckList,
    }

    /// <summary>
    /// Specifies the kind of a RibbonListButton.
    /// </summary>
    [PrivateUseOnly]
    public enum RibbonListButtonStyle
    {
        /// <summary>
        /// Specifies a split button.
        /// </summary>
        SplitButton,
        /// <summary>
        /// Specifies a menu button.
        /// </summary>
        MenuButton,
        /// <summary>
        /// Specifies a radio button group.
        /// </summary>
        RadioButtonGroup,
        /// <summary>
        /// Specifies a check list button.
        /// </summary>
        ChecklistButton,
    }

    /// <summary>
    /// Specifies where the tab bar is docked in a vertical ribbon.
    /// </summary>
    [PublicApi]
    public enum RibbonTabBarDock
    {
        /// <summary>
        /// Specifies the top.
        /// </summary>
        Top,
        /// <summary>
        /// Specifies the left side.
        /// </summary>
        Left,
        /// <summary>
        /// Specifies the right side.
        /// </summary>
        Right,
    }

    /// <summary>
    /// Specifies where a panel's title bar is docked.
    /// </summary>
    [PublicApi]
    public enum PanelTitleBarDock
    {
        /// <summary>
        /// Specifies the top.
        /// </summary>
        Top,
        /// <summary>
        /// Specifies the bottom.
        /// </summary>
        Bottom,
        /// <summary>
        /// Specifies the left side.
        /// </summary>
        Left,
        /// <summary>
        /// Specifies the right side.
        /// </summary>
        Right,
    }

    /// <summary>
    /// Specifies the result of dragging a panel or a tab.
    /// </summary>
    [InternalUseOnly]
    public enum DragDropResult
    {
        /// <summary>
        /// Specifies that nothing was dropped.
        /// </summary>
        None,
        /// <summary>
        /// Specifies that the dragged object was moved.
        /// </summary>
        DropMoved,
        /// <summary>
        /// Specifies that the dragged object was copied.
        /// </summary>
        DropCopied,
        /// <summary>
        /// Specifies that the dragged panel was floated.
        /// </summary>
        DropFloated,
        /// <summary>
        /// Specifies that the drag was canceled.
        /// </summary>
        DropCanceled,
    }

    /// <summary>
    /// Specifies the level of key tips being shown.
    /// </summary>
    [InternalUseOnly]
    public enum KeyTipLevel
    {
        /// <summary>
        /// Specifies the tab level (application button, quick access toolbar and tabs).
        /// </summary>
        Tab,
        /// <summary>
        /// Specifies the application menu.
        /// </summary>
        ApplicationMenu,
        /// <summary>
        /// Specifies a popup of the application menu.
        /// </summary>
        ApplicationMenuPopup,
        /// <summary>
        /// Specifies the panel bar of the active tab.
        /// </summary>
        PanelBar,
        /// <summary>
        /// Specifies a single panel.
        /// </summary>
        Panel,
        /// <summary>
        /// Specifies the overflow of the quick access toolbar.
        /// </summary>
        QuickAccessToolBarOverflow,
        /// <summary>
        /// Specifies that the level is changing.
        /// </summary>
        InFlux,
    }

    /// <summary>
    /// Specifies the component that shows key tips.
    /// </summary>
    [InternalUseOnly]
    public enum KeyTipComponent
    {
        /// <summary>
        /// Specifies the ribbon.
        /// </summary>
        Ribbon,
        /// <summary>
        /// Specifies the application menu.
        /// </summary>
        ApplicationMenu,
        /// <summary>
        /// Specifies the quick access toolbar.
        /// </summary>
        QuickAccessToolBar,
    }

    /// <summary>
    /// Specifies the controls that can host a ribbon item.
    /// </summary>
    [InternalUseOnly]
    [Flags]
    public enum RibbonItemHostControls
    {
        /// <summary>
        /// Specifies the ribbon.
        /// </summary>
        Ribbon = 0x01,
        /// <summary>
        /// Specifies toolbars.
        /// </summary>
        ToolBar = 0x02,
        /// <summary>
        /// Specifies all host controls.
        /// </summary>
        All = Ribbon | ToolBar,
    }

    /// <summary>
    /// Specifies how a ribbon item may be resized when the ribbon gets narrow.
    /// </summary>
    [InternalUseOnly]
    [Flags]
    public enum RibbonItemResizeStyles
    {
        /// <summary>
        /// Specifies that the item is not resized.
        /// </summary>
        NoResize = 0x00,
        /// <summary>
        /// Specifies that the item's text may be hidden.
        /// </summary>
        HideText = 0x01,
        /// <summary>
        /// Specifies that the item's width may be reduced.
        /// </summary>
        ResizeWidth = 0x02,
        /// <summary>
        /// Specifies that the item may be collapsed.
        /// </summary>
        Collapse = 0x04,
        /// <summary>
        /// Specifies that a large item may change to standard size.
        /// </summary>
        ChangeSize = 0x08,
        /// <summary>
        /// Specifies a drop down item.
        /// </summary>
        DropDown = 0x10,
        /// <summary>
        /// Specifies a drop down item that can contract.
        /// </summary>
        ContractedDropDown = 0x20,
    }

    /// <summary>
    /// Specifies the passes of the older panel tray resize, in the order they run.
    /// </summary>
    internal enum RibbonResizePass
    {
        CompressControls,
        HideButtonText,
        CompressButtons,
        CompressControlsToButtons,
        CompressPanelsFirstPass,
        CompressPanelsSecondPass,
    }

    /// <summary>
    /// Specifies how the document list of the application menu is grouped.
    /// </summary>
    [PublicApi]
    public enum DocumentGroupBy
    {
        /// <summary>
        /// Specifies the list order.
        /// </summary>
        Ordered,
        /// <summary>
        /// Specifies grouping by date.
        /// </summary>
        Date,
        /// <summary>
        /// Specifies grouping by size.
        /// </summary>
        Size,
        /// <summary>
        /// Specifies grouping by type.
        /// </summary>
        Type,
    }

    /// <summary>
    /// Specifies which documents the application menu lists.
    /// </summary>
    [PublicApi]
    public enum DocumentListType
    {
        /// <summary>
        /// Specifies the recent documents.
        /// </summary>
        RecentDocuments,
        /// <summary>
        /// Specifies the open documents.
        /// </summary>
        OpenDocuments,
    }

    /// <summary>
    /// Specifies how the document list of the application menu is shown.
    /// </summary>
    [PublicApi]
    public enum DocumentView
    {
        /// <summary>
        /// Specifies icons.
        /// </summary>
        Icons,
    }

    /// <summary>
    /// Specifies where an item stands in a run of grouped items, so its template can round the
    /// outer corners only.
    /// </summary>
    [PrivateUseOnly]
    public enum RibbonItemGroupLocation
    {
        /// <summary>
        /// Specifies an item outside any group.
        /// </summary>
        None,
        /// <summary>
        /// Specifies the only item of a group.
        /// </summary>
        Single,
        /// <summary>
        /// Specifies the first item of a group.
        /// </summary>
        First,
        /// <summary>
        /// Specifies an inner item of a group.
        /// </summary>
        Middle,
        /// <summary>
        /// Specifies the last item of a group.
        /// </summary>
        Last,
    }
}
