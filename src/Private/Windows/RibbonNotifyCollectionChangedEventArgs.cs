/*
 * Lets a collection-change notification carry its own list of items next to the action, storing it
 * at construction and exposing it read-only.
 */
using System.Collections;
using System.Collections.Specialized;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    [PrivateUseOnly()]
    internal class RibbonNotifyCollectionChangedEventArgs : NotifyCollectionChangedEventArgs
    {
        private IList mResetItems;

        /// <summary>
        /// The base constructor that takes only an action accepts Reset alone and throws for any
        /// other action, so the base item lists stay empty.
        /// </summary>
        public RibbonNotifyCollectionChangedEventArgs(NotifyCollectionChangedAction action, IList resetItems)
            : base(action)
        {
            this.mResetItems = resetItems;
        }


        [PrivateUseOnly()]
        public IList ResetItems
        {
            get
            {
                return this.mResetItems;
            }
        }
    }
}
