namespace Autodesk.Windows
{
    /// <summary>
    /// Represents a RibbonItem that hosts an external Windows Forms control.
    /// </summary>
    [InternalUseOnly]
    public abstract class RibbonForm : RibbonItem
    {
        /// <summary>
        /// Creates a Windows Forms control that is to be hosted within the RibbonForm object.
        /// </summary>
        /// <returns>The Windows Forms control that is to be hosted within the RibbonForm object.</returns>
        /// <remarks>It is the responsibility of the derived class (the class that impliments RibbonForm) to create the
        /// control needed in this method.</remarks>
        [InternalUseOnly]
        protected internal abstract object CreateControl();
    }
}
