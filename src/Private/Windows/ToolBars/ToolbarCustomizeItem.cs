/*
 * Checkable menu item that stands for one toolbar item, copying its text and id and starting
 * checked when that item is visible. Commands go to a ToolBarCustomizeItemCommandHandler.
 * NotifyVisibilityChanged raises VisibilityChanged, using the item's id as the property name.
 */
using System.ComponentModel;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;


namespace Autodesk.Private.Windows.ToolBars
{
    class ToolbarCustomizeItem : RibbonMenuItem
    {
        private PropertyChangedEventHandler VisibilityChangedEvent;
        private RibbonItem mToolBarItem;

        public event PropertyChangedEventHandler VisibilityChanged
        {
            add
            {
                VisibilityChangedEvent += value;
            }
            remove
            {
                VisibilityChangedEvent -= value;
            }
        }

        public ToolbarCustomizeItem(RibbonItem item)
        {
            Target = item;
            Text = item.Text;
            Id = item.Id;
            IsVisible = true;
            IsCheckable = true;
            // The check state is copied once here and is not kept in step with later visibility
            // changes by this class.
            IsChecked = item.IsVisible;
            CommandHandler = new ToolBarCustomizeItemCommandHandler();
        }

        public RibbonItem Target
        {
            get { return mToolBarItem;}
            set{ mToolBarItem = value; }
        }


        /// <summary>
        /// Raises VisibilityChanged for the given item.
        /// </summary>
        protected internal void NotifyVisibilityChanged(RibbonItem item)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = VisibilityChangedEvent;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(item.Id));
            }
        }
    }
}
