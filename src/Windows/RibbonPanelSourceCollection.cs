using System;
using System.Windows;
using System.Windows.Markup;
using Autodesk.Private.Windows;
using Autodesk.Internal.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Represent a collection of Panel Source
    /// </summary>
	[PublicApi]
    public class RibbonPanelSourceCollection : RibbonObservableCollection<RibbonPanelSource>, ICloneable
    {
		#region ICloneable Members

		/// <summary>
		/// Performs a deep copy of the collection
		/// </summary>
		/// <returns>A copy of the collection</returns>
		object ICloneable.Clone()
		{
			RibbonPanelSourceCollection clone = (RibbonPanelSourceCollection)Activator.CreateInstance(GetType());
			clone.CopyFrom(this);
			return clone;
		}

		/// <summary>
		/// Performs a deep copy of the collection
		/// </summary>
		/// <returns>A copy of the collection</returns>
		[PublicApi]
		public RibbonPanelSourceCollection Clone()
		{
			return (RibbonPanelSourceCollection)((ICloneable)this).Clone();
		}

		/// <summary>
		/// Clears the collection and performs a deep copy of all the elements
		/// in the passed collection into this collection.
		/// </summary>
		/// <param name="source">The collection to copy</param>
		[PublicApi]
		public void CopyFrom(RibbonPanelSourceCollection source)
		{
			this.Clear();

			foreach (RibbonPanelSource panelSource in source.Items)
			{
				ICloneable cloneable = panelSource as ICloneable;
				if (cloneable != null)
				{
					Add((RibbonPanelSource)cloneable.Clone());
				}
			}
		}

		/// <summary>
		/// Retrieves the PanelSource with the passed id.
		/// </summary>
		/// <returns>The located PanelSource or null if none was found.</returns>
		[PublicApi]
		public RibbonPanelSource Find(string id)
		{
			if (String.IsNullOrEmpty(id))
			{
				return null;
			}

			foreach (RibbonPanelSource source in Items)
			{
				if (String.CompareOrdinal(source.Id, id) == 0)
				{
					return source;
				}
			}

			return null;
		}
		
		#endregion
	}

    /// <summary>
    /// Represent a row of ribbon items
    /// </summary>
    [ContentProperty("Items")]
	[PublicApi]
    public class RibbonRowPanel : RibbonItem
    {
		private RibbonItemCollection mItems;
		private RibbonRowCollection mRows;

		[PublicApi]
        public RibbonRowPanel()
        {
            mItems = new RibbonItemCollection();
            // The rows are split again from the items after each change.
            mItems.CollectionChanged += delegate { mRows = null; NotifyPropertyChanged("Rows"); };
        }

		[PublicApi]
		public RibbonItemCollection Items
		{
			get { return mItems; }
		}

		/// <summary>
		/// Generates an enumerator for items within the RibbonRowPanel.
		/// Nested item groups that are visible are included in the enumeration.
		/// This method is intended for internal use only.
		/// </summary>
		/// <returns>Enumerator for items within the collection</returns>
		[InternalUseOnly]
		public RibbonItemEnumerator GetItemEnumerator()
		{
			return new RibbonItemEnumerator(Items);
		}

		#region ICloneable
		/// <summary>
		/// Copies the specified item into this item.
		/// </summary>
		/// <param name="source">The item to copy.</param>
		[PublicApi]
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);

			RibbonRowPanel sourceRowPanel = source as RibbonRowPanel;
			if (sourceRowPanel == null)
			{
				return;
			}

			// Clear our collection.
			Items.Clear();

			// Copy items from the source collection.
			foreach (RibbonItem item in sourceRowPanel.Items)
			{
				ICloneable cloneable = item as ICloneable;
				if (cloneable != null)
				{
					Items.Add((RibbonItem)cloneable.Clone());
				}
			}
		}
		#endregion

		#region Internal
		internal RibbonItemEnumerator ItemsRecursive
		{
			get { return GetItemEnumerator(); }
		}

		internal RibbonRowCollection Rows
		{
			get
			{
				if (mRows == null)
					mRows = new RibbonRowCollection(mItems);

				return mRows;
			}
		}
		#endregion
	}
}
