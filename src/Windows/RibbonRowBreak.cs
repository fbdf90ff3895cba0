namespace Autodesk.Windows
{
    [PublicApi]
    public class RibbonRowBreak : RibbonItem
    {
        /// <summary>
        /// Instantiates a RibbonRowBreak Item
        /// </summary>
        public RibbonRowBreak()
            : base()
        {
        }
    }
}
