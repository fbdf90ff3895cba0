using Autodesk.Private.Windows;

namespace Autodesk.Windows.ToolBars
{
  /// <summary>
  /// Default implementation of the Redo command button
  /// </summary>
  [InternalUseOnly()]
  public class QuickAccessRedoButton : ToolBarHistoryButton
  {
    /// <summary>
    /// Constructs the QuickAccessRedoButton.
    /// </summary>
    [InternalUseOnly]
    public QuickAccessRedoButton()
      : base(QuickAccessToolBarSource.StandardCommandId(QuickAccessStandardCommands.Redo))
    {
      SingularStackMessage = ComponentManager.Resources["QAT_Redo1Command"] as string;
      PluralStackMessage = ComponentManager.Resources["QAT_RedoMultipleCommands"] as string;
    }
  }
}
