/*
 * A submenu popup that moves keyboard focus into its content when opened and closes on Escape or
 * Left. Closing goes through ParentListBoxItem, the list item whose submenu it shows: that item's
 * IsSubMenuOpen is cleared, it regains focus and the key tip level rises. Typed characters go to
 * the key tip manager.
 */
namespace Autodesk.Private.Windows
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using Autodesk.Windows;
	using System;
	using System.Windows.Controls.Primitives;

	

	

	internal class MenuPopup : Popup
	{
		/// <summary>
		/// Element focused when the popup opens; skipped if focus is already within it.
		/// </summary>
		internal static readonly DependencyProperty KeyboardFocusableElementProperty =
			DependencyProperty.Register("KeyboardFocusableElement",
			    typeof(UIElement), typeof(MenuPopup),
			    new FrameworkPropertyMetadata((object)null,
			        FrameworkPropertyMetadataOptions.None));



		internal static readonly DependencyProperty ParentListBoxItemProperty =
			DependencyProperty.Register("ParentListBoxItem",
			    typeof(MenuListBoxItem), typeof(MenuPopup),
			    new FrameworkPropertyMetadata((object)null,
			        FrameworkPropertyMetadataOptions.None));

		internal UIElement KeyboardFocusableElement
		{
			get { return this.GetValue(KeyboardFocusableElementProperty) as UIElement; }
			set { this.SetValue(KeyboardFocusableElementProperty, value); }
		}

		internal MenuListBoxItem ParentListBoxItem
		{
			get { return this.GetValue(ParentListBoxItemProperty) as MenuListBoxItem; }
			set { this.SetValue(ParentListBoxItemProperty, value); }
		}

		protected override void OnOpened(EventArgs e)
		{
			base.OnOpened(e);
			if (this.KeyboardFocusableElement != null && !this.KeyboardFocusableElement.IsKeyboardFocusWithin)
			{
				Keyboard.Focus(this.KeyboardFocusableElement);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			if (e.Key == Key.Escape && this.IsOpen)
			{
				this.CloseSubMenu();
				e.Handled = true;
			}
		}

		protected override void OnTextInput(TextCompositionEventArgs e)
		{
			base.OnTextInput(e);

			if (string.IsNullOrEmpty(e.Text))
			{
				return;
			}

			// Only the first character of the input is passed on; empty input is ignored.
			ComponentManager.Settings.KeyTipManager.ProcessKey(e.Text[0]);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

			// Left closes on key up and Escape on key down, both only while the popup is open.
			if (e.Key == Key.Left && this.IsOpen)
			{
				this.CloseSubMenu();
				e.Handled = true;
			}
		}

		private void CloseSubMenu()
		{
			// With no parent item set, closing does nothing.
			if (this.ParentListBoxItem != null)
			{
				this.ParentListBoxItem.IsSubMenuOpen = false;
				Keyboard.Focus(this.ParentListBoxItem);

				if (ComponentManager.AreKeyTipsActive)
				{
					ComponentManager.Settings.KeyTipManager.MoveKeyTipLevelUp();
				}
			}
		}
	}
}
