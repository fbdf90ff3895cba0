namespace Autodesk.Windows
{
    /// <summary>
    /// This RibbonItem represents a static Label within RibbonPanel
    /// </summary>
    [PublicApi]
    public class RibbonLabel : RibbonItem
    {
        public RibbonLabel()
        {
            this.ResizeStyle = RibbonItemResizeStyles.NoResize;
            this.ShowText = true; //this is the only use for ShowText at ribbonItem level now.
            this.IsToolTipEnabled = false;

            // set height/width to NaN means auto
            this.Width = double.NaN;
            this.MinWidth = 0;
        }
        
    }
}
