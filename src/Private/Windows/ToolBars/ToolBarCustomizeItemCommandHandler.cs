using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Private.Windows.ToolBars
{
  /// <summary>
  /// Command handler for the customize toolbar visibility toggle items
  /// </summary>
  internal class ToolBarCustomizeItemCommandHandler : ToolBarCommandHandler
  {
    /// <inheritdoc/>
    protected override void OnExecute(object parameter)
    {
      base.OnExecute(parameter);

      var item = parameter as ToolbarCustomizeItem;
      if (item != null)
      {
        item.Target.IsVisible = !item.Target.IsVisible;
        item.NotifyVisibilityChanged(item.Target);
      }
    }
  }
}
