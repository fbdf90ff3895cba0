/*
 * A borderless, self-sizing WPF window that hosts floating ribbon panels and lets the user drag,
 * dock, close and reorient them. The constructor creates a draggable panel collection tied to this
 * frame, and each change to that collection updates FirstPanel and re-checks whether the window
 * may be transparent. Four routed commands are bound at class level, and each static handler casts
 * the sender back to the frame. The frame-level action then raises a matching Click event that
 * listeners can mark Handled to suppress the default behavior. Named template parts act as drag
 * handles that record the press point and start a panel drag on mouse move. ShowWindow installs a
 * one-shot CBT hook that swallows the next window activation on the UI thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Input;

namespace Autodesk.Windows
{
    public class RibbonPanelFrame : Window
    {
        /// <summary>
        /// Each Click event passes a fresh ClickEventArgs; a listener that sets Handled stops the
        /// frame's default close, dock, orientation or options behavior.
        /// </summary>
        public delegate void ClickEventHandler(object sender, ClickEventArgs e);
        public event ClickEventHandler ClickClose;
        public event ClickEventHandler ClickDock;
        public event ClickEventHandler ClickToggleOrientation;
        public event ClickEventHandler ClickOptions;

        /// <summary>
        /// Raised from OnPropertyChanged for every dependency property change on this window, after
        /// the base class has processed it.
        /// </summary>
        public delegate void PropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);
        public event PropertyChangedEventHandler PropertyChanged;

        // dependency properties
        public static readonly DependencyProperty FrameOrientationProperty;
        public static readonly DependencyProperty IdleOpacityProperty;
        public static readonly DependencyProperty ActiveOpacityProperty;
        /// <summary>
        /// Holds the live collection that the frame edits; Panels hands out read-only wrappers over
        /// it.
        /// </summary>
        internal static readonly DependencyProperty PanelsInternalProperty;
        /// <summary>
        /// Mirrors element 0 of PanelsInternal; the dock and orientation commands read its CanDock
        /// and CanToggleOrientation flags.
        /// </summary>
        internal static readonly DependencyProperty FirstPanelProperty;

        // commands
        public static readonly RoutedCommand CloseFrameCommand;
        /// <summary>
        /// The static properties and readonly fields expose the same command instances, so XAML and
        /// code can reference either.
        /// </summary>
        public static RoutedCommand                        CloseFrame                     { get { return CloseFrameCommand;            } }
        public static readonly RoutedCommand DockFrameCommand;
        public static RoutedCommand                        DockFrame                      { get { return DockFrameCommand;             } }
        public static readonly RoutedCommand ToggleOrientationCommand;
        public static RoutedCommand                        ToggleOrientation              { get { return ToggleOrientationCommand;     } }
        public static readonly RoutedCommand OptionsCommand;
        public static RoutedCommand                        Options                        { get { return OptionsCommand;               } }


        static RibbonPanelFrame()
        {
            // Makes the frame pick up the default style keyed on RibbonPanelFrame instead of
            // Window, which supplies the template with the named drag and context-menu parts.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonPanelFrame), new FrameworkPropertyMetadata(typeof(RibbonPanelFrame)));


            // The change callback fires only when the collection object itself is replaced; items
            // added or removed are handled by Panels_CollectionChanged instead.
            PanelsInternalProperty = DependencyProperty.Register("PanelsInternal", typeof(RibbonPanelDraggableCollection), typeof(RibbonPanelFrame), new FrameworkPropertyMetadata((RibbonPanelDraggableCollection)null,
                                                                  FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                  FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                  FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                  FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                  FrameworkPropertyMetadataOptions.Inherits, OnPanelsPropertyChanged));

            // Defaults to Vertical, the only orientation in which size and location changes
            // reposition panel popups.
            FrameOrientationProperty = DependencyProperty.Register("FrameOrientation", typeof(Orientation), typeof(RibbonPanelFrame), new FrameworkPropertyMetadata(Orientation.Vertical,
                                                                   FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                   FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                   FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                   FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                   FrameworkPropertyMetadataOptions.Inherits));

            IdleOpacityProperty = DependencyProperty.Register("IdleOpacity", typeof(Double), typeof(RibbonPanelFrame), new FrameworkPropertyMetadata(1.0,
                                                                FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                FrameworkPropertyMetadataOptions.Inherits));

            ActiveOpacityProperty = DependencyProperty.Register("ActiveOpacity", typeof(Double), typeof(RibbonPanelFrame), new FrameworkPropertyMetadata(1.0,
                                                                FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                FrameworkPropertyMetadataOptions.AffectsArrange |
                                                                FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                                FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                                FrameworkPropertyMetadataOptions.Inherits));


            FirstPanelProperty = DependencyProperty.Register("FirstPanel", typeof(RibbonPanel), typeof(RibbonPanelFrame), new FrameworkPropertyMetadata((RibbonPanel)null,
                                                              FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                              FrameworkPropertyMetadataOptions.AffectsArrange |
                                                              FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                                                              FrameworkPropertyMetadataOptions.AffectsParentArrange |
                                                              FrameworkPropertyMetadataOptions.Inherits));

            CloseFrameCommand = new RoutedCommand("CloseFrame", typeof(RibbonPanelFrame));
            // A class binding applies to every frame, so a command raised by a button inside the
            // template routes up to the window and arrives with the frame as sender.
            CommandManager.RegisterClassCommandBinding(typeof(RibbonPanelFrame), new CommandBinding(CloseFrameCommand, OnCloseFrameCommand));

            DockFrameCommand = new RoutedCommand("DockFrame", typeof(RibbonPanelFrame));
            CommandManager.RegisterClassCommandBinding(typeof(RibbonPanelFrame), new CommandBinding(DockFrameCommand, OnDockFrameCommand));

            ToggleOrientationCommand = new RoutedCommand("ToggleOrientation", typeof(RibbonPanelFrame));
            CommandManager.RegisterClassCommandBinding(typeof(RibbonPanelFrame), new CommandBinding(ToggleOrientationCommand, OnToggleOrientationCommand));

            OptionsCommand = new RoutedCommand("Options", typeof(RibbonPanelFrame));
            CommandManager.RegisterClassCommandBinding(typeof(RibbonPanelFrame), new CommandBinding(OptionsCommand, OnOptionsCommand));


        } // RibbonPanelFrame


        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // The PropertyChanged check guards against raising the event when no listener is
            // attached.
            if (PropertyChanged != null)
                PropertyChanged(this, e);


        } // OnPropertyChanged

        // routed commands
        static void OnCloseFrameCommand(object sender, ExecutedRoutedEventArgs args)
        {
            // The cast guards against a sender that is not a frame, in which case the command is
            // ignored; the other three command handlers follow the same pattern.
            RibbonPanelFrame myFrame = sender as RibbonPanelFrame;
            if (myFrame == null)
                return;

            myFrame.OnCloseFrame(args);

        } // OnCloseFrameCommand

        static void OnDockFrameCommand(object sender, ExecutedRoutedEventArgs args)
        {
            RibbonPanelFrame myFrame = sender as RibbonPanelFrame;
            if (myFrame == null)
                return;

            myFrame.OnDockFrame(args);

        } // OnDockFrameCommand

        static void OnToggleOrientationCommand(object sender, ExecutedRoutedEventArgs args)
        {
            RibbonPanelFrame myFrame = sender as RibbonPanelFrame;
            if (myFrame == null)
                return;

            myFrame.OnToggleOrientation(args);

        } // OnToggleOrientationCommand

        static void OnOptionsCommand(object sender, ExecutedRoutedEventArgs args)
        {
            RibbonPanelFrame myFrame = sender as RibbonPanelFrame;
            if (myFrame == null)
                return;

            myFrame.OnOptions(args);

        } // OnOptionsCommand

        static void OnPanelsPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Static metadata callbacks receive the owner as a DependencyObject, so it is cast
            // back to reach the instance method.
            RibbonPanelFrame myFrame = obj as RibbonPanelFrame;
            if (myFrame == null)
                return;

            myFrame.OnPanelsChanged(args);

        } // OnPanelsPropertyChanged


        /// <summary>
        /// (0,0) means no press is recorded, and the move handler starts a drag only when X or Y is
        /// positive. A press at (0,5) still counts, but a press exactly at the window's top-left
        /// corner cannot start a drag.
        /// </summary>
        private Point mLButtonDownPoint = new Point(0.0, 0.0);
        /// <summary>
        /// Zero when no hook is installed; ShowWindow checks it so hooks do not stack, and
        /// HookCallback resets it after unhooking.
        /// </summary>
        private IntPtr mHookHandle = IntPtr.Zero;

        public RibbonPanelFrame()
        {
            RibbonPanelDraggableCollection panels = new RibbonPanelDraggableCollection();
            panels.FloatingFrame = this;
            // mTab is still null inside the constructor, so the collection starts without a tab;
            // the Tab setter later pushes the real one.
            panels.Tab = this.Tab;
            // Subscribing before PanelsInternal is assigned ensures that every later add or remove
            // refreshes FirstPanel and transparency.
            panels.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Panels_CollectionChanged);
            PanelsInternal = panels;

            // The window follows the size of its panels and has no system chrome; the template
            // provides the border and the gripper.
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.None;

            Content = "";

            // Keeping the delegate in a field keeps it reachable for as long as native code may
            // call it; a delegate passed inline could be garbage-collected while the hook is still
            // installed.
            mHookFunction = HookCallback;

            Loaded += new RoutedEventHandler(RibbonPanelFrame_Loaded);
            SizeChanged += new SizeChangedEventHandler(RibbonPanelFrame_SizeChanged);
            LocationChanged += new EventHandler(RibbonPanelFrame_LocationChanged);

        } // ctor

        /// <summary>
        /// Popup positions of the panels depend on the window's screen position, but they are
        /// refreshed only in vertical orientation; the location handler below applies the same
        /// rule.
        /// </summary>
        void RibbonPanelFrame_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (FrameOrientation == Orientation.Vertical)
            {
                foreach (RibbonPanel panel in PanelsInternal)
                {
                    panel.UpdatePopupPositions();
                }
            }
        }

        void RibbonPanelFrame_LocationChanged(object sender, EventArgs e)
        {
            if (FrameOrientation == Orientation.Vertical)
            {
                foreach (RibbonPanel panel in PanelsInternal)
                {
                    panel.UpdatePopupPositions();
                }
            }
        }

        /// <summary>
        /// The hook covers only the current thread and uses no module handle. Installing it before
        /// the window becomes visible lets it catch and block the activation that follows, after
        /// which the callback removes it.
        /// </summary>
        internal void ShowWindow()
        {
            if (mHookHandle == IntPtr.Zero)
                mHookHandle = Win32.SetWindowsHookEx(Win32.HookType.WH_CBT, mHookFunction, IntPtr.Zero, Win32.GetCurrentThreadId());

            Visibility = Visibility.Visible;

        } // ShowWindow


        void InvokeOptionsMenu()
        {
            // Without the context-menu part in the template, the options command does nothing
            // visible unless a ClickOptions listener acts.
            if (mContextMenu != null)
            {
                RibbonPopupServices.Show(mContextMenu);
            }

        } // InvokeOptionsMenu

        void RibbonPanelFrame_Loaded(object sender, RoutedEventArgs e)
        {
            // Transparency is checked once the panels are in place, while the window can still
            // change AllowsTransparency.
            EnableOrDisableTransparency();

        } // RibbonPanelFrame_Loaded

        // internal stuff
        private RibbonTab mTab;
        public  RibbonTab  Tab                                  { get { return mTab;                                                                                 }
                                                                  internal set
                                                                  { 
                                                                      // The setter also pushes the tab into the panel
                                                                      // collection so the two stay in step.
                                                                      mTab = value; 

                                                                      RibbonPanelDraggableCollection panels = PanelsInternal as RibbonPanelDraggableCollection;
                                                                      panels.Tab = mTab;
                                                                  } 
                                                                }

        /// <summary>
        /// Null while the frame has no tab; the drag, context-menu and source-initialized paths
        /// check for this.
        /// </summary>
        public  RibbonControl RibbonControl                     { get { return mTab != null ? mTab.RibbonControl : null;                                             } }

        /// <summary>
        /// A new wrapper is built on every call; it reflects later changes to the live collection
        /// but cannot modify it.
        /// </summary>
        public  ReadOnlyCollection<RibbonPanel> Panels          { get { return new ReadOnlyCollection<RibbonPanel>(PanelsInternal);                                  } }

        internal RibbonPanel FirstPanel                         { get { return (RibbonPanel)this.GetValue(FirstPanelProperty);                                       }
                                                                  private set { this.SetValue(FirstPanelProperty, value);                                            }
                                                                }

        internal RibbonPanelCollection PanelsInternal           { get { return (RibbonPanelCollection)this.GetValue(PanelsInternalProperty);                         }
                                                                  private set { this.SetValue(PanelsInternalProperty, value);                                        }
                                                                }

        internal bool HasMultiplePanels                         { get { return (PanelsInternal.Count > 1);                                                           } }

        public  Orientation FrameOrientation                    { get { return (Orientation)this.GetValue(FrameOrientationProperty);                                 }
                                                                  set { this.SetValue(FrameOrientationProperty, value);                                              }
                                                                }

        internal double IdleOpacity                             { get { return (double)this.GetValue(IdleOpacityProperty);                                           }
                                                                  set { this.SetValue(IdleOpacityProperty, value);                                                   }
                                                                }

        internal double ActiveOpacity                           { get { return (double)this.GetValue(ActiveOpacityProperty);                                         }
                                                                  set { this.SetValue(ActiveOpacityProperty, value);                                                 }
                                                                }

        private int mnFloatingGroup;
        /// <summary>
        /// Stored on the frame and copied into each panel by SaveFramePropertiesInPanels, so the
        /// panel keeps its group when shown again.
        /// </summary>
        internal int FloatingGroup                              { get { return mnFloatingGroup;                                                                      }
                                                                  set { mnFloatingGroup = value;                                                                     }
                                                                }

        private ContextMenu mContextMenu;
        /// <summary>
        /// True only for the duration of the collection's DoDragDrop call made from DoDragDrop.
        /// </summary>
        private bool mbDragging;
        private Win32.HookProc mHookFunction;

        internal bool IsDragging                                { get { return mbDragging;                                                                           }
                                                                  set { mbDragging = value;                                                                          }
                                                                }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Either part may be missing from the template; AddDragSource ignores names it cannot
            // find.
            AddDragSource("mGripperPanelBorder");
            AddDragSource("mDraggablePanel");

            ControlTemplate template = Template;
            if (template == null)
                return;

            // Opening and closing of this menu are forwarded to the ribbon control by the two
            // handlers below.
            mContextMenu = template.FindName("PART_RibbonPanelFrameContextMenu", this) as ContextMenu;
            if (mContextMenu != null)
            {
                mContextMenu.Opened += new System.Windows.RoutedEventHandler(ContextMenu_Opened);
                mContextMenu.Closed += new System.Windows.RoutedEventHandler(ContextMenu_Closed);
            }

        } // OnApplyTemplate

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // With no ribbon control, or when the ribbon has a host window, the window style is
            // left as WPF created it.
            if (RibbonControl == null)
                return;

            if (RibbonControl.RibbonHostWindow == null)
            {
                const int GWL_STYLE = -16;
                // WS_POPUP is the top bit, above int.MaxValue, so unchecked is needed to store it
                // in an int; GWL_STYLE selects the style word for GetWindowLong and SetWindowLong.
                const int WS_POPUP = unchecked((int)0x80000000);

                // The HWND exists at this point because OnSourceInitialized runs after WPF creates
                // the native window.
                IntPtr handle = new WindowInteropHelper(this).Handle;

                // give the window the popup style
                int windowStyle = Win32.GetWindowLong(handle, GWL_STYLE);
                windowStyle |= WS_POPUP;
                Win32.SetWindowLong(handle, GWL_STYLE, windowStyle);
            }

        } // OnSourceInitialized

        /// <summary>
        /// Hosted Win32 or Windows Forms content cannot render in a WPF window that allows
        /// transparency, so a single panel whose source reports such an item turns transparency off
        /// for the whole frame.
        /// </summary>
        private void EnableOrDisableTransparency()
        {
            try
            {
                bool bEnableTransparency = true;

                foreach (RibbonPanel panel in PanelsInternal)
                {
                    if (panel.Source != null && panel.Source.HasHwndOrWinFormItem())
                    {
                        bEnableTransparency = false;
                        break;
                    }
                }

                // WPF only lets AllowsTransparency change before the window is shown and throws
                // InvalidOperationException afterwards. The value is therefore written only while
                // the window is invisible, and the catch below absorbs the case where the call
                // still fails.
                if (!IsVisible)
                {
                    if (bEnableTransparency != AllowsTransparency)
                        AllowsTransparency = bEnableTransparency;
                }
            }
            catch (InvalidOperationException) // this could happen when the frame is not shown
            {
            }

        } // EnableOrDisableTransparency

        void OnPanelsChanged(DependencyPropertyChangedEventArgs args)
        {
            // Skips the work when the same collection instance is assigned again.
            if (args.OldValue == args.NewValue)
                return;

            // update transparent state
            //
            EnableOrDisableTransparency();

        } // PanelsChanged

        void Panels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // FirstPanel is refreshed only while panels remain; after the last panel is removed,
            // it keeps the panel it held before.
            if (PanelsInternal.Count > 0)
            {
                FirstPanel = PanelsInternal[0];
            }

            EnableOrDisableTransparency();

        } // Panels_CollectionChanged

        void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The point is relative to the window and becomes the drag start passed to DoDragDrop.
            mLButtonDownPoint = e.GetPosition(this);

        } // DragSource_PreviewMouseLeftButtonDown

        void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the point on release stops a later move without a fresh press from starting
            // a drag.
            ResetLButtonDownPoint();

        } // DragSource_PreviewMouseLeftButtonUp

        void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            RibbonPanelDraggableCollection panels = PanelsInternal as RibbonPanelDraggableCollection;
            if (panels == null)
                return;

            // initiate the drag
            //
            if (e.LeftButton == MouseButtonState.Pressed && panels.IsDragging == false)
            {
                // The drag starts only when the left button is down, the collection is not already
                // dragging, and a press point was recorded.
                if (mLButtonDownPoint.X > 0 || mLButtonDownPoint.Y > 0)
                {
                    // When the ribbon's LockMode includes LockFloatingPanels, for example
                    // LockFloatingPanels combined with other flags, the mask test matches and the
                    // drag is refused unless Ctrl is held. Without a ribbon control, the lock is
                    // not checked at all.
                    if (RibbonControl != null && !RibbonUtil.IsControlKeyPressed)
                    {
                        // keep floating panels locked in place
                        if ((RibbonControl.LockMode & RibbonLockMode.LockFloatingPanels) == RibbonLockMode.LockFloatingPanels)
                            return;
                    }

                    DoDragDrop(mLButtonDownPoint, e);

                    // Resetting after the drag stops the same press from starting a second drag on
                    // the next mouse move.
                    ResetLButtonDownPoint();
                }
            }

        } // DragSource_PreviewMouseMove

        void ResetLButtonDownPoint()
        {
            mLButtonDownPoint.X = mLButtonDownPoint.Y = 0.0;

        } // ResetLButtonDownPoint


        internal void DoDragDrop(Point startPt, MouseEventArgs e)
        {
            // initiate the drag
            //
            RibbonPanelDraggableCollection panels = PanelsInternal as RibbonPanelDraggableCollection;
            if (panels == null)
                return;

            // The position is captured before the drag so it can be restored if the drop fails.
            Point originalLocation = new Point(Left, Top);

            mbDragging = true;
            // The call blocks until the drag ends; mbDragging brackets it so IsDragging reports
            // the drag while it runs.
            DragDropEffects result = panels.DoDragDrop(null, startPt, e);
            mbDragging = false;

            // didn't drop at a valid drop target
            if (result == DragDropEffects.Copy)
            {
                // just set back the original position,
                // WPF doesn't resize the window if it moves offscreen.
                Left = originalLocation.X;
                Top = originalLocation.Y;
            }

        } // DoDragDrop

        /// <summary>
        /// Each found element gets all three handlers: down records the point, move may start the
        /// drag, and up clears the point.
        /// </summary>
        void AddDragSource(string sName)
        {
            ControlTemplate template = Template;
            if (template == null)
                return;

            FrameworkElement drag = template.FindName(sName, this) as FrameworkElement;
            if (drag != null)
            {
                drag.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DragSource_PreviewMouseLeftButtonDown);
                drag.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(DragSource_PreviewMouseLeftButtonUp);
                drag.PreviewMouseMove += new MouseEventHandler(DragSource_PreviewMouseMove);
            }

        } // AddDragSource

        void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;
            if (menu != null && RibbonControl != null)
            {
                // PanelFrame is passed as the target and the remaining context arguments are null
                // because the menu belongs to the frame, not to a single panel or item.
                RibbonControl.FireContextMenuOpened(this, menu, RibbonContextMenuTarget.PanelFrame, null, null, null);
            }

        } // ContextMenu_Opened

        void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;
            if (menu != null && RibbonControl != null)
            {
                RibbonControl.FireContextMenuClosed(this, menu, RibbonContextMenuTarget.PanelFrame, null, null, null);
            }

        } // ContextMenu_Closed

        /// <summary>
        /// Returns true when the close was dealt with, either by a listener or by hiding the
        /// panels. It returns false for an empty frame or when the first panel is contextual.
        /// Alt+F4 uses this result as its Handled value.
        /// </summary>
        bool OnCloseFrameInternal()
        {
            if (this.Panels.Count < 1)
                return false;

            if (ClickClose != null)
            {
                ClickEventArgs eventArgs = new ClickEventArgs();
                ClickClose(this, eventArgs);

                if (eventArgs.Handled)
                    return true;
            }

            // Contextual panels are left visible; only the first panel is checked.
            if (this.Panels.Count > 0 && Panels[0].IsContextualPanel)
                return false;

            // this next operation changes the Panels collection,
            // it isn't critically important to call, it is just 
            // proper fascade cleanup
            //
            RibbonPanelCollection panels = new RibbonPanelCollection();
            // Hiding a panel removes it from PanelsInternal, so the loop runs over a copy to avoid
            // changing the collection it is enumerating.
            RibbonUtil.CopyCollection<RibbonPanel>(this.PanelsInternal, panels);
            foreach (RibbonPanel panel in panels)
            {
                panel.IsVisibleInTab = false;
            }

            return true;
        } // OnCloseFrameInternal

        protected override void OnPreviewKeyDown(KeyEventArgs args)
        {
            base.OnPreviewKeyDown(args);

            // this handles Alt-F4 on the window
            KeyGesture gestureF4 = new KeyGesture(Key.F4, ModifierKeys.Alt);
            // With a null target, Matches checks only the key and the modifiers of the event.
            if (gestureF4.Matches(null, args))
                args.Handled = OnCloseFrameInternal();

        } // OnPreviewKeyDown

        private void OnCloseFrame(ExecutedRoutedEventArgs args)
        {
            // The command path ignores the result, so a command close that is refused simply does
            // nothing.
            OnCloseFrameInternal();

        } // OnCloseFrame

        void OnDockFrame(ExecutedRoutedEventArgs args)
        {
            // With no FirstPanel, the CanDock check is skipped and docking proceeds.
            if (FirstPanel != null)
            {
                if (FirstPanel.CanDock == false)
                    return;
            }

            if (ClickDock != null)
            {
                ClickEventArgs eventArgs = new ClickEventArgs();
                ClickDock(this, eventArgs);

                if (eventArgs.Handled)
                    return;
            }

            // this next operation changes the Panels collection,
            // it isn't critically important to call, it is just 
            // proper fascade cleanup
            //
            RibbonPanelCollection panels = new RibbonPanelCollection();
            RibbonUtil.CopyCollection<RibbonPanel>(this.PanelsInternal, panels);
            foreach (RibbonPanel panel in panels)
            {
                // A panel that is both pinned and expanded is collapsed before it leaves floating
                // mode.
                if (panel.IsExpanded && panel.IsPinned)
                    panel.IsExpanded = false;

                panel.IsFloating = false;
            }

        } // OnDockFrame

        void OnToggleOrientation(ExecutedRoutedEventArgs args)
        {
            // As with docking, an empty frame skips the capability check.
            if (FirstPanel != null)
            {
                if (FirstPanel.CanToggleOrientation == false)
                    return;
            }

            if (ClickToggleOrientation != null)
            {
                ClickEventArgs eventArgs = new ClickEventArgs();
                ClickToggleOrientation(this, eventArgs);

                if (eventArgs.Handled)
                    return;
            }

            // Flips between the two values, for example Horizontal to Vertical; a listener that
            // sets Handled prevents the flip.
            FrameOrientation = FrameOrientation == Orientation.Horizontal ? Orientation.Vertical : Orientation.Horizontal;

            // update floating properties, so they persist when reshowing
            // 
            SaveFramePropertiesInPanels();

        } // OnToggleOrientation

        void SaveFramePropertiesInPanels()
        {
            // Each panel records the group, the window's current Left and Top, and the
            // orientation, so reopening the panel restores the frame as it is now.
            foreach (RibbonPanel panel in this.PanelsInternal)
            {
                panel.FloatingGroup = FloatingGroup;
                panel.InitialFloatingLocation = new Point(Left, Top);
                panel.FloatingOrientation = FrameOrientation;
            }

        } // SaveFramePropertiesInPanels

        void OnOptions(ExecutedRoutedEventArgs args)
        {
            // The built-in menu opens only if no ClickOptions listener sets Handled.
            if (ClickOptions != null)
            {
                ClickEventArgs eventArgs = new ClickEventArgs();
                ClickOptions(this, eventArgs);

                if (eventArgs.Handled)
                    return;
            }

            InvokeOptionsMenu();

        } // OnOptions

        int HookCallback(int code, IntPtr wParam, ref Win32.KBDLLHOOKSTRUCT lParam)
        {
            switch (code)
            {
                // unregister the hook on the first activation and block that activation
                case (int)Win32.HCBT.HCBT_ACTIVATE:
                    // The hook removes itself inside its own callback, so only one activation is
                    // blocked, and the zero handle lets ShowWindow install a new hook next time.
                    Win32.UnhookWindowsHookEx(mHookHandle);
                    mHookHandle = IntPtr.Zero;
                    // For a CBT hook, a nonzero return on HCBT_ACTIVATE prevents the activation.
                    return 1;
                default:
                    break;
            }

            // All other CBT codes pass through to the next hook unchanged.
            return Win32.CallNextHookEx(IntPtr.Zero, code, wParam, ref lParam);
        }

    } // RibbonPanelFrame


    /// <summary>
    /// A typed collection of frames with no behavior beyond its base class.
    /// </summary>
    public class RibbonPanelFrameCollection : RibbonObservableCollection<RibbonPanelFrame>
    {
        public RibbonPanelFrameCollection()
        {
        } // RibbonPanelFrameCollection

    } // RibbonPanelFrameCollection
} // namespace Autodesk.Windows
