/*
 * Carries the previously and newly selected ribbon items for a selection-change notification; the
 * internal constructor sets both, and the public properties can still replace either one later.
 */
namespace Autodesk.Internal.Windows
{
    using Autodesk.Windows;
    using System;

    [InternalUseOnly]
    public class RibbonItemSelectionChangedEventArgs : EventArgs
    {
        private RibbonItem mOldSelectedItem;
        private RibbonItem mNewSelectedItem;

        /// <summary>
        /// Neither argument is checked, so null passes straight through to the properties.
        /// </summary>
        [InternalUseOnly]
        internal RibbonItemSelectionChangedEventArgs(RibbonItem oldItem, RibbonItem newItem)
        {
            this.mOldSelectedItem = oldItem;
            this.mNewSelectedItem = newItem;
        }

        [InternalUseOnly]
        public RibbonItem OldSelectedItem
        {
            get
            {
                return this.mOldSelectedItem;
            }
            set
            {
                this.mOldSelectedItem = value;
            }
        }

        [InternalUseOnly]
        public RibbonItem NewSelectedItem
        {
            get
            {
                return this.mNewSelectedItem;
            }
            set
            {
                this.mNewSelectedItem = value;
            }
        }
    }
}
