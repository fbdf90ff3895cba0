namespace Autodesk.Private.Windows
{
	using System.Windows;
	using Autodesk.Windows;

	
	

	internal class MenuDocumentListBox : RibbonListButtonListBox
	{
		internal bool IsItemKeyTipActive
		{
			get { return RibbonItemStyle.GetIsItemKeyTipActive(this); }
			set { RibbonItemStyle.SetIsItemKeyTipActive(this, value); }
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// handles the key tips: the content of the menudocumentlistbox can either
			// get from an itemssource or items property,
			// both has to be handled
			if ((e.Property == RibbonItemStyle.IsItemKeyTipActiveProperty
			        && (bool)e.NewValue && this.Items != null)
			    || (e.Property == MenuDocumentListBox.ItemsSourceProperty
			        && this.IsItemKeyTipActive))
			{
				foreach (object o in this.Items)
				{
					RibbonItem item = o as RibbonItem;
					if (item != null && this.Items.IndexOf(item) > -1)
					{
						item.KeyTip = (this.Items.IndexOf(item) + 1).ToString();
					}
				}
			}

			if (e.Property == MenuDocumentListBox.ItemsSourceProperty)
			{
				this.SelectedItem = null;
			}
		}
	}
}
