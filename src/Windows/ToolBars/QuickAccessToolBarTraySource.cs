using Autodesk.Internal.Windows.ToolBars;
using Autodesk.Private.Windows.ToolBars;

namespace Autodesk.Windows.ToolBars
{
    /// <summary>
    /// <para type="public">
    /// ToolBarTraySource for QuickAccessBar. 
    /// </para>
    /// <para type="public">
    /// Host toolbars use this to extract the ToolBarTray. 
    /// </para>
    /// </summary>
    [PublicApi]
    public class QuickAccessToolBarTraySource : ToolBarTraySource
    {
        /// <summary>
        /// <para type="public">
        /// Constructor
        /// </para>
        /// <para type="public">
        /// Creates Tray source for quick access toolbar.
        /// </para>
        /// </summary> 

        [PublicApi]
        public QuickAccessToolBarTraySource()
            : base(ToolBarTrayType.QuickAccessToolBar, ToolBarTrayRowType.SingleRow)
        {
            QuickAccessToolBarSource source = new QuickAccessToolBarSource();

            this.Items.Add(source);
            Theme = ToolBarThemes.DarkQuickAccessToolBar;
        }

        /// <summary>
        /// <para type="public">
        /// Gets the QuickAccessToolBarSource
        /// </para>
        /// </summary> 
        [PublicApi]
        public QuickAccessToolBarSource Source
        {
            get { return this.Items[0] as QuickAccessToolBarSource; }
        }

        /// <summary>
        /// <para type="public">
        /// Called when the client wants to insert an item in the collection.
        /// </para>
        /// </summary>
        /// <param name="sender">ToolBarSourceCollection</param>
        /// <param name="e">The object containing the validation results.
        /// it also contains the item being validated</param>
        [InternalUseOnly]
        protected override void OnCanInsertItem(object sender, ValidateItemEventArgs e)
        {
            base.OnCanInsertItem(sender, e);
            e.ThrowException();
            if (e.IsValid)
                ValidateSource(e);
        }

        /// <summary>
        /// <para type="public">
        /// Called when the client want to replace an item in the collection.
        /// </para>
        /// </summary>
        /// <param name="sender">ToolBarSourceCollection</param>
        /// <param name="e">The object containing the validation results.
        /// it also contains the item being validated</param>
        [InternalUseOnly]
        protected override void OnCanSetItem(object sender, ValidateItemEventArgs e)
        {
            base.OnCanSetItem(sender, e);
            e.ThrowException();
            if (e.IsValid)
                ValidateSource(e);
        }

        //check if the item is of the correct type & doesnt already exist
        private void ValidateSource(ValidateItemEventArgs e)
        {
            QuickAccessToolBarSource item = e.Item as QuickAccessToolBarSource;

            if (item == null)
                throw new System.ArgumentException("The toolbar tray source is not a QuickAccessToolBarSource object.");

            if (this.Items.Find(item.Id) != null)
                throw new System.ArgumentException(string.Format("A toolbar tray source with the Id [{0}] already exists in the collection!", item.Id));
        }
    }
}
