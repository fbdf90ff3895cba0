namespace Autodesk.Private.Windows
{
	using System.Windows;
	using System.Windows.Automation.Peers;
	using System.Windows.Controls;
	using Autodesk.Windows;

	

	

	/// <summary>
	/// A lightweight button used to display menu item content.
	/// </summary>
	internal class MenuCommandButton : Button
	{
		private ListBoxItem mListBoxItem;

		/// <summary>
		/// Static constructor to override base class properties.
		/// </summary>
		static MenuCommandButton()
		{
			UIElement.IsEnabledProperty.AddOwner(typeof(MenuCommandButton),
				new FrameworkPropertyMetadata(true,
					FrameworkPropertyMetadataOptions.AffectsRender,
					OnIsEnabledChanged));
		}


		/// <summary>
		/// Called when IsEnabled is changed.
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="args"></param>
		private static void OnIsEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			MenuCommandButton mcb = obj as MenuCommandButton;
			mcb.OnIsEnabledChanged(args);
		}



		/// <summary>
		/// Update the ListBoxItem container based on this button
		/// IsEnabled property.
		/// </summary>
		/// <param name="args"></param>
		private void OnIsEnabledChanged(DependencyPropertyChangedEventArgs args)
		{
			if (this.mListBoxItem != null)
			{
				ApplicationMenuItem ami = this.mListBoxItem.Content
				    as ApplicationMenuItem;
				if (ami == null)
					return;

				if (!ami.IsSplit)
				{
					this.mListBoxItem.IsHitTestVisible = (bool)args.NewValue;
					if ((!(bool)args.NewValue) && this.mListBoxItem.IsSelected)
					{
						this.mListBoxItem.IsSelected = false;
					}

					this.mListBoxItem.Focusable = (bool)args.NewValue;

				}
				else
				{
					// if ami.IsSplit is true, this button is the header of a
					// SplitMenuItem (for keys split panel menu). Set the
					// IsMixedState of this SplitMenuItem to be !IsEnabled of the
					// button.
					if (ami.HasItems && (this.mListBoxItem as MenuListBoxItem) != null)
					{
						(this.mListBoxItem as MenuListBoxItem).IsMixedState =
							!(bool)args.NewValue;
					}
				}
			}
		}


		/// <summary>
		/// Keep a reference to the ListBoxItem container.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Get the listboxitem container of the button.
			this.mListBoxItem = RibbonUtil.GetAncestor(this,
				typeof(ListBoxItem)) as ListBoxItem;
		}
	}
}
