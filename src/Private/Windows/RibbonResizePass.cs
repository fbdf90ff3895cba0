namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Specifies the passes of the panel resize, in the order they run; they follow the
    /// RibbonResizeStyles flags that exclude a panel from a pass.
    /// </summary>
    internal enum RibbonResizePass
    {
        None,
        ResizeItemWidth,
        HideText,
        ChangeImageSize,
        CollapsePanel,
    }
}
