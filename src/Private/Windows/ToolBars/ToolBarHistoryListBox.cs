using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Windows.ToolBars;

namespace Autodesk.Private.Windows.ToolBars
{
  ///
  /// This is used to coordinate IsPreselected
  /// data changes with each of the items in the listbox
  ///
  internal class ToolBarHistoryListBox : System.Windows.Controls.ListBox
  {
    static ToolBarHistoryListBox()
    {
      EventManager.RegisterClassHandler(typeof(System.Windows.Controls.ListBoxItem), ListBoxItem.MouseEnterEvent, new RoutedEventHandler(OnListBoxItemMouseEnter));
      EventManager.RegisterClassHandler(typeof(System.Windows.Controls.ListBoxItem), ListBoxItem.SelectedEvent, new RoutedEventHandler(OnListBoxItemSelected));
    }

    ///
    /// Handle ListBoxItem.MouseEnter, set preselected states
    ///
    private static void OnListBoxItemMouseEnter(Object sender, RoutedEventArgs args)
    {
      ToolBarHistoryListBox listBox = GetListBox(sender);
      if (listBox != null) listBox.Handle_OnListBoxItemMouseEnter(sender, args);
    }

    ///
    /// Handle ListBoxItem.Selected, set preselected states
    ///
    private static void OnListBoxItemSelected(Object sender, RoutedEventArgs args)
    {
      ToolBarHistoryListBox listBox = GetListBox(sender);
      if (listBox != null) listBox.Handle_OnListBoxItemSelected(sender, args);
    }


    ///
    /// Handle ListBoxItem.Selected, set preselected states
    ///
    private void Handle_OnListBoxItemSelected(Object sender, RoutedEventArgs args)
    {
      SetPreselectedStates(sender, args);
    }

    ///
    /// Handle ListBoxItem.MouseEnter, set preselected states
    ///
    private void Handle_OnListBoxItemMouseEnter(Object sender, RoutedEventArgs args)
    {
      SetPreselectedStates(sender, args);
    }

    ///
    /// Handle scrolling down also (not the popup itself) 
    /// This makes the popup lose to its items (strange UI design)
    ///
    protected override void OnLostFocus(RoutedEventArgs e)
    {
      base.OnLostFocus(e);

      IEnumerable items = this.ItemsSource;
      if (items != null)
      {
        IEnumerator iter = items.GetEnumerator();
        if (iter.MoveNext())
        {
          object current = iter.Current;
          iter.Reset();
          SetPreselectedStates(current, iter);
        }
      }
    }

    ///
    /// We don't handl the mouse button and focus is, so force it here
    /// not sure about focus
    ///
    protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
    {
      base.OnSelectionChanged(e);

      if (SelectedItem == null) return;

      ListBoxItem listBoxItem = ItemContainerGenerator.ContainerFromItem(this.SelectedItem) as ListBoxItem;
      if (listBoxItem != null)
      {
        Keyboard.Focus(listBoxItem);
      }

    }

    ///
    /// Method for flowing states to the next item in the list
    ///
    private void SetPreselectedStates(Object sender, RoutedEventArgs args)
    {
      ListBoxItem item = sender as ListBoxItem;
      ToolBarHistoryItem historyItem = item.Content as ToolBarHistoryItem;
      if (historyItem != null) historyItem.IsPreselected = true;

      IEnumerable items = this.ItemsSource;
      if (items != null) SetPreselectedStates(historyItem, items.GetEnumerator());

      ToolBarHistoryButton button = this.DataContext as ToolBarHistoryButton;
      if (button != null) button.SelectionCount = 0;
    }

    private void SetPreselectedStates(Object selectedItem, IEnumerator iter)
    {
      bool set = true;
      while (iter.MoveNext())
      {
        ToolBarHistoryItem item = iter.Current as ToolBarHistoryItem;
        item.IsPreselected = set;
        if (object.ReferenceEquals(item, selectedItem)) set = false;
      }
    }

    ///
    /// get's the correct ListBox
    ///
    private static ToolBarHistoryListBox GetListBox(Object sender)
    {
      ToolBarHistoryListBox listBox = null;

      ListBoxItem listBoxItem = sender as ListBoxItem;
      if (listBoxItem != null)
      {
        listBox = RibbonUtil.GetAncestor(listBoxItem, typeof(ToolBarHistoryListBox)) as ToolBarHistoryListBox;
      }

      return listBox;
    }
  }
}
