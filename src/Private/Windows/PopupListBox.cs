/*
 * A list box that closes its bound Popup when the left mouse button is released over it, after the
 * base class has handled the release.
 */
namespace Autodesk.Private.Windows
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;


	

	internal class PopupListBox : ListBox
	{
		public static readonly DependencyProperty PopupProperty = DependencyProperty.Register("Popup",
		        typeof(Popup),
		        typeof(PopupListBox),
		        new FrameworkPropertyMetadata((object)null,
		                FrameworkPropertyMetadataOptions.AffectsMeasure |
		                FrameworkPropertyMetadataOptions.AffectsArrange,
		                null));

		public Popup Popup
		{
			get { return (Popup)GetValue(PopupProperty); }
			set { SetValue(PopupProperty, value); }
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);

			// Popup must be set before any click; otherwise the release throws
			// InvalidOperationException.
			if (Popup == null)
			{
				throw new System.InvalidOperationException("Did you forget to bind PopupListBox.Popup to the popup which contains this list box?");
			}

			Popup.IsOpen = false;
		}
	}
}
