/*
 * Binding converter that maps the toolbar popup placement enum to WPF's PlacementMode and back,
 * supporting only Bottom and Top in each direction; any other value throws.
 */
using System;
using System.Windows.Data;
using Autodesk.Internal.Windows.ToolBars;
using System.Windows.Controls.Primitives;
using System.Windows;

namespace Autodesk.Private.Windows.ToolBars
{
  /// <summary>
  /// Converts Autodesk.Internal.Windows.ToolbarPopupPlacementMode to 
  /// System.Windows.Controls.Primitives.PlacementMode.
  /// </summary>
  [ValueConversion(typeof(ToolBarPopupPlacementMode), typeof(PlacementMode))]
  internal class ToolBarPopupPlacementModeConverter : IValueConverter
  {
    /// <inheritdoc/>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // The cast unboxes value, so a null value throws before the range check is reached.
      if ((ToolBarPopupPlacementMode)value == ToolBarPopupPlacementMode.Bottom)
      {
        return PlacementMode.Bottom;
      }
      if ((ToolBarPopupPlacementMode)value == ToolBarPopupPlacementMode.Top)
      {
        return PlacementMode.Top;
      }
      throw new ArgumentOutOfRangeException("value", "The value must be ToolBarPopupPlacementMode.Bottom or Top");
    }

    /// <inheritdoc/>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Of PlacementMode's members, only Bottom and Top convert back; Mouse, Left, Right, Center
      // and the rest reach the throw below.
      if ((PlacementMode)value == PlacementMode.Bottom)
      {
        return ToolBarPopupPlacementMode.Bottom;
      }
      if ((PlacementMode)value == PlacementMode.Top)
      {
        return ToolBarPopupPlacementMode.Top;
      }
      throw new ArgumentOutOfRangeException("Value", "The value must be PlacementMode.Bottom or Top");
    }
  }
}
