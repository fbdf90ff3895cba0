namespace Autodesk.Windows
{
    [PublicApi]
    public class RibbonPanelBreak : RibbonItem
    {
        /// <summary>
        /// Instantiates a RibbonPanelBreak Item
        /// </summary>
        public RibbonPanelBreak()
            : base()
        {
        }
    }
}
