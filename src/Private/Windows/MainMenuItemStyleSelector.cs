/*
 * Picks the item container style for the main menu: separators get the MainMenuSeparatorStyle
 * resource, and every other item, including null, gets MainMenuItemStyle.
 */
namespace Autodesk.Private.Windows
{
	using System.Windows;
	using System.Windows.Controls;
	using Autodesk.Windows;

	

	

	internal class MainMenuItemStyleSelector : StyleSelector
	{
		public override Style SelectStyle(object item, DependencyObject container)
		{
			Style style = null;

			if (item is RibbonSeparator)
			{
				// Get the separator style
				style = (Style)ComponentManager.GetGenericResourceStrict("MainMenuSeparatorStyle");
			}
			else
			{
				// Get the button style.
				style = (Style)ComponentManager.GetGenericResourceStrict("MainMenuItemStyle");
			}

			return style;
		}
	}
}
