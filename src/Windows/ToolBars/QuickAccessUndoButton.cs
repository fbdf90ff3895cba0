using Autodesk.Private.Windows;
using System.Windows;

namespace Autodesk.Windows.ToolBars
{
  /// <summary>
  /// Default implementation of the Undo command button
  /// </summary>
  [InternalUseOnly()]
  public class QuickAccessUndoButton : ToolBarHistoryButton
  {
    /// <summary>
    /// Constructs the QuickAccessUndoButton class.
    /// </summary>
    [InternalUseOnly]
    public QuickAccessUndoButton()
      : base(QuickAccessToolBarSource.StandardCommandId(QuickAccessStandardCommands.Undo))
    {
      SingularStackMessage = ComponentManager.Resources["QAT_Undo1Command"] as string;
      PluralStackMessage = ComponentManager.Resources["QAT_UndoMultipleCommands"] as string;
    }
  }
}
