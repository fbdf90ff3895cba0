/*
 * Picks container styles for the history button's list, keeping the base style for separators and
 * one shared named style for everything else.
 */
using System;
using System.Windows;
using Autodesk.Windows;

namespace Autodesk.Private.Windows.ToolBars
{
  internal class ToolBarHistoryButtonItemStyleSelector : RibbonListButtonItemStyleSelector
  {
    public override Style SelectStyle(Object item, DependencyObject container)
    {
      // Only RibbonSeparator items fall back to the base selector.
      if (item is Autodesk.Windows.RibbonSeparator)
      {
        return base.SelectStyle(item, container);
      }
      else
      {
        Style s = (Style)ComponentManager.GetGenericResourceStrict("ToolBarHistoryButtonListItemStyle");
        return s;
      }
    }
  }
}
