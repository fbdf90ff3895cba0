/*
 * Holds the ribbon panels of a tab and keeps each member panel's ParentCollection and
 * FloatingFrame pointing at this collection and its frame. Panels added through any change get
 * both links, removed panels lose them, and setting FloatingFrame pushes the new frame to every
 * current panel.
 */
using System.Collections.Specialized;

using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    partial class RibbonPanelDraggableCollection : RibbonPanelCollection
    {
        private RibbonTab mTab = null;
        private RibbonPanelFrame mFloatingFrame = null;

        public RibbonPanelDraggableCollection()
        {
            CollectionChanged += new NotifyCollectionChangedEventHandler(RibbonPanelDraggableCollection_CollectionChanged);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            RibbonPanelDraggableCollection_CollectionChanged(this, e);
        }

        public RibbonTab Tab
        {
            get
            {
                return (mTab);
            }
            set
            {
                mTab = value;
            }
        }

        public RibbonPanelFrame FloatingFrame
        {
            get
            {
                return mFloatingFrame;
            }
            set
            {
                mFloatingFrame = value;
                // Only panels already in the collection are updated here; panels added later pick
                // up the frame in the change handler.
                foreach (RibbonPanel person in Items)
                {
                    person.FloatingFrame = mFloatingFrame;
                }
            }
        }

        internal void ReplaceItem(int index, RibbonPanel panel)
        {
            // SetItem raises a Replace change, so the change handler unlinks the old panel and
            // links the new one.
            this.SetItem(index, panel);
        }
       
        private void RibbonPanelDraggableCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (RibbonPanel person in e.OldItems)
                {
                    // Links are cleared only while they still point at this collection or its
                    // frame, so a panel already moved into another collection keeps its new owner.
                    if (person.ParentCollection != null && object.ReferenceEquals(person.ParentCollection, this))
                    {
                        person.ParentCollection = null;
                    }
                    if (person.FloatingFrame != null && object.ReferenceEquals(person.FloatingFrame, FloatingFrame))
                    {
                        person.FloatingFrame = null;
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (RibbonPanel person in e.NewItems)
                {
                    person.ParentCollection = this;
                    person.FloatingFrame = FloatingFrame;
                }
            }
        }
    }
}
