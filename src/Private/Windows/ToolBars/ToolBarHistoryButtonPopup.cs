/*
 * Closing this popup also tells the history button held in its DataContext that its drop-down has
 * closed.
 */
using System;
using System.Windows;

namespace Autodesk.Private.Windows.ToolBars
{
  internal class ToolBarHistoryButtonPopup : RibbonListButtonPopup
  {
    protected override void OnClosed(System.EventArgs e)
    {
      base.OnClosed(e);

      Autodesk.Windows.ToolBars.ToolBarHistoryButton ths = DataContext as Autodesk.Windows.ToolBars.ToolBarHistoryButton;
      // The notification is skipped when the DataContext is any other type.
      if (ths != null) ths.RaiseDropDownClosed();
    }
  }
}
