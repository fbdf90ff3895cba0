namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// SettingsChangedEventHandler
    /// </summary>
    internal delegate void SettingsChangedEventHandler(SettingsChangedEventArgs e);
}
