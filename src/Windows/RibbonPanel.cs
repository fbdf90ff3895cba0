using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// A panel of a <see cref="RibbonTab"/>: it shows its Source either docked in the tab or, when
    /// IsFloating, in a floating frame shared by the panels of the same FloatingGroup, ordered by
    /// FloatingOrder. Changing IsVisible or IsFloating makes the tab rebuild its docked panels
    /// and the ribbon its floating frames. The slide-out (the rows after a RibbonPanelBreak) can
    /// be pinned open; UnpinAndCloseSlideOut unpins it and raises SlideOutMustCloseNow, which the
    /// slide-out pop-up listens to.
    /// </summary>
    [ContentProperty("Source")]
    [PublicApi]
    public class RibbonPanel : DependencyObject, INotifyPropertyChanged, IRibbonContentUid
    {
        /// <summary>
        /// Whether the panel expands when the mouse is over it.
        /// </summary>
        public static readonly DependencyProperty ExpandOnMouseOverProperty =
            DependencyProperty.Register("ExpandOnMouseOver", typeof(bool), typeof(RibbonPanel), new PropertyMetadata(false));

        private RibbonPanelSource mSource;
        private RibbonTab mTab;
        private RibbonPanelFrame mFloatingFrame;
        private RibbonPanelDraggableCollection mParentCollection;
        private RibbonResizeStyles mResizeStyle = RibbonResizeStyles.None;
        private bool mbIsVisible = true;
        private bool mbIsFloating;
        private int mnFloatingGroup;
        private int mnFloatingOrder;
        private Orientation mFloatingOrientation = Orientation.Horizontal;
        private Point mInitialFloatingLocation;
        private int mnResizeItemWidthPriority;
        private int mnHideTextPriority;
        private int mnChangeImageSizePriority;
        private int mnCollapsePanelPriority;
        private bool mbCanToggleOrientation = true;
        private bool mbIsPinned;
        private bool mbSlideOutMustOpenNow;
        private bool mbSlideOutMustCloseNow;
        private bool mbIsContextualPanel;
        private bool mbIsMergedContextualPanel;
        private bool mbIsDropIndicator;
        private bool mbShowAsButton;
        private bool? mShowAsButtonOverride;
        private string mGroupTag;
        private string msUid;

        [PublicApi]
        public event PropertyChangedEventHandler PropertyChanged;

        [PublicApi]
        public RibbonPanel()
        {
        }

        string IRibbonContentUid.UID
        {
            get { return msUid; }
            set { msUid = value; }
        }

        [PublicApi]
        public RibbonPanelSource Source
        {
            get { return mSource; }
            set
            {
                if (object.ReferenceEquals(mSource, value))
                    return;

                mSource = value;
                NotifyPropertyChanged("Source");
            }
        }

        /// <summary>
        /// The tab whose Panels holds this panel; the tab sets it when the panel is added.
        /// </summary>
        [PublicApi]
        public RibbonTab Tab
        {
            get { return mTab; }
            internal set
            {
                if (object.ReferenceEquals(mTab, value))
                    return;

                mTab = value;
                NotifyPropertyChanged("Tab");
                NotifyPropertyChanged("RibbonControl");
            }
        }

        [PrivateUseOnly]
        public RibbonControl RibbonControl
        {
            get { return mTab != null ? mTab.RibbonControl : null; }
        }

        /// <summary>
        /// The frame window that shows the panel while it floats; the frame's panel collection sets it.
        /// </summary>
        internal RibbonPanelFrame FloatingFrame
        {
            get { return mFloatingFrame; }
            set { mFloatingFrame = value; }
        }

        /// <summary>
        /// The docked or floating panel list that currently shows the panel.
        /// </summary>
        internal RibbonPanelDraggableCollection ParentCollection
        {
            get { return mParentCollection; }
            set { mParentCollection = value; }
        }

        [PublicApi]
        [DefaultValue(RibbonResizeStyles.None)]
        public RibbonResizeStyles ResizeStyle
        {
            get { return mResizeStyle; }
            set
            {
                if (mResizeStyle == value)
                    return;

                mResizeStyle = value;
                NotifyPropertyChanged("ResizeStyle");
            }
        }

        [PublicApi]
        [DefaultValue(true)]
        public bool IsVisible
        {
            get { return mbIsVisible; }
            set
            {
                if (mbIsVisible == value)
                    return;

                mbIsVisible = value;
                NotifyPropertyChanged("IsVisible");
                if (mTab != null)
                    mTab.OrganizePanels();
            }
        }

        [PublicApi]
        [DefaultValue(false)]
        public bool IsFloating
        {
            get { return mbIsFloating; }
            set
            {
                if (mbIsFloating == value)
                    return;

                mbIsFloating = value;
                NotifyPropertyChanged("IsFloating");
                if (mTab != null)
                    mTab.OrganizePanels();
            }
        }

        /// <summary>
        /// Floating panels with the same group number share one frame.
        /// </summary>
        [PublicApi]
        [DefaultValue(0)]
        public int FloatingGroup
        {
            get { return mnFloatingGroup; }
            set
            {
                if (mnFloatingGroup == value)
                    return;

                mnFloatingGroup = value;
                NotifyPropertyChanged("FloatingGroup");
            }
        }

        /// <summary>
        /// The position of the panel in its frame, counted from 1.
        /// </summary>
        [PublicApi]
        [DefaultValue(0)]
        public int FloatingOrder
        {
            get { return mnFloatingOrder; }
            set
            {
                if (mnFloatingOrder == value)
                    return;

                mnFloatingOrder = value;
                NotifyPropertyChanged("FloatingOrder");
            }
        }

        [PublicApi]
        [DefaultValue(Orientation.Horizontal)]
        public Orientation FloatingOrientation
        {
            get { return mFloatingOrientation; }
            set
            {
                if (mFloatingOrientation == value)
                    return;

                mFloatingOrientation = value;
                NotifyPropertyChanged("FloatingOrientation");
            }
        }

        /// <summary>
        /// The screen position of the frame when the panel starts floating.
        /// </summary>
        [PublicApi]
        public Point InitialFloatingLocation
        {
            get { return mInitialFloatingLocation; }
            set
            {
                if (mInitialFloatingLocation == value)
                    return;

                mInitialFloatingLocation = value;
                NotifyPropertyChanged("InitialFloatingLocation");
            }
        }

        /// <summary>
        /// The four priorities order the panels in each resize pass: a panel with a lower value is
        /// resized before one with a higher value.
        /// </summary>
        [PublicApi]
        [DefaultValue(0)]
        public int ResizeItemWidthPriority
        {
            get { return mnResizeItemWidthPriority; }
            set
            {
                if (mnResizeItemWidthPriority == value)
                    return;

                mnResizeItemWidthPriority = value;
                NotifyPropertyChanged("ResizeItemWidthPriority");
            }
        }

        [PublicApi]
        [DefaultValue(0)]
        public int HideTextPriority
        {
            get { return mnHideTextPriority; }
            set
            {
                if (mnHideTextPriority == value)
                    return;

                mnHideTextPriority = value;
                NotifyPropertyChanged("HideTextPriority");
            }
        }

        [PublicApi]
        [DefaultValue(0)]
        public int ChangeImageSizePriority
        {
            get { return mnChangeImageSizePriority; }
            set
            {
                if (mnChangeImageSizePriority == value)
                    return;

                mnChangeImageSizePriority = value;
                NotifyPropertyChanged("ChangeImageSizePriority");
            }
        }

        [PublicApi]
        [DefaultValue(0)]
        public int CollapsePanelPriority
        {
            get { return mnCollapsePanelPriority; }
            set
            {
                if (mnCollapsePanelPriority == value)
                    return;

                mnCollapsePanelPriority = value;
                NotifyPropertyChanged("CollapsePanelPriority");
            }
        }

        [PublicApi]
        [DefaultValue(false)]
        public bool ExpandOnMouseOver
        {
            get { return (bool)GetValue(ExpandOnMouseOverProperty); }
            set { SetValue(ExpandOnMouseOverProperty, value); }
        }

        /// <summary>
        /// A floating frame shows its orientation toggle only when every panel in it allows it.
        /// </summary>
        [PublicApi]
        [DefaultValue(true)]
        public bool CanToggleOrientation
        {
            get { return mbCanToggleOrientation; }
            set
            {
                if (mbCanToggleOrientation == value)
                    return;

                mbCanToggleOrientation = value;
                NotifyPropertyChanged("CanToggleOrientation");
            }
        }

        /// <summary>
        /// A pinned slide-out stays open; CanCollapse is its opposite.
        /// </summary>
        [PublicApi]
        [DefaultValue(false)]
        public bool IsPinned
        {
            get { return mbIsPinned; }
            set
            {
                if (mbIsPinned == value)
                    return;

                mbIsPinned = value;
                NotifyPropertyChanged("IsPinned");
                NotifyPropertyChanged("CanCollapse");
            }
        }

        /// <summary>
        /// The slide-out pop-up may close only while the slide-out is not pinned.
        /// </summary>
        internal bool CanCollapse
        {
            get { return !mbIsPinned; }
        }

        /// <summary>
        /// The slide-out pop-up opens when this turns true, and closes when SlideOutMustCloseNow does.
        /// </summary>
        [PrivateUseOnly]
        public bool SlideOutMustOpenNow
        {
            get { return mbSlideOutMustOpenNow; }
            internal set
            {
                if (mbSlideOutMustOpenNow == value)
                    return;

                mbSlideOutMustOpenNow = value;
                NotifyPropertyChanged("SlideOutMustOpenNow");
            }
        }

        [PrivateUseOnly]
        public bool SlideOutMustCloseNow
        {
            get { return mbSlideOutMustCloseNow; }
            internal set
            {
                if (mbSlideOutMustCloseNow == value)
                    return;

                mbSlideOutMustCloseNow = value;
                NotifyPropertyChanged("SlideOutMustCloseNow");
            }
        }

        /// <summary>
        /// Unpins the slide-out and tells an open slide-out pop-up to close: the close flag is
        /// raised and lowered again, so the next call raises it once more.
        /// </summary>
        internal void UnpinAndCloseSlideOut()
        {
            IsPinned = false;
            SlideOutMustCloseNow = true;
            SlideOutMustCloseNow = false;
        }

        /// <summary>
        /// The panel belongs to a contextual tab; the tab sets it. Contextual panels never float.
        /// </summary>
        [PrivateUseOnly]
        public bool IsContextualPanel
        {
            get { return mbIsContextualPanel; }
            internal set
            {
                if (mbIsContextualPanel == value)
                    return;

                mbIsContextualPanel = value;
                NotifyPropertyChanged("IsContextualPanel");
            }
        }

        /// <summary>
        /// The panel belongs to a merged contextual tab and shows after the active tab's panels.
        /// </summary>
        [PrivateUseOnly]
        public bool IsMergedContextualPanel
        {
            get { return mbIsMergedContextualPanel; }
            internal set
            {
                if (mbIsMergedContextualPanel == value)
                    return;

                mbIsMergedContextualPanel = value;
                NotifyPropertyChanged("IsMergedContextualPanel");
            }
        }

        /// <summary>
        /// Marks the empty stand-in panel that shows where dragged panels will drop.
        /// </summary>
        [PrivateUseOnly]
        public bool IsDropIndicator
        {
            get { return mbIsDropIndicator; }
            set
            {
                if (mbIsDropIndicator == value)
                    return;

                mbIsDropIndicator = value;
                NotifyPropertyChanged("IsDropIndicator");
            }
        }

        /// <summary>
        /// A panel whose source has no title; the panels menu does not offer it.
        /// </summary>
        [PrivateUseOnly]
        public bool IsAnonymous
        {
            get { return mSource == null || string.IsNullOrEmpty(mSource.Title); }
        }

        /// <summary>
        /// Shows the panel collapsed to a single button; ShowAsButtonOverride is set by the
        /// resizing and takes precedence while it has a value.
        /// </summary>
        [PublicApi]
        [DefaultValue(false)]
        public bool ShowAsButton
        {
            get { return mbShowAsButton; }
            set
            {
                if (mbShowAsButton == value)
                    return;

                mbShowAsButton = value;
                NotifyPropertyChanged("ShowAsButton");
            }
        }

        internal bool? ShowAsButtonOverride
        {
            get { return mShowAsButtonOverride; }
            set
            {
                if (mShowAsButtonOverride == value)
                    return;

                mShowAsButtonOverride = value;
                NotifyPropertyChanged("ShowAsButtonOverride");
            }
        }

        /// <summary>
        /// Names the group of panels a panel collection takes this panel into.
        /// </summary>
        [PublicApi]
        [DefaultValue(null)]
        public string GroupTag
        {
            get { return mGroupTag; }
            set
            {
                if (string.CompareOrdinal(mGroupTag, value) == 0)
                    return;

                mGroupTag = value;
                NotifyPropertyChanged("GroupTag");
            }
        }

        /// <summary>
        /// Returns a new panel with a deep copy of the source and the same settings; the copy does
        /// not float and belongs to no tab until it is added to one.
        /// </summary>
        [PublicApi]
        public RibbonPanel Clone()
        {
            RibbonPanel panel = (RibbonPanel)Activator.CreateInstance(GetType());
            if (mSource != null)
                panel.Source = mSource.Clone();

            panel.IsVisible = mbIsVisible;
            panel.ResizeStyle = mResizeStyle;
            panel.FloatingOrientation = mFloatingOrientation;
            panel.ResizeItemWidthPriority = mnResizeItemWidthPriority;
            panel.HideTextPriority = mnHideTextPriority;
            panel.ChangeImageSizePriority = mnChangeImageSizePriority;
            panel.CollapsePanelPriority = mnCollapsePanelPriority;
            panel.ExpandOnMouseOver = ExpandOnMouseOver;
            panel.CanToggleOrientation = mbCanToggleOrientation;
            panel.ShowAsButton = mbShowAsButton;
            panel.GroupTag = mGroupTag;
            return panel;
        }

        void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
