/*
 * A menu list container that carries submenu and mixed-state flags and handles keyboard
 * activation. Opening its submenu registers it as the parent MenuListBox's SelectedListBoxItem and
 * closes any other submenu open there. Space (on key up) and Enter (on key down) either activate
 * the item's MenuCommandButton and turn key tips off, or toggle the submenu. Escape closes an open
 * submenu.
 */
namespace Autodesk.Private.Windows
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using Autodesk.Windows;

	

	

	internal class MenuListBoxItem : ListBoxItem
	{
		internal static readonly DependencyProperty IsSubMenuOpenProperty =
			DependencyProperty.Register("IsSubMenuOpen", typeof(bool), typeof(MenuListBoxItem),
				new FrameworkPropertyMetadata(false,
					FrameworkPropertyMetadataOptions.None,
					OnIsSubMenuOpenChanged));

		/// <summary>
		/// A MenuCommandButton that heads a split item sets this to the inverse of its IsEnabled;
		/// changes trigger a re-render.
		/// </summary>
		internal static readonly DependencyProperty IsMixedStateProperty =
			DependencyProperty.Register("IsMixedState", typeof(bool), typeof(MenuListBoxItem),
				new FrameworkPropertyMetadata(false,
					FrameworkPropertyMetadataOptions.AffectsRender));

		internal bool IsSubMenuOpen
		{
			get { return (bool)GetValue(MenuListBoxItem.IsSubMenuOpenProperty); }
			set { SetValue(MenuListBoxItem.IsSubMenuOpenProperty, value); }
		}

		internal bool IsMixedState
		{
			get { return (bool)GetValue(MenuListBoxItem.IsMixedStateProperty); }
			set { SetValue(MenuListBoxItem.IsMixedStateProperty, value); }
		}

		private static void OnIsSubMenuOpenChanged(DependencyObject obj,
		    DependencyPropertyChangedEventArgs args)
		{
			MenuListBoxItem mlbi = obj as MenuListBoxItem;
			mlbi.OnIsSubMenuOpenChanged(args);
		}

		private void OnIsSubMenuOpenChanged(DependencyPropertyChangedEventArgs args)
		{
			// Only opening is handled here; closing leaves SelectedListBoxItem pointing at this
			// item until the list clears it.
			if ((bool)args.NewValue)
			{
				MenuListBox mlb = RibbonUtil.GetAncestor(this, typeof(MenuListBox)) as MenuListBox;
				if (mlb != null)
				{
					if ((mlb.SelectedListBoxItem != null) &&
						(!object.ReferenceEquals(mlb.SelectedListBoxItem, this)))
					{
						mlb.SelectedListBoxItem.IsSubMenuOpen = false;
					}
					mlb.SelectedListBoxItem = this;

					// Keeps keyboard selection in step with the open submenu while key tips are
					// shown.
					if (ComponentManager.AreKeyTipsVisible)
					{
						this.IsSelected = true;
					}
				}
			}
		}


		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			ApplicationMenuItem ami = this.DataContext as ApplicationMenuItem;
			if (ami == null)
				return;

			MenuCommandButton mcb = RibbonUtil.GetDescendantByType(this,
				    typeof(MenuCommandButton)) as MenuCommandButton;

			if (e.Key == Key.Space)
			{
				if (ami.HasItems)
				{
					this.ToggleSubMenu();
				}
				else
				{
					RibbonUtil.ActivateButton(mcb);
					ComponentManager.AreKeyTipsActive = false;
				}
			}
		}


		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			switch (e.Key)
			{
				case Key.Enter:

					ApplicationMenuItem ami = this.DataContext as ApplicationMenuItem;
					if (ami == null)
						return;

					MenuCommandButton mcb = RibbonUtil.GetDescendantByType(this,
					    typeof(MenuCommandButton)) as MenuCommandButton;
					// A split item's header runs its command on Enter even when it has children;
					// only plain parent items toggle.
					if (ami.IsSplit || !ami.HasItems)
					{
						RibbonUtil.ActivateButton(mcb);
						ComponentManager.AreKeyTipsActive = false;
					}
					else
					{
						this.ToggleSubMenu();
					}
					break;
				case Key.Escape:

					if (IsSubMenuOpen)
					{
						this.IsSubMenuOpen = false;
						// Marked handled so enclosing handlers of the same key press don't act on
						// it again.
						e.Handled = true;
					}

					break;
			}
		}


		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);

			ApplicationMenuItem ami = this.DataContext as ApplicationMenuItem;
			if (ami != null && ami.HasItems)
			{
				// Hovering a parent item ends key tip mode.
				ComponentManager.AreKeyTipsActive = false;
			}
		}


		private void ToggleSubMenu()
		{
			this.IsSubMenuOpen = !this.IsSubMenuOpen;

			// The key tip level follows the toggle: down into an opened submenu, up when it
			// closes.
			if (ComponentManager.AreKeyTipsActive)
			{
				if (IsSubMenuOpen)
				{
					ComponentManager.Settings.KeyTipManager.MoveKeyTipLevelDown(
					    KeyTipComponent.ApplicationMenu);
				}
				else
				{
					ComponentManager.Settings.KeyTipManager.MoveKeyTipLevelUp();
				}
			}
		}
	}
}
