/*
 * Hosts detached ribbon panels in a floating window whose content is a panel tray that owns the
 * panel collection and its orientation. Construction clones the frame buttons from a shared
 * resource and subscribes to panel collection changes, which re-evaluate transparency and whether
 * the orientation toggle button shows. Frame button commands dispatch by item Id either to
 * returning every panel to the ribbon or to flipping orientation; after a flip, the frame's group,
 * position and orientation are written back into each panel. Dragging hands the panel collection
 * to the drag-drop manager and then restores or closes the frame according to the result.
 */
namespace Autodesk.Private.Windows
{
    using Autodesk.Internal.Windows;
    using Autodesk.Windows;
    using System;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    internal class RibbonPanelFrame : FloatingFrame, ICommandTarget
    {
        /// <summary>
        /// Compared with the Id of the clicked frame button in OnFrameButtonCommand, and used to
        /// find that button when reading or setting its visibility.
        /// </summary>
        private static readonly string kToggleOrientationId = "ID_ToggleOrientation";
        private RibbonPanelTray mPanelTray = new RibbonPanelTray();
        private static readonly string kReturnToRibbonId = "ID_ReturnToRibbon";
        private RibbonTab mTab;
        /// <summary>
        /// Copied into every panel by SaveFramePropertiesInPanels.
        /// </summary>
        private int mnFloatingGroup;
        /// <summary>
        /// True only while DoDragDrop is waiting for the drag-drop manager to return.
        /// </summary>
        private bool mbDragging;
        private bool mbIsClosing;
        private ICommand mCommandHandler;

        static RibbonPanelFrame()
        {
            // Registers the type with InternalCommands once, before the first instance exists.
            InternalCommands.RegisterGenericCommandTarget(typeof(RibbonPanelFrame));
        }

        internal RibbonPanelFrame()
        {
            this.Initialize();
        }

        private void EnableOrDisableTransparency()
        {
            try
            {
                // Transparency stays allowed unless some panel's source hosts an HWND or Windows
                // Forms item, so an empty frame allows it.
                bool flag = true;
                foreach (RibbonPanel panel in this.Panels)
                {
                    if ((null != panel.Source) && panel.Source.HasHwndOrWinFormItem())
                    {
                        flag = false;
                        break;
                    }
                }
                // WPF rejects changing AllowsTransparency once the window has been shown, so the
                // value is changed only while the window is hidden; a rejection that still occurs
                // is swallowed by the catch below.
                if (!base.IsVisible && (flag != this.AllowsTransparency))
                {
                    this.AllowsTransparency = flag;
                }
            }
            catch (InvalidOperationException)
            {
            }
        }

        private bool IsButtonVisible(string id)
        {
            RibbonCommandItem item = RibbonUtil.FindItem(id, this.FrameButtons) as RibbonCommandItem;
            if (item == null)
            {
                return false;
            }
            return item.IsVisible;
        }

        /// <summary>
        /// Always reports true, even when no drag starts. If floating panels are locked, the drag
        /// is skipped unless Ctrl is held, and a frame whose panels are not a draggable collection
        /// never drags.
        /// </summary>
        protected override bool BeginDrag(Point startPt)
        {
            if (!RibbonUtil.IsControlKeyPressed && ((this.RibbonControl.LockMode & RibbonLockModes.LockFloatingPanels) == RibbonLockModes.LockFloatingPanels))
            {
                return true;
            }
            if (!(this.Panels is RibbonPanelDraggableCollection))
            {
                return true;
            }
            this.DoDragDrop(startPt);
            return true;
        }

        internal void DoDragDrop(Point startPt)
        {
            RibbonPanelDraggableCollection panels = this.Panels as RibbonPanelDraggableCollection;
            if (panels != null)
            {
                // The start position is saved so that a Copy result can put the frame back where
                // it was. A Move result closes the frame instead, and any other result leaves it
                // where it was dropped.
                Point point = new Point(base.Left, base.Top);
                // Set around the blocking call, so IsDragging reads true for the whole drag.
                this.mbDragging = true;
                DragDropEffects effects = DragDropManager.DoDragDrop(panels, null, startPt);
                this.mbDragging = false;
                if (effects == DragDropEffects.Copy)
                {
                    base.Left = point.X;
                    base.Top = point.Y;
                }
                else if (effects == DragDropEffects.Move)
                {
                    base.Close();
                }
            }
        }

        private void Initialize()
        {
            // Each button is cloned so that showing or hiding it through ShowButton affects only
            // this frame; items that are not ICloneable are left out.
            RibbonCommandItemCollection genericResourceStrict = ComponentManager.GetGenericResourceStrict("RibbonPanelFrameButtons") as RibbonCommandItemCollection;
            foreach (RibbonCommandItem item in genericResourceStrict)
            {
                ICloneable cloneable = item as ICloneable;
                if (cloneable != null)
                {
                    base.FrameButtons.Add((RibbonCommandItem) cloneable.Clone());
                }
            }
            this.mPanelTray.Panels.FloatingFrame = this;
            // mTab is still null at this point; the Tab setter updates the collection once a tab
            // is assigned.
            this.mPanelTray.Panels.Tab = this.Tab;
            this.mPanelTray.Panels.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Panels_CollectionChanged);
            base.Content = this.mPanelTray;
            // The frame's context menu follows the tray's, so whatever menu the tray exposes
            // appears on the whole window.
            Binding binding = new Binding("ContextMenu");
            binding.Source = this.mPanelTray;
            base.SetBinding(ContextMenuProperty, binding);
            base.Loaded += new RoutedEventHandler(this.RibbonPanelFrame_Loaded);
        }

