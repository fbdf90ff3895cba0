/*
 * A list box for ribbon list buttons whose containers follow the pointer: hovering selects and
 * focuses an item, and leaving clears the selection and focuses the list. Return on an item of a
 * combo, but not of a gallery, activates that item's enabled ListItemButton, and page keys are
 * kept inside the list.
 */
namespace Autodesk.Private.Windows
{
	using System.Windows.Controls;
	using System.Windows;
	using System.Windows.Input;
	using Autodesk.Windows;

	

	

	internal class RibbonListButtonListBox : ListBox
	{
		protected override DependencyObject GetContainerForItemOverride()
		{
			ListBoxItem item = new ListBoxItem();
			item.MouseMove += new MouseEventHandler(this.ListBoxItem_MouseMove);
			item.MouseLeave += new MouseEventHandler(this.ListBoxItem_MouseLeave);
			item.KeyDown += new KeyEventHandler(this.ListBoxItem_KeyDown);
			return item;
		}

		private void ListBoxItem_KeyDown(object sender, KeyEventArgs e)
		{
			// Only combos that are not galleries act on Return; the key then goes to the
			// ListItemButton inside the item that raised it.
			if (e.Key == Key.Return && this.DataContext is RibbonCombo &&
			    !(this.DataContext is RibbonGallery))
			{
				ListBoxItem item = e.OriginalSource as ListBoxItem;
				if (item != null)
				{
					ListItemButton lib = RibbonUtil.GetDescendantByType(item,
					    typeof(ListItemButton)) as ListItemButton;
					if (lib != null && lib.IsEnabled)
					{
						lib.Focus();
						RibbonUtil.ActivateButton(lib);
						e.Handled = true;
					}
				}
			}
		}

		private void ListBoxItem_MouseMove(object sender, MouseEventArgs e)
		{
			ListBoxItem item = sender as ListBoxItem;
			if ((item != null) && (!item.IsSelected))
			{
				item.IsSelected = true;
				Keyboard.Focus(item);
			}
		}

		private void ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
		{
			ListBoxItem item = sender as ListBoxItem;
			if (item != null)
			{
				this.SelectedItem = null;
				Keyboard.Focus(this);
			}
		}


		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Page Up / Page Down can move focus out of the list when its
			// directional navigation is not contained, which would close
			// an open submenu; keep navigation contained while handling them.

			KeyboardNavigationMode mode = KeyboardNavigation.GetDirectionalNavigation(this);
			// set to contained if the key is next or prior


			if (e.Key == Key.Next || e.Key == Key.Prior)
			{
				KeyboardNavigation.SetDirectionalNavigation(this, KeyboardNavigationMode.Contained);
			}

			base.OnKeyDown(e);
			if (e.Key == Key.Next || e.Key == Key.Prior)
			{
				// Restoring the saved mode limits the contained setting to this one key press.
				KeyboardNavigation.SetDirectionalNavigation(this, mode);
			}


		}


		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Base handling is skipped and the press is marked handled, so elements above ignore
			// it unless they listen for handled events.
			e.Handled = true;
		}
	}
}
