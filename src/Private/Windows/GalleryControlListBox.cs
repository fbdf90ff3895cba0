/*
 * Shows a GalleryControl's items in a list box and keeps two marks apart. The IsCurrent attached
 * property sits on one container and follows the owner's Current; the selection is a short-lived
 * hover and keyboard highlight. OnApplyTemplate finds the owner through TemplatedParent and
 * subscribes to CurrentChanged. After that, both measure passes and changes to Current call
 * SetCurrent to move the mark. When directional navigation is on, each container takes focus under
 * the mouse and selects itself on focus. Mouse and arrow keys therefore share one highlight, which
 * is cleared when focus or the pointer leaves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.Private.Windows
{
	internal class GalleryControlListBox : ListBox
	{
		/// <summary>
		/// This is the container whose IsCurrent is true. At most one container holds it, because
		/// SetCurrent clears the old one before marking another.
		/// </summary>
		private ListBoxItem mCurrentItem;

		public GalleryControlListBox()
		{
			// This stops the collection view's current item from driving SelectedItem, so the
			// selection changes only through this class's code and the user.
			IsSynchronizedWithCurrentItem = false;
		}

		#region DependencyProperties

		public static readonly DependencyProperty RowsProperty =
				DependencyProperty.Register("Rows", typeof(int), typeof(GalleryControlListBox),
				new FrameworkPropertyMetadata(0,
				FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange));

		public static readonly DependencyProperty UseSpecialScrollBarProperty =
				DependencyProperty.Register("UseSpecialScrollBar", typeof(bool), typeof(GalleryControlListBox),
				new FrameworkPropertyMetadata(true));

		public static readonly DependencyProperty IsCurrentProperty =
				DependencyProperty.RegisterAttached("IsCurrent", typeof(bool), typeof(GalleryControlListBox),
				new FrameworkPropertyMetadata(false));

		public static void SetIsCurrent(DependencyObject element, bool value)
		{
			element.SetValue(IsCurrentProperty, value);
		}

		public static bool GetIsCurrent(DependencyObject element)
		{
			return (bool) element.GetValue(IsCurrentProperty);
		}

		internal bool UseSpecialScrollBar
		{
			get { return (bool) GetValue(UseSpecialScrollBarProperty); }
			set { SetValue(UseSpecialScrollBarProperty, value); }
		}

		public int Rows
		{
			get { return (int) GetValue(RowsProperty); }
			set { SetValue(RowsProperty, value); }
		}

		#endregion

		/// <summary>
		/// Replacing the owner moves the CurrentChanged subscription, so an earlier owner no longer
		/// updates this list box.
		/// </summary>
		private GalleryControl GalleryControl
		{
			get { return mGalleryControl; }
			set
			{
				if (ReferenceEquals(mGalleryControl, value))
					return;

				if (mGalleryControl != null) {
					mGalleryControl.CurrentChanged -= GalleryControl_CurrentChanged;
				}
				
				mGalleryControl = value;

				if (mGalleryControl != null) {
					mGalleryControl.CurrentChanged += GalleryControl_CurrentChanged;
				}
			}
		}

		private bool IsKeyboardNavigationEnabled
		{
			get
			{
				if (KeyboardNavigation.GetDirectionalNavigation(this) != KeyboardNavigationMode.None) {
					return true;
				}

				return false;
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			GalleryControl = TemplatedParent as GalleryControl;

			if (GalleryControl.Current != null) {
				ScrollIntoView(GalleryControl.Current);
			}
		}

		/// <summary>
		/// Handlers are attached only if navigation is enabled when the container is created.
		/// Changing the mode later leaves existing containers as they are.
		/// </summary>
		protected override DependencyObject GetContainerForItemOverride()
		{
			ListBoxItem newItem = new ListBoxItem();

			if (IsKeyboardNavigationEnabled) {
				newItem.MouseMove += ListBoxItem_MouseMove;
				newItem.MouseLeave += ListBoxItem_MouseLeave;
				newItem.GotFocus += ListBoxItem_GotFocus;
			}

			return newItem;
		}

		/// <summary>
		/// Containers exist only after measuring generates them. So ContainerFromItem can find
		/// Current's container here even if it found none when Current was set.
		/// </summary>
		protected override Size MeasureOverride(Size constraint)
		{
			Size s = base.MeasureOverride(constraint);

			if (GalleryControl != null) {
				SetCurrent(GalleryControl.Current);
			}

			return s;
		}

		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnLostKeyboardFocus(e);

			SelectedItem = null;
		}

		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);

			if (IsKeyboardFocused == false &&
				IsKeyboardFocusWithin == true &&
				IsKeyboardNavigationEnabled) 
			{
				Keyboard.Focus(this);
			}
		}

		/// <summary>
		/// With the drop-down open and focus on the list box itself, Right or Down moves focus to
		/// the current item. Any other key is left alone.
		/// </summary>
		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);
			if (GalleryControl.IsDropDownOpen && IsKeyboardFocused) {
				switch (e.Key) {
				case Key.Right:
				case Key.Down:
					break;
				default:
					return;
				}

				if (mCurrentItem != null) {
					Keyboard.Focus(mCurrentItem);
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Page Down and Page Up run with navigation set to Contained, so paging stays inside the
		/// list; afterwards the mode is set to Continue.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Next || e.Key == Key.Prior) {
				KeyboardNavigation.SetDirectionalNavigation(this, KeyboardNavigationMode.Contained);
			}

			base.OnKeyDown(e);

			if (e.Key == Key.Next || e.Key == Key.Prior) {
				KeyboardNavigation.SetDirectionalNavigation(this, KeyboardNavigationMode.Continue);
			}
		}

		private void GalleryControl_CurrentChanged(object sender, EventArgs e)
		{
			if (GalleryControl != null) {
				SetCurrent(GalleryControl.Current);
				if (SelectedItem != null) {
					ScrollIntoView(SelectedItem);
				}
			}
		}

		/// <summary>
		/// SelectedItem mirrors Current, while item chooses the container to mark. If item has no
		/// container yet, the previous mark stays until a later call finds one.
		/// </summary>
		public void SetCurrent(object item)
		{
			SelectedItem = GalleryControl.Current;

			ListBoxItem lbi = ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
			if (lbi != null && !ReferenceEquals(lbi, mCurrentItem)) {
				if (mCurrentItem != null) {
					SetIsCurrent(mCurrentItem, false);
				}
				SetIsCurrent(lbi, true);
				mCurrentItem = lbi;
			}
		}

		private void ListBoxItem_GotFocus(object sender, RoutedEventArgs e)
		{
			ListBoxItem item = sender as ListBoxItem;
			if ((item != null) && (!item.IsSelected)) {
				item.IsSelected = true;
			}
		}

		private void ListBoxItem_MouseMove(object sender, MouseEventArgs e)
		{
			ListBoxItem item = sender as ListBoxItem;
			if (item != null) {
				Keyboard.Focus(item);
			}
		}

		/// <summary>
		/// Clears the highlight and moves focus back to the list box, so that with the drop-down
		/// open the next Right or Down key goes to the current item.
		/// </summary>
		private void ListBoxItem_MouseLeave(object sender, MouseEventArgs e)
		{
			SelectedItem = null;
			Keyboard.Focus(this);
		}

		private GalleryControl mGalleryControl;

	}
}
