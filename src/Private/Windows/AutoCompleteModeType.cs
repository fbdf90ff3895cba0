namespace Autodesk.Private.Windows
{
    /// <summary>
    /// How AutoComplete offers the matches: Append fills in the first match, Suggest lists them in a popup.
    /// </summary>
    [Autodesk.Windows.PrivateUseOnly]
    public enum AutoCompleteModeType
    {
        Append,
        Suggest
    }
}
