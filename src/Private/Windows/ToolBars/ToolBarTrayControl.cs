/*
 * Shows the toolbars of a ToolBarTraySource in one row: each ToolBarSource of the tray gets a
 * ToolBarControl, or a StatusBarControl in a status bar tray, laid out by a PriorityResizePanel.
 * When the tray resizes by priority each toolbar takes its source's ResizePriority; otherwise all
 * have priority 0 and share the width equally.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;

namespace Autodesk.Private.Windows.ToolBars
{
    /// <summary>
    /// Represents the toolbar tray element
    /// </summary>
    [PrivateUseOnly]
    public class ToolBarTrayControl : ItemsControl
    {
        /// <summary>
        /// Identifies the Source dependancy property
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ToolBarTraySource), typeof(ToolBarTrayControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, OnSourcePropertyChanged));

        static ToolBarTrayControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolBarTrayControl), new FrameworkPropertyMetadata(typeof(ToolBarTrayControl)));
            ItemsPanelProperty.OverrideMetadata(typeof(ToolBarTrayControl),
                new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(PriorityResizePanel)))));
        }

        public ToolBarTraySource Source
        {
            get { return (ToolBarTraySource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void OnSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolBarTrayControl tray = (ToolBarTrayControl)d;
            ToolBarTraySource oldSource = e.OldValue as ToolBarTraySource;
            ToolBarTraySource newSource = e.NewValue as ToolBarTraySource;

            if (oldSource != null)
                oldSource.PropertyChanged -= tray.OnSourceChanged;
            if (newSource != null)
                newSource.PropertyChanged += tray.OnSourceChanged;

            // The toolbars are made again, so a new tray kind gets its own toolbar control.
            tray.ItemsSource = null;
            tray.ItemsSource = newSource == null ? null : newSource.Items;
        }

        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "ResizeStyle")
                return;

            foreach (ToolBarSource source in Items)
            {
                UIElement container = ItemContainerGenerator.ContainerFromItem(source) as UIElement;
                if (container != null)
                    PriorityResizePanel.SetPriority(container, GetPriority(source));
            }
        }

        private int GetPriority(ToolBarSource source)
        {
            return Source != null && Source.ResizeStyle == ResizeStyle.ResizeByPriority ? source.ResizePriority : 0;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            if (Source != null && Source.TrayType == ToolBarTrayType.StatusBarTray)
                return new StatusBarControl();

            return new ToolBarControl();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            ToolBarControl toolBar = element as ToolBarControl;
            ToolBarSource source = item as ToolBarSource;
            if (toolBar != null && source != null)
            {
                toolBar.Source = source;
                PriorityResizePanel.SetPriority(toolBar, GetPriority(source));
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            ToolBarControl toolBar = element as ToolBarControl;
            if (toolBar != null)
                toolBar.ClearValue(ToolBarControl.SourceProperty);

            base.ClearContainerForItemOverride(element, item);
        }
    }

    /// <summary>
    /// Represents a toggle button in a toolbar template, such as the overflow button; key tips on
    /// it are placed like the other quick access toolbar key tips.
    /// </summary>
    [PrivateUseOnly]
    public class ToolBarToggleButton : ToggleButton
    {
    }

    /// <summary>
    /// Window styles of the child window that hosts a status bar tray.
    /// </summary>
    [System.Flags]
    internal enum WS : uint
    {
        WS_VISIBLE = 0x10000000,
        WS_CHILD = 0x40000000,
    }
}
