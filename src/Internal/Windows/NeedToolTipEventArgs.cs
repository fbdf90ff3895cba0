/*
 * Passes the hovered control, the item under the pointer and the proposed content to NeedToolTip
 * handlers. A handler may replace Content, and null keeps the tooltip hidden.
 */
using System;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    [InternalUseOnly]
    public class NeedToolTipEventArgs : EventArgs
    {
        private object mOwner;
        private object mOwnerItem;
        private object mContent;

        [InternalUseOnly]
        public NeedToolTipEventArgs(object owner, object ownerItem, object content)
        {
            mOwner = owner;
            mOwnerItem = ownerItem;
            mContent = content;
        }

        [InternalUseOnly]
        public object Owner
        {
            get { return mOwner; }
        }

        [InternalUseOnly]
        public object OwnerItem
        {
            get { return mOwnerItem; }
        }

        [InternalUseOnly]
        public object Content
        {
            get { return mContent; }
            // ControlToolTip reads this back after all handlers run.
            set { mContent = value; }
        }
    }
}
