using System;
using System.Collections.Generic;

namespace Autodesk.Windows
{
    /// <summary>
    /// Specifies the style for the separator displayed between ribbon items.
    /// </summary>
    [PublicApi]
    public enum RibbonSeparatorStyle
    {
        /// <summary>
        /// Obsolete use Line instead.
        /// </summary>
        [Obsolete("Use Line")]
        None = Line,
        /// <summary>
        /// Specifies that the ribbon separator style is a line.
        /// </summary>
        Line = 0x000,
        /// <summary>
        /// Specifies that the ribbon separator style is a spacer.
        /// </summary>
        Spacer = 0x001,
        /// <summary>
        /// Specifies the ribbon separator style is invisible.
        /// </summary>
        [InternalUseOnly]
        Invisible = 0x002,
    }

    /// <summary>
    /// Specifies the resize style for ribbon items.
    /// </summary>
    [InternalUseOnly]
    [Flags]
    public enum RibbonResizeStyles
    {
        /// <summary>
        /// Specifies no resize styles.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Specifies the item's width cannot be resized.
        /// </summary>
        NeverResizeItemWidth = 0x02,
        /// <summary>
        /// Specifies the item's never hide text.
        /// </summary>
        NeverHideText = 0x04,
        /// <summary>
        /// Specifies the item's image size can never change.
        /// </summary>
        NeverChangeImageSize = 0x08,
        /// <summary>
        /// Specifies that the item's never collapse a panel.
        /// </summary>
        NeverCollapsePanel = 0x10,
        /// <summary>
        /// Specifies that an item's title never trim.
        /// </summary>
        NeverTrimTitle = 0x20,
        /// <summary>
        /// Specifies that the panel collapses only in the last collapse pass of the older panel tray.
        /// </summary>
        CollapseLast = 0x40,
    }

    /// <summary>
    /// Specifies the SplitButton's menu style.
    /// </summary>
    [PublicApi]
    public enum RibbonSplitButtonListStyle
    {
        /// <summary>
        /// Specifies that the SplitButton's menu style is presented as a list of Icons/Images.
        /// </summary>
        Icon,
        /// <summary>
        /// Specifies that the SplitButton's menu style is presented as a list of Text.
        /// </summary>
        List,
        /// <summary>
        /// Specifies that the SplitButton's menu style is presented as a list of descriptive Text.
        /// </summary>
        Descriptive,
    }

    /// <summary>
    /// Specifies the TextBox image locations.
    /// </summary>
    [PublicApi]
    public enum RibbonTextBoxImageLocation
    {
        /// <summary>
        /// Specifies the left side location.
        /// </summary>
        Left,
        /// <summary>
        /// Specifies the inner left side location.
        /// </summary>
        InsideLeft,
        /// <summary>
        /// Specifies the inner right side location.
        /// </summary>
        InsideRight,
    }
}
