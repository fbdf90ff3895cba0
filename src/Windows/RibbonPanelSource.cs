using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Markup;

namespace Autodesk.Windows
{
    /// <summary>
    /// The content of a <see cref="RibbonPanel"/>: its title and its items. RibbonRowBreak and
    /// RibbonPanelBreak items split the items into rows and the slide-out (see Rows). One source
    /// can be cloned into another panel; RibbonPanelSourceCollection clones through ICloneable.
    /// </summary>
    [ContentProperty("Items")]
    [PublicApi]
    public class RibbonPanelSource : ICloneable, INotifyPropertyChanged, IRibbonContentUid
    {
        private string mId;
        private string msUid;
        private string mTitle;
        private string mKeyTip;
        private RibbonItemCollection mItems = new RibbonItemCollection();
        private RibbonCommandItem mDialogLauncher;
        private RibbonRowCollection mRows;

        [PublicApi]
        public event PropertyChangedEventHandler PropertyChanged;

        [PublicApi]
        public RibbonPanelSource()
        {
            mItems.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);
        }

        string IRibbonContentUid.UID
        {
            get { return msUid; }
            set { msUid = value; }
        }

        [PublicApi]
        public string Id
        {
            get { return mId; }
            set
            {
                if (string.CompareOrdinal(mId, value) == 0)
                    return;

                mId = value;
                NotifyPropertyChanged("Id");
            }
        }

        [PublicApi]
        public string Title
        {
            get { return mTitle; }
            set
            {
                if (string.CompareOrdinal(mTitle, value) == 0)
                    return;

                mTitle = value;
                NotifyPropertyChanged("Title");
            }
        }

        /// <summary>
        /// The key tip of the panel, shown on its title bar (or its collapsed button) at PanelBar
        /// level; it opens the collapsed panel or the slide-out.
        /// </summary>
        [PublicApi]
        public string KeyTip
        {
            get { return mKeyTip; }
            set
            {
                if (string.CompareOrdinal(mKeyTip, value) == 0)
                    return;

                mKeyTip = value;
                NotifyPropertyChanged("KeyTip");
            }
        }

        [PublicApi]
        public RibbonItemCollection Items
        {
            get { return mItems; }
        }

        /// <summary>
        /// The button in the panel's title bar that runs the panel's dialog command.
        /// </summary>
        [PublicApi]
        [DefaultValue(null)]
        public RibbonCommandItem DialogLauncher
        {
            get { return mDialogLauncher; }
            set
            {
                if (object.ReferenceEquals(mDialogLauncher, value))
                    return;

                mDialogLauncher = value;
                NotifyPropertyChanged("DialogLauncher");
            }
        }

        /// <summary>
        /// The items split into rows, built on first use and again after Items changes, so the
        /// same row objects are returned until then. The slide-out shows the rows that are
        /// IsInSlideoutPanel.
        /// </summary>
        [PublicApi]
        public RibbonRowCollection Rows
        {
            get
            {
                if (mRows == null)
                    mRows = new RibbonRowCollection(mItems);

                return mRows;
            }
        }

        /// <summary>
        /// True when a RibbonPanelBreak starts a slide-out (the last row is then a slide-out row);
        /// the title bar then shows the button that opens it.
        /// </summary>
        [PublicApi]
        public bool HasSlideOut
        {
            get { return Rows[Rows.Count - 1].IsInSlideoutPanel; }
        }

        /// <summary>
        /// Every item of the panel, including the items of visible nested groups.
        /// </summary>
        internal IEnumerable<RibbonItem> ItemsRecursive
        {
            get { return new RibbonItemEnumerator(mItems); }
        }

        /// <summary>
        /// True when an item hosts a native window or a Windows Forms control, which a
        /// transparent window cannot show; floating frames use it to pick their window kind.
        /// </summary>
        internal bool HasHwndOrWinFormItem()
        {
            foreach (RibbonItem item in ItemsRecursive)
            {
                if (item is RibbonHwnd || item is RibbonForm)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Group locations are set row by row, so a row or panel break ends a group.
        /// </summary>
        internal void UpdateGroupLocation()
        {
            foreach (RibbonRow row in Rows)
                RibbonItem.UpdateGroupLocation(row.Items);
        }

        /// <summary>
        /// Performs a deep copy: the items and the dialog launcher are cloned too.
        /// </summary>
        [PublicApi]
        public RibbonPanelSource Clone()
        {
            return (RibbonPanelSource)((ICloneable)this).Clone();
        }

        object ICloneable.Clone()
        {
            RibbonPanelSource clone = (RibbonPanelSource)Activator.CreateInstance(GetType());
            clone.Id = mId;
            clone.Title = mTitle;
            clone.KeyTip = mKeyTip;
            clone.Items.CopyFrom(mItems);
            ICloneable launcher = mDialogLauncher as ICloneable;
            if (launcher != null)
                clone.DialogLauncher = (RibbonCommandItem)launcher.Clone();

            return clone;
        }

        void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            mRows = null;
            NotifyPropertyChanged("Rows");
            NotifyPropertyChanged("HasSlideOut");
        }

        void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
