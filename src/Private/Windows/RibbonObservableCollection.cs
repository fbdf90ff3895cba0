using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// An observable collection that raises Reset after clearing, instead of RemovedAll events
    /// </summary>
    [Autodesk.Windows.PrivateUseOnly]
    public class RibbonObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Clears the items of the collection.
        /// </summary>
        protected override void ClearItems()
        {
            Collection<T> oldItems = null;

            if (this.Items.Count > 0)
            {
                oldItems = new Collection<T>();
                foreach (T item in this.Items)
                {
                    oldItems.Add(item);
                }
            }

            // Lets not allow reentrant changes to this collection.
            this.CheckReentrancy();

            this.Items.Clear();

            // Notify the changes to the count and indexer.
            this.OnPropertyChanged("Count");
            this.OnPropertyChanged("Item[]");

            // raise Reset
            this.OnCollectionChanged(new RibbonNotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset, oldItems));
        }

        private void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
