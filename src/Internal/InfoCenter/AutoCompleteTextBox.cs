/*
 * Registers the text box with AutoCompleteManager under its Name in suggest mode while loaded,
 * with a 255-character limit, and removes it on unload. It copies its keyboard focus state into an
 * InfoCenterTextBox data context and passes Return key releases to it.
 */
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Input; 
using Autodesk.Private.Windows; 
namespace Autodesk.Internal.InfoCenter 
{ 
	internal class AutoCompleteTextBox : TextBoxWithImage
	{
		/// <summary>
		/// Set when the box is registered, so repeated Loaded or Unloaded events neither add nor
		/// delete it twice.
		/// </summary>
		private bool mAutoCompleteEnabled;
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Gaining and losing focus share one handler, which tells them apart by NewFocus.
			GotKeyboardFocus += new KeyboardFocusChangedEventHandler(OnFocusChanged); 
			LostKeyboardFocus += new KeyboardFocusChangedEventHandler(OnFocusChanged); 
			Loaded += new RoutedEventHandler(AutoCompleteTextBox_Loaded); 
			Unloaded += new RoutedEventHandler(AutoCompleteTextBox_Unloaded);
		}
		private void AutoCompleteTextBox_Unloaded(object sender, RoutedEventArgs e)
		{
			if (mAutoCompleteEnabled)
			{
				AutoCompleteManager.DeleteTextBox(Name);
				mAutoCompleteEnabled = false;
			}
		}
		private void AutoCompleteTextBox_Loaded(object sender, RoutedEventArgs e)
		{
			if (!mAutoCompleteEnabled)
			{
				AutoCompleteManager.AddTextBox(this, Name, AutoCompleteModeType.Suggest);
				MaxLength = 255;
				mAutoCompleteEnabled = true;
			}
		}
		private void OnFocusChanged(object sender, KeyboardFocusChangedEventArgs e)
		{
			InfoCenterTextBox data = DataContext as InfoCenterTextBox; if (data != null)
			{
				// On losing focus, NewFocus is another element or null, so this sets false.
				data.IsKeyboardFocused = e.NewFocus == this;
			}
		}
		protected override void OnKeyUp(KeyEventArgs e)
		{
			// Runs after base handling, and only on Return; any other key does nothing here.
			base.OnKeyUp(e); if (e.Key == Key.Return)
			{
				InfoCenterTextBox data = DataContext as InfoCenterTextBox; if (data != null)
				{
					data.OnEnterPressed(e);
				}
			}
		}
	}
}
