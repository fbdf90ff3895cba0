/*
 * Holds the state a panel's title bar template draws from: the title text, whether the pin button
 * and dialog launcher show, and the checked and enabled state of a toggle button. Each value lives
 * in a dependency property with no logic attached, so bindings and styles drive everything. The
 * metadata flags decide how much layout each change triggers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Autodesk.Windows;
using Autodesk.Private.Windows;
namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Panel title bar - internal use
    /// </summary>
    #region Internal Panel title bar
    internal class PanelTitleBar : ContentControl, INotifyPropertyChanged
    {
        #region Notify property changed event callback
        /// <summary>
        /// Raised only through NotifyPropertyChanged; the dependency properties below report
        /// changes through WPF's property system instead.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Panel title bar control
        /// </summary>
        public PanelTitleBar()
        {
        }

        #region Public properties - Title
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        /// <summary>
        /// Defaults to null. AffectsParentMeasure makes a new title invalidate the parent's
        /// measure, so the container lays out again for the new text width.
        /// </summary>
        internal static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(String), typeof(PanelTitleBar),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
        /// <summary>
        /// Returns the same value as the Title getter, read straight from the dependency property.
        /// </summary>
        internal string GetTitle()
        {
            return (string)GetValue(TitleProperty);
        }
        #endregion

        #region Public Properties - IsKeyTipActive
        /// <summary>
        /// Gets or sets whether or not the item's key tip is active.
        /// </summary>
        public bool IsItemKeyTipActive
        {
            // The key tip flag is stored on this element through RibbonItemStyle's static
            // accessors, not in a property of its own.
            get { return RibbonItemStyle.GetIsItemKeyTipActive(this); }
            set { RibbonItemStyle.SetIsItemKeyTipActive(this, value); }
        }
        #endregion

        #region Pin button visibility
        /// <summary>
        /// Gets or sets the visibility of the pin button
        /// </summary>
        internal Visibility PinButtonVisibility
        {
            // Collapsed by default. AffectsMeasure remeasures this title bar itself when the pin
            // button is shown or hidden, while a Title change goes to the parent.
            get { return (Visibility)GetValue(PinButtonVisibilityProperty); }
            set { SetValue(PinButtonVisibilityProperty, value); }
        }
        /// <summary>
        /// Get or sets the visibility of the pin button
        /// </summary>
        internal static readonly DependencyProperty PinButtonVisibilityProperty =
            DependencyProperty.Register(
            "PinButtonVisibility",
            typeof(Visibility),
            typeof(PanelTitleBar),
            new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.AffectsMeasure));
        #endregion

        #region Public Properties - DialogLauncherVisibility
        /// <summary>
        /// Gets or sets the visibility of the dialog launcher button
        /// </summary>
        internal Visibility DialogLauncherVisibility
        {
            // Also collapsed by default, but registered with no layout flags, so a change does not
            // invalidate measure or arrange through its metadata.
            get { return (Visibility)GetValue(DialogLauncherVisibilityProperty); }
            set { SetValue(DialogLauncherVisibilityProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DialogLauncherVisibility"/> property.
        /// </summary>
        internal static readonly DependencyProperty DialogLauncherVisibilityProperty = DependencyProperty.Register(
            "DialogLauncherVisibility",
            typeof(Visibility),
            typeof(PanelTitleBar),
            new FrameworkPropertyMetadata(Visibility.Collapsed, FrameworkPropertyMetadataOptions.None));
        #endregion

        #region IsChecked property (to drive toggle button)
        internal bool IsChecked
        {
            // Defaults to false; it is a plain value for the template's toggle button to bind to
            // and has no layout effect.
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        internal static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(
            "IsChecked",
            typeof(bool),
            typeof(PanelTitleBar),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));
        #endregion

        #region IsToggleButtonEnabled property (to disable toggle button)
        internal bool IsToggleButtonEnabled
        {
            // Defaults to true, so the toggle button stays enabled until this is set to false.
            get { return (bool)GetValue(IsToggleButtonEnabledProperty); }
            set { SetValue(IsToggleButtonEnabledProperty, value); }
        }
        internal static readonly DependencyProperty IsToggleButtonEnabledProperty =
            DependencyProperty.Register(
            "IsToggleButtonEnabled",
            typeof(bool),
            typeof(PanelTitleBar),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));
        #endregion

        #region Private Members
        private void NotifyPropertyChanged(string propertyName)
        {
            // Checks for subscribers first, because invoking a null delegate would throw
            // NullReferenceException.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
    #endregion//Internal Panel title Bar
}
