/*
 * Checking this toggle raises the history button's drop-down-opening notification before the base
 * checked handling runs.
 */
using System.Windows;

namespace Autodesk.Private.Windows.ToolBars
{
  internal class ToolBarHistoryToggleButton : MenuToggleButton
  {
    protected override void OnChecked(RoutedEventArgs e)
    {
      Autodesk.Windows.ToolBars.ToolBarHistoryButton ths = DataContext as Autodesk.Windows.ToolBars.ToolBarHistoryButton;
      if (ths != null) ths.RaiseDropDownOpening();

      base.OnChecked(e);
    }
  }
}
