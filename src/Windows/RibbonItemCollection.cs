using System;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
	/// Represents a collection of <see cref="RibbonItem"/> objects.
	/// </summary>
    /// <remarks>
	/// <newpara><b>New in 2010</b></newpara>
	/// </remarks>
    [PublicApi]
    public class RibbonItemCollection : RibbonObservableCollection<RibbonItem>, ICloneable
    {
        /// <summary>
        /// Returns a deep copy of the collection
        /// </summary>
        /// <returns>A deep copy of the collection</returns>
        [PublicApi]
        public RibbonItemCollection Clone()
        {
            return (RibbonItemCollection)((ICloneable)this).Clone();
        }


        /// <summary>
        /// Performs a deep copy of the passed-in collection to this one
        /// </summary>
        /// <param name="source">The collection that replaces the contents of this collection</param>
        [PublicApi]
        public void CopyFrom(RibbonItemCollection source)
        {
            Clear();

            foreach (RibbonItem item in source.Items)
            {
                ICloneable cloneable = item as ICloneable;
                if (cloneable != null)
                    Add((RibbonItem)cloneable.Clone());
            }
        }


        object ICloneable.Clone()
        {
            RibbonItemCollection collection = (RibbonItemCollection)Activator.CreateInstance(GetType());
            collection.CopyFrom(this);
            return collection;
        }

        internal RibbonItem Find(string id)
        {
            return RibbonUtil.FindItem(id, this);
        }
    }
}
