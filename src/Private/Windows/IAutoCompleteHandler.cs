using System.Collections.Generic;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Finds the matches for the typed text in place of AutoComplete's own history match.
    /// </summary>
    [Autodesk.Windows.PrivateUseOnly]
    public interface IAutoCompleteHandler
    {
        List<string> GetMatches(string text, AutoCompleteModeType mode);
    }
}
