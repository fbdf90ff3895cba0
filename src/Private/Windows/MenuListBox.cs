/*
 * Drives the application menu's item list: hovering selects items, a 300 ms hover timer opens the
 * submenu of the item under the pointer, and a 300 ms deselect timer clears the selection and
 * closes submenus after the pointer leaves. SelectedListBoxItem records the container whose
 * submenu is open, or the last hovered leaf item. It is kept apart from SelectedItem, which hover
 * and leave keep changing. MenuListBoxItem updates that property when its submenu opens, so at
 * most one submenu is open per list. While key tips are active, loading or showing the list
 * focuses the first non-separator item, and the Right key opens a submenu.
 */
namespace Autodesk.Private.Windows
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using Autodesk.Windows;
	using System.Windows.Threading;

	

	

	/// <summary>
	/// Used to display a list of menu items on the menu.  Handles
	/// hover selection, submenu opening and delayed deselection.
	/// </summary>
	internal class MenuListBox : ListBox
	{
		/// <summary>
		/// Every mouse move restarts this timer, so it ticks only after the pointer has rested for
		/// its full interval.
		/// </summary>
		private DispatcherTimer mMouseHoverTimer;
		/// <summary>
		/// Started when the pointer leaves a submenu list; re-entry or CancelDeselectItemWithDelay
		/// stops it before it ticks.
		/// </summary>
		private DispatcherTimer mDeselectItemTimer;
		/// <summary>
		/// When true, leaving the list schedules no deselection, so the main menu keeps its
		/// highlight.
		/// </summary>
		private bool mbIsMainMenu;

		internal static readonly DependencyProperty SelectedListBoxItemProperty =
			DependencyProperty.Register("SelectedListBoxItem",
			    typeof(MenuListBoxItem),
			    typeof(MenuListBox),
			    new FrameworkPropertyMetadata((object)null,
			        FrameworkPropertyMetadataOptions.None));

		public MenuListBox() : base()
		{
			// Setup the mouse hover timer.
			this.mMouseHoverTimer = new DispatcherTimer();
			this.mMouseHoverTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
			this.mMouseHoverTimer.Tick += new EventHandler(this.MouseHoverTimer_Tick);


			// Setup the deselect item timer.
			this.mDeselectItemTimer = new DispatcherTimer();
			this.mDeselectItemTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
			this.mDeselectItemTimer.Tick += new EventHandler(this.MouseLeaveTimer_Tick);

			this.Unloaded += new RoutedEventHandler(this.MenuListBox_Unloaded);
			this.Loaded   += new RoutedEventHandler(this.MenuListBox_Loaded);
		}


		/// <summary>
		/// Stopping first resets the countdown, so repeated calls push the deselection a full 300
		/// ms past the last call.
		/// </summary>
		public void DeselectItemWithDelay()
		{
			this.mDeselectItemTimer.Stop();
			this.mDeselectItemTimer.Start();
		}


		public void CancelDeselectItemWithDelay()
		{
			this.mDeselectItemTimer.Stop();
		}


		internal bool IsItemKeyTipActive
		{
			get { return RibbonItemStyle.GetIsItemKeyTipActive(this); }
			set { RibbonItemStyle.SetIsItemKeyTipActive(this, value); }
		}

		internal MenuListBoxItem SelectedListBoxItem
		{
			get
			{
				return this.GetValue(SelectedListBoxItemProperty) as MenuListBoxItem;
			}
			set
			{
				SetValue(SelectedListBoxItemProperty, value);
			}
		}

		internal bool IsMainMenu
		{
			get { return this.mbIsMainMenu; }
			set { this.mbIsMainMenu = value; }
		}


		/// <summary>
		/// Hooks each generated container so that moving over it selects it and leaving it clears
		/// SelectedItem.
		/// </summary>
		protected override DependencyObject GetContainerForItemOverride()
		{
			MenuListBoxItem mItem = new MenuListBoxItem();
			mItem.MouseMove += new MouseEventHandler(this.ListBoxItem_MouseMove);
			mItem.MouseLeave += new MouseEventHandler(this.ListBoxItem_MouseLeave);
			return mItem;
		}

		private void ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
		{
			ListBoxItem item = sender as ListBoxItem;
			if (item != null)
			{
				this.SelectedItem = null;
			}
		}

		private void ListBoxItem_MouseMove(object sender, MouseEventArgs e)
		{
			ListBoxItem item = sender as ListBoxItem;
			if ((item != null) && (!item.IsSelected))
			{
				item.IsSelected = true;
			}
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// Showing the list while key tips are active puts keyboard focus on the first usable
			// item; a new items source scrolls the host viewer back to the top.
			if (e.Property == MenuListBox.IsVisibleProperty)
			{
				if ((bool)e.NewValue && this.Items.Count > 0 &&
				    ComponentManager.AreKeyTipsActive)
				{
					InitializeFirstSelectedItem();
				}
			}
			else if (e.Property == MenuListBox.ItemsSourceProperty)
			{
				MenuScrollViewer mViewer = LogicalTreeHelper.GetParent(this)
				    as MenuScrollViewer;
				if (null != mViewer && mViewer.CanScrollUp && mViewer.IsVisible)
				{
					mViewer.ScrollToHome();
				}
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			if (e.Key == Key.Right)
			{
				this.OpenSubMenu();
			}
		}

		/// <summary>
		/// Closes whichever submenu is recorded as open, then opens the selected item's submenu
		/// only if it has children, and lowers the key tip level so tips show for that submenu.
		/// </summary>
		private void OpenSubMenu()
		{
			if (this.SelectedItem == null)
			{
				return;
			}

			if (this.SelectedListBoxItem != null)
			{
				this.SelectedListBoxItem.IsSubMenuOpen = false;
			}

			ApplicationMenuItem ami = this.SelectedItem as ApplicationMenuItem;
			if (ami != null && ami.HasItems)
			{
				MenuListBoxItem listBoxItem = this.ItemContainerGenerator.ContainerFromItem(
				    this.SelectedItem) as MenuListBoxItem;
				listBoxItem.IsSubMenuOpen = true;

				if (ComponentManager.AreKeyTipsActive)
				{
					ComponentManager.Settings.KeyTipManager.MoveKeyTipLevelDown(
					    KeyTipComponent.ApplicationMenu);
				}
			}
		}

		private void MenuListBox_Loaded(object sender, RoutedEventArgs e)
		{
			if (this.Items.Count > 0 && ComponentManager.AreKeyTipsActive)
			{
				this.InitializeFirstSelectedItem();
			}
		}

		/// <summary>
		/// Skips leading separators, e.g. items [separator, Open, Save] select index 1; focus is
		/// set only if that container has already been generated.
		/// </summary>
		private void InitializeFirstSelectedItem()
		{
			this.Items.MoveCurrentToFirst();

			while (this.Items.CurrentItem is RibbonSeparator)
			{
				if (this.Items.CurrentPosition < this.Items.Count)
				{
					this.Items.MoveCurrentToNext();
				}
				else
				{
					return;
				}
			}

			this.SelectedIndex = this.Items.CurrentPosition;
			ListBoxItem item = this.ItemContainerGenerator.ContainerFromIndex(
			    this.SelectedIndex) as ListBoxItem;
			if (item != null)
			{
				Keyboard.Focus(item);
			}
		}

		private void MenuListBox_Unloaded(object sender, RoutedEventArgs e)
		{
			this.mMouseHoverTimer.Stop();
		}

		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			this.mMouseHoverTimer.Start();
			this.mDeselectItemTimer.Stop();
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			// The per-item MouseLeave handler has just cleared SelectedItem; reselecting the item
			// whose submenu is open keeps it highlighted while the pointer moves into that
			// submenu.
			if ( null != this.SelectedListBoxItem && this.SelectedListBoxItem.IsSubMenuOpen)
			{
				this.SelectedListBoxItem.IsSelected = true;
			}
			this.mMouseHoverTimer.Stop();

			if (!this.IsMainMenu)
			{
				this.DeselectItemWithDelay();
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			this.mMouseHoverTimer.Stop();
			this.mMouseHoverTimer.Start();
		}

		private void MouseHoverTimer_Tick(object sender, EventArgs e)
		{
			this.mMouseHoverTimer.Stop();

			MenuListBoxItem item = RibbonUtil.GetListBoxHitItem(this) as MenuListBoxItem;
			if (item != null)
			{
				ApplicationMenuItem ami = item.DataContext as ApplicationMenuItem;
				if (ami != null)
				{
					// Resting on the item whose submenu is already open does nothing, so focus
					// stays where it is.
					if (object.ReferenceEquals(item, this.SelectedListBoxItem) &&
						    this.SelectedListBoxItem.IsSubMenuOpen)
					{
						return;
					}

					Keyboard.Focus(item);

					// Opening the submenu makes MenuListBoxItem close the previous submenu and
					// record this item; for a leaf item both steps are done here.
					if (ami.HasItems)
					{
						item.IsSubMenuOpen = true;
					}
					else
					{
						if (this.SelectedListBoxItem != null)
						{
							this.SelectedListBoxItem.IsSubMenuOpen = false;
						}

						this.SelectedListBoxItem = item;
					}
				}
			}
		}

		private void MouseLeaveTimer_Tick(object sender, EventArgs e)
		{
			this.mDeselectItemTimer.Stop();

			if (this.SelectedItem != null)
			{
				MenuListBoxItem item = null;
				item = this.ItemContainerGenerator.ContainerFromItem(this.SelectedItem) as MenuListBoxItem;

				if (item != null)
				{
					ApplicationMenuItem ami = item.Content as ApplicationMenuItem;
					// Focus is pulled back to the list when the item holds focus or has an open
					// submenu, before that item is deselected.
					if (item.IsFocused || (ami != null && ami.HasItems
							&& item.IsSubMenuOpen))
					{
						this.Focus();
					}
				}

				if (this.SelectedListBoxItem != null)
				{
					this.SelectedListBoxItem.IsSubMenuOpen = false;
					this.SelectedListBoxItem = null;
				}

				this.SelectedItem = null;
			}
		}
	}
}
