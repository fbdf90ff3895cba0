namespace Autodesk.Windows
{
    /// <summary>
    /// Services that the host application gives the components (see ComponentManager.HostService).
    /// </summary>
    [PublicApi]
    public interface IComponentHostService
    {
        /// <summary>
        /// Shows the help for the element (e.g. a tooltip with a help topic).
        /// </summary>
        void InvokeHelp(object element);
    }
}