        protected override void OnFrameButtonCommand(object parameter)
        {
            // Any parameter that is not a RibbonCommandItem throws, while an item with an
            // unrecognised Id is ignored.
            RibbonCommandItem item = parameter as RibbonCommandItem;
            if (item == null)
            {
                throw new InvalidOperationException("Command parameter must be RibbonCommandItem");
            }
            if (item.Id == kReturnToRibbonId)
            {
                this.ReturnToRibbon();
            }
            else if (item.Id == kToggleOrientationId)
            {
                this.ToggleOrientation();
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Alt+F4 is marked handled, so that shortcut cannot close the frame; other keys pass
            // through after the base handling.
            KeyGesture gesture = new KeyGesture(Key.F4, ModifierKeys.Alt);
            if (gesture.Matches(null, e))
            {
                e.Handled = true;
            }
        }

        private void Panels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.EnableOrDisableTransparency();
            // Re-evaluated on every change. For example, adding a panel that cannot toggle hides
            // the button, and removing that panel shows it again.
            this.IsToggleOrientationButtonVisible = this.CanToggleOrientation;
        }

        private void ReturnToRibbon()
        {
            // IsClosing is raised first. The panels are then copied into a separate collection, so
            // that clearing IsFloating, if it changes Panels, does not alter the collection being
            // enumerated.
            this.IsClosing = true;
            RibbonPanelCollection destination = new RibbonPanelCollection();
            RibbonUtil.CopyCollection(this.Panels, destination);
            foreach (RibbonPanel panel in destination)
            {
                panel.IsFloating = false;
            }
        }

        private void RibbonPanelFrame_Loaded(object sender, RoutedEventArgs e)
        {
            this.EnableOrDisableTransparency();
        }

        private void SaveFramePropertiesInPanels()
        {
            foreach (RibbonPanel panel in this.Panels)
            {
                // Every panel receives the same group, top-left location and orientation, so the
                // frame's layout is stored in the panels themselves.
                panel.FloatingGroup = this.FloatingGroup;
                panel.InitialFloatingLocation = new Point(base.Left, base.Top);
                panel.FloatingOrientation = this.Orientation;
            }
        }

        private void ShowButton(string id, bool show)
        {
            RibbonCommandItem item = RibbonUtil.FindItem(id, this.FrameButtons) as RibbonCommandItem;
            if (item != null)
            {
                item.IsVisible = show;
            }
        }

        private void ToggleOrientation()
        {
            // Flips between the two orientations, then writes the new orientation back into the
            // panels.
            this.mPanelTray.Orientation = (this.mPanelTray.Orientation == Orientation.Horizontal) ? Orientation.Vertical : Orientation.Horizontal;
            this.SaveFramePropertiesInPanels();
        }

        internal bool CanToggleOrientation
        {
            get
            {
                // Every panel must allow toggling; with no panels the result is true.
                bool flag = true;
                foreach (RibbonPanel panel in this.Panels)
                {
                    if (!panel.CanToggleOrientation)
                    {
                        flag = false;
                        break;
                    }
                }
                return flag;
            }
        }

        public RibbonControl RibbonControl
        {
            get
            {
                // Looked up on each read rather than cached.
                return RibbonControl.GetParentRibbonControl(this);
            }
        }

        internal bool IsClosing
        {
            get
            {
                return this.mbIsClosing;
            }
            set
            {
                this.mbIsClosing = value;
            }
        }

        internal bool IsDragging
        {
            get
            {
                return this.mbDragging;
            }
            set
            {
                this.mbDragging = value;
            }
        }

        private bool IsToggleOrientationButtonVisible
        {
            get
            {
                return this.IsButtonVisible(kToggleOrientationId);
            }
            set
            {
                this.ShowButton(kToggleOrientationId, value);
            }
        }

        internal bool IsReturnToRibbonButtonVisible
        {
            get
            {
                return this.IsButtonVisible(kReturnToRibbonId);
            }
            set
            {
                this.ShowButton(kReturnToRibbonId, value);
            }
        }

        internal int FloatingGroup
        {
            get
            {
                return this.mnFloatingGroup;
            }
            set
            {
                this.mnFloatingGroup = value;
            }
        }

        internal Orientation Orientation
        {
            get
            {
                // Delegates to the tray, which owns the actual layout.
                return this.mPanelTray.Orientation;
            }
            set
            {
                this.mPanelTray.Orientation = value;
            }
        }

        public RibbonPanelCollection Panels
        {
            get
            {
                return this.mPanelTray.Panels;
            }
        }

        public RibbonTab Tab
        {
            get
            {
                return this.mTab;
            }
            internal set
            {
                this.mTab = value;
                RibbonPanelDraggableCollection panels = this.Panels as RibbonPanelDraggableCollection;
                panels.Tab = this.mTab;
            }
        }

        ICommand ICommandTarget.CommandHandlerInternal
        {
            get
            {
                // A frame without its own handler uses the parent RibbonControl's handler, or null
                // when it has no parent ribbon.
                if (this.mCommandHandler == null)
                {
                    if ((this.RibbonControl == null) || (this.RibbonControl == null))
                    {
                        return null;
                    }
                    return ((ICommandTarget) this.RibbonControl).CommandHandlerInternal;
                }
                return this.mCommandHandler;
            }
        }

        void ICommandTarget.OnPreviewExecute(object param)
        {
            ComponentManager.OnPreviewExecute(param);
        }

        public ICommand CommandHandler
        {
            get
            {
                return this.mCommandHandler;
            }
            set
            {
                // Only a different reference is stored and announced, so assigning the same
                // handler raises no change notification.
                if (!ReferenceEquals(this.mCommandHandler, value))
                {
                    this.mCommandHandler = value;
                    this.NotifyPropertyChanged("CommandHandler");
                }
            }
        }
    }
}
