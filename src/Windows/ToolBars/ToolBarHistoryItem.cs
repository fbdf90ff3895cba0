using System;

namespace Autodesk.Windows.ToolBars
{
	/// <summary>
	/// Internally used class. 
	/// </summary>
	[InternalUseOnly]
	public class ToolBarHistoryItem : RibbonCommandItem
	{
		#region Private members
		private bool mbIsPreselected;
		private Object mTargetItem = null;
		#endregion // Private members

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="item">The item object to initialize this item</param>
		public ToolBarHistoryItem(Object item)
		{
			mTargetItem = item;
			this.Text = item.ToString();
			this.Name = Text;
			this.IsToolTipEnabled = false;
		} // end constructor ToolBarHistoryItem

		#region Public members

		/// <summary>
		/// Gets or sets the value specifying whether this item is preselected
		/// </summary>
		public bool IsPreselected
		{
			get
			{
				return mbIsPreselected;
			}
			set
			{
				if (mbIsPreselected != value)
				{
					mbIsPreselected = value;
					NotifyPropertyChanged("IsPreselected");
				}
			}
		} // end property IsPreselected

		/// <summary>
		/// Gets the target command item object
		/// </summary>
		public Object TargetItem
		{
			get
			{
				return mTargetItem;
			}
		} // end property TargetItem
		#endregion // Public members
	} // end class ToolBarHistoryItem
} // end namespace Autodesk.Windows.ToolBars
