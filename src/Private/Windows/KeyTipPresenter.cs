/*
 * Links a key tip string to the element it is drawn over (PlacementTarget) and an optional element
 * to act on (ActivationTarget). Changes to IsActive, KeyTip, IsSuppressed and PlacementTarget all
 * pass through OnPropertyChanged into CheckSetIsKeyTipVisible, which sets IsKeyTipVisible. That in
 * turn adds a KeyTipAdorner to the target's adorner layer, greyed out when the target is disabled,
 * or removes it. IsActive also registers the presenter with the settings' KeyTipManager, and the
 * adorner is created lazily once a placement target exists. ActivateTargetElement performs the
 * chosen control's action and reports whether key tips should close.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.Windows;
using System.Windows.Documents;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.ComponentModel;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// The PropertyChanged event covers only the computed or visibility values, HasKeyTip and
    /// IsKeyTipVisible, for listeners that don't observe dependency properties.
    /// </summary>
    internal class KeyTipPresenter : FrameworkElement, INotifyPropertyChanged
    {
        /// <summary>
        /// Changing this property discards the current adorner and builds a new one over the new
        /// element (see OnPropertyChanged).
        /// </summary>
        internal static readonly DependencyProperty PlacementTargetProperty =
            DependencyProperty.Register(
            "PlacementTarget",
            typeof(UIElement),
            typeof(KeyTipPresenter),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Its callback moves the IsEnabledChanged subscription so the badge can grey out while it
        /// is shown.
        /// </summary>
        internal static readonly DependencyProperty ActivationTargetProperty =
            DependencyProperty.Register(
            "ActivationTarget",
            typeof(UIElement),
            typeof(KeyTipPresenter),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnActivationTargetChanged));

        /// <summary>
        /// Its callback registers or unregisters with KeyTipManager and clears IsSuppressed.
        /// </summary>
        internal static readonly DependencyProperty IsActiveProperty 
            = DependencyProperty.Register(
            "IsActive",
            typeof(bool),
            typeof(KeyTipPresenter),
            new FrameworkPropertyMetadata(
            false,  // default value
            FrameworkPropertyMetadataOptions.None,  // meta data
            OnIsActiveChanged), // property changed callback
            null);  // coerce value callback

        /// <summary>
        /// No callback is needed, because OnPropertyChanged re-evaluates visibility when this
        /// changes.
        /// </summary>
        internal static readonly DependencyProperty IsSuppressedProperty =
            DependencyProperty.Register(
            "IsSuppressed",
            typeof(bool),
            typeof(KeyTipPresenter),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null));

        internal static readonly DependencyProperty KeyTipProperty =
            DependencyProperty.Register("KeyTip", typeof(string), typeof(KeyTipPresenter),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(OnKeyTipChanged)));

        /// <summary>
        /// Setting this to true or false adds the adorner to the layer or removes it.
        /// </summary>
        internal static readonly DependencyProperty IsKeyTipVisibleProperty = DependencyProperty.Register("IsKeyTipVisible", typeof(bool), typeof(KeyTipPresenter), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, OnIsKeyTipVisibleChanged));

        /// <summary>
        /// Cached by the RibbonControl getter after the first successful lookup.
        /// </summary>
        private RibbonControl mRibbonControl;
        /// <summary>
        /// Stays null until a PlacementTarget exists.
        /// </summary>
        private KeyTipAdorner m_Adorner;

        public event PropertyChangedEventHandler PropertyChanged;

        public KeyTipPresenter()
            : base()
        {
        }

        /// <summary>
        /// Key Tip string such as "AB" for tooltip "C" for the RibbonButton.  Used to display the key tip visual,
        /// matched against for activation, and used to also uniquely identify the funtionality of the control.
        /// </summary>
        public string KeyTip
        {
            get { return (string)GetValue(KeyTipProperty); }
            set { SetValue(KeyTipProperty, value); }
        }

        /// <summary>
        /// A visibility property for digest systems such as DAF which will know if the key tips are being displaed.
        /// It is also internally used to know whether to process keyboard accelerator keys for key tip navigation.
        /// </summary>
        public bool IsKeyTipVisible
        {
            get { return (bool)GetValue(KeyTipPresenter.IsKeyTipVisibleProperty); }
            set { SetValue(IsKeyTipVisibleProperty, value); }
        }

        /// <summary>
        /// HasKeyTip to see if this element has a key tip or not.
        /// </summary>
        public bool HasKeyTip
        {
            // Any non-empty string counts here, including whitespace.
            get { return !string.IsNullOrEmpty(KeyTip); }
        }

        public UIElement PlacementTarget
        {
            get { return (UIElement)GetValue(KeyTipPresenter.PlacementTargetProperty); }
            set { SetValue(PlacementTargetProperty, value); }
        }

        /// <summary>
        /// Element to activate on selection of this key tip.  If not set, the PlacementTarget will be
        /// used.  This gives the Key Tip flexibility to be anywhere but activate some other specific control.
        /// </summary>
        public UIElement ActivationTarget
        {
            get { return (UIElement)GetValue(KeyTipPresenter.ActivationTargetProperty); }
            set { SetValue(ActivationTargetProperty, value); }
        }

        /// <summary>
        /// Whether the key tip presenter is being used or not.  It is the highest controlling mechanism for the visibility
        /// of key tips.  However if set to active it doesn't mean display will show, as key tips may be suppressed, etc.
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(KeyTipPresenter.IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        internal bool IsSuppressed
        {
            get { return (bool)GetValue(IsSuppressedProperty); }
            set { SetValue(IsSuppressedProperty, value); }
        }

        /// <summary>
        /// OnIsActiveChanged
        /// </summary>
        private static void OnIsActiveChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            KeyTipPresenter keyTipPresenter = obj as KeyTipPresenter;
            // These static callbacks are registered only for this type, so the cast always yields
            // a KeyTipPresenter.
            keyTipPresenter.OnIsActiveChanged(args);
        }

        /// <summary>
        /// OnKeyTipChanged
        /// </summary>
        private static void OnKeyTipChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            KeyTipPresenter keyTipPresenter = obj as KeyTipPresenter;
            keyTipPresenter.OnKeyTipChanged(args);
        }

        /// <summary>
        /// OnIsKeyTipVisibleChanged
        /// </summary>
        private static void OnIsKeyTipVisibleChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            KeyTipPresenter keyTipPresenter = obj as KeyTipPresenter;
            keyTipPresenter.OnIsKeyTipVisibleChanged(args);
        }

        private static void OnActivationTargetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            KeyTipPresenter keyTipPresenter = obj as KeyTipPresenter;
            keyTipPresenter.OnActivationTargetChanged(args);
        }

        private void OnActivationTargetChanged(DependencyPropertyChangedEventArgs args)
        {
            UIElement newTarget = args.NewValue as UIElement;
            UIElement oldTarget = args.OldValue as UIElement;

            // If the ActivationTarget changes, we need to know about when it disables since we 
            // need to update the drawn state.
            if (null != newTarget)
            {
                // Delegates compare equal when they share target and method, so the new delegate
                // instance removes the handler added earlier.
                newTarget.IsEnabledChanged += new DependencyPropertyChangedEventHandler(ActivationTarget_IsEnabledChanged);
            }
            if (null != oldTarget)
            {
                oldTarget.IsEnabledChanged -= new DependencyPropertyChangedEventHandler(ActivationTarget_IsEnabledChanged);
            }
        }

        private void ActivationTarget_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Changes made while the badge is hidden are ignored; the show path reads IsEnabled
            // again.
            if (this.IsKeyTipVisible)
            {
                UIElement uiElement = sender as UIElement;
                if (uiElement == null) return;
                UpdateKeyTipIsEnabled(uiElement.IsEnabled);

                // We need to remove/readd from adorner layer to get an update on its draw state
                AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(PlacementTarget);
                if (adornerLayer != null && KeyTipAdorner != null)
                {
                    adornerLayer.Remove(KeyTipAdorner);
                    adornerLayer.Add(KeyTipAdorner);
                }
            }
        }

        private void OnIsActiveChanged(DependencyPropertyChangedEventArgs args)
        {
            if ((bool)args.NewValue)
            {
                ComponentManager.Settings.KeyTipManager.AddActiveKeyTip(this);
            }
            else
            {
                ComponentManager.Settings.KeyTipManager.RemoveActiveKeyTip(this);
            }
            // Any change of activity lifts suppression. Because OnPropertyChanged calls base
            // first, this runs before the visibility check for IsActive.
            this.IsSuppressed = false;
        }

        private void OnKeyTipChanged(DependencyPropertyChangedEventArgs args)
        {
            // If no keytip yet, early in initialize, we'll initialize the adorner.
            if (KeyTipAdorner == null)
            {
                // If KeyTip is set before PlacementTarget, no adorner can be built yet, and
                // InitializeAdorner copies the text in later.
                InitializeAdorner();
            }
            if (KeyTipAdorner != null && !string.IsNullOrEmpty(KeyTip))
            {
                // Clearing KeyTip leaves the adorner's old text in place; the visibility check
                // hides it instead, because HasKeyTip is then false.
                KeyTipAdorner.KeyTip = KeyTip;
            }
            // HasKeyTip is computed rather than stored, so its change is announced here by hand.
            NotifyPropertyChanged("HasKeyTip");
        }

        internal KeyTipAdorner KeyTipAdorner
        {
            get
            {
                return m_Adorner;
            }
            set 
            {
                m_Adorner = value;
            }
        }

        /// <summary>
        /// OnIsKeyTipVisibleChanged, used to show/hide a key tip
        /// </summary>
        private void OnIsKeyTipVisibleChanged(DependencyPropertyChangedEventArgs args)
        {
            // Without a target there is no layer to show or hide in.
            if (PlacementTarget == null)
            {
                NotifyPropertyChanged("IsKeyTipVisible");
                return;
            }

            AdornerLayer layer = AdornerLayer.GetAdornerLayer(PlacementTarget);
            // The layer can disappear, for example when the target leaves the visual tree, so
            // removal goes through whatever layer is the adorner's parent.
            if (layer == null)
            {
                // We can remove if the adorner as adorner layer went away, but we can't
                // add if the layer has gone
                if (KeyTipAdorner != null)
                {
                    AdornerLayer currentLayer = KeyTipAdorner.Parent as AdornerLayer;
                    if (currentLayer != null)
                    {
                        currentLayer.Remove(KeyTipAdorner);
                    }
                }
                NotifyPropertyChanged("IsKeyTipVisible");
                return;
            }

            if (!((bool)args.NewValue))  // remove keytip
            {
                if (KeyTipAdorner != null)
                {
                    // Clearing the rotation lets the next show apply one that matches the dock at
                    // that time.
                    KeyTipAdorner.LayoutTransform = null;
                    layer.Remove(KeyTipAdorner);
                }
            }
            else // show keytip
            {
                // Greying follows the element that would be activated, falling back to the
                // placement target.
                UIElement drawCheck = (ActivationTarget != null ? ActivationTarget : PlacementTarget);
                if (KeyTipAdorner == null)
                {
                    InitializeAdorner();
                }
                // The enabled state is set before the adorner is added, so its first render uses
                // the right text brush.
                UpdateKeyTipIsEnabled(drawCheck != null ? drawCheck.IsEnabled : false);
                if (KeyTipAdorner != null)
                {
                    layer.Add(KeyTipAdorner);
                    // The rotation is applied after the adorner is added to the layer.
                    KeyTipAdorner.ApplyTransformToKeyTip();
                }
            }
            NotifyPropertyChanged("IsKeyTipVisible");
        }

        /// <summary>
        /// ActivateTargetElement
        /// </summary>
        public bool ActivateTargetElement()
        {
            // Returns false when the target is disabled, when its type has no action, or for tab
            // buttons. Returns true when the action should close key tips.
            UIElement target = (this.ActivationTarget != null ? this.ActivationTarget : this.PlacementTarget);
            if (target == null)
            {
                // Activating without any target is treated as a usage error.
                throw new InvalidOperationException("KeyTipPresenter.ActivationTarget or KeyTipPresenter.PlacementTarget must be non-null");
            }
            
            if (!target.IsEnabled)
            {
                return false;
            }
            else if (target is RibbonHwndHost)
            {
                // Set focus only - do not activate!
                NativeMethods.SetFocus(((RibbonHwndHost)target).Handle);
                return true;
            }
            else if (target.Focusable)
            {
                target.Focus();
            }
            else
            {
                target.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
            }
            ButtonBase button = target as ButtonBase;
            if (button != null)
            {
                // Buttons are pressed through RibbonUtil.ActivateButton.
                RibbonUtil.ActivateButton(button);
                return (target is RibbonTabButton) == false; // Activating a button should dismiss key tips EXCEPT FOR THE TABS
            }
            else if (target is ComboBox)
            {
                ActivateComboBox((ComboBox)target);
                return true;
            }
            else if (target is GalleryControl)
            {
                ActivateGalleryControl((GalleryControl)target);
                return true;
            }
            else if (target is TextBoxWithImage)
            {
                ActivateTextBox((TextBoxWithImage)target);
                return true;
            }
            else if (target is RibbonPanelControl)
            {
                RibbonPanelControl ribbonPanelControl = target as RibbonPanelControl;
                // A collapsed panel is opened by pressing its collapsed-panel toggle, and an
                // expanded one by opening its popup directly.
                if (ribbonPanelControl.IsCollapsedNow)
                {
                    ToggleButton toggleButton = ribbonPanelControl.CollapsedPanelButton;
                    RibbonUtil.ActivateButton(toggleButton);
                }
                else
                {
                    ribbonPanelControl.PanelPopup.IsOpen = true;
                }
                return true;
            }
            // Other types receive focus but report false, so key tips stay open.
            return false;
        }

        /// <summary>
        /// ActivateGalleryControl not an actual button, but we want the button to be secondary
        /// so open the gallery drop down
        /// </summary>
        private void ActivateGalleryControl(GalleryControl galleryControl)
        {
            if (galleryControl != null)
            {
                galleryControl.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// Regardless of editable or not, a combo box we want to drop down.
        /// </summary>
        private void ActivateComboBox(ComboBox comboBox)
        {
            if (comboBox != null)
            {
                // The automation peer is used to expand a non-editable combo box; an editable one
                // only gets focus, without dropping down.
                AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(comboBox);
                if (peer != null)
                {
                    if (comboBox.IsEditable)
                    {
                        comboBox.Focus();
                        return;
                    }

                    IExpandCollapseProvider provider = peer.GetPattern(PatternInterface.ExpandCollapse) as IExpandCollapseProvider;
                    if (provider != null)
                    {
                        provider.Expand();
                    }
                }
            }
        }

        /// <summary>
        /// Activates the TextBoxWithImage so select all text if it's a selecttextonfocus
        /// type field
        /// </summary>
        private void ActivateTextBox(TextBoxWithImage textBox)
        {
            // Focus but we will select all.
            textBox.Focus();
            // Selecting all text happens only for fields flagged SelectTextOnFocus; otherwise
            // focus alone is given.
            if (textBox != null && textBox.SelectTextOnFocus)
            {
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// RibbonControl retrieves elements parent RibbonControl by visual hierarchy look up.
        /// </summary>
        private RibbonControl RibbonControl
        {
            get
            {
                // A null lookup is not cached, so the next access tries again.
                if (mRibbonControl == null)
                {
                    mRibbonControl = RibbonControl.GetParentRibbonControl(this);
                }

                return mRibbonControl;
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected override void OnPropertyChanged(
            DependencyPropertyChangedEventArgs e)
        {
            // The base call runs first, which invokes the registered property-changed callbacks
            // before the visibility checks below.
            base.OnPropertyChanged(e);
            if (e.Property == IsActiveProperty && KeyTipAdorner != null)
            {
                CheckSetIsKeyTipVisible();
            }
            if (e.Property == PlacementTargetProperty)
            {
                // The presenter hides and drops the old adorner, builds one for the new target,
                // then decides visibility again.
                AdornerLayer oldLayer = (KeyTipAdorner != null ? KeyTipAdorner.Parent as AdornerLayer : null);
                if (oldLayer != null)
                {
                    oldLayer.Remove(KeyTipAdorner);
                }
                this.IsKeyTipVisible = false;
                this.KeyTipAdorner = null;
                InitializeAdorner();
                if (KeyTipAdorner != null)
                {
                    CheckSetIsKeyTipVisible();
                }
            }
            if (e.Property == KeyTipProperty && KeyTipAdorner != null)
            {
                CheckSetIsKeyTipVisible();
            }
            if (e.Property == IsSuppressedProperty && KeyTipAdorner != null)
            {
                CheckSetIsKeyTipVisible();
            }
        }

        private void InitializeAdorner()
        {
            // This does nothing if an adorner already exists or there is no target to adorn.
            if (this.KeyTipAdorner == null
                && PlacementTarget != null)
            {
                KeyTipAdorner = new KeyTipAdorner(PlacementTarget);
                if (this.HasKeyTip)
                {
                    KeyTipAdorner.KeyTip = this.KeyTip;
                }
            }
        }

        private void CheckSetIsKeyTipVisible()
        {
            // All three conditions must hold for the badge to show: active, non-empty text and not
            // suppressed.
            if (this.IsActive
                && this.HasKeyTip
                && !IsSuppressed)
            {
                this.IsKeyTipVisible = true;
            }
            else
            {
                this.IsKeyTipVisible = false;
            }
        }

        private void UpdateKeyTipIsEnabled(bool bIsEnabled)
        {
            // The presenter's own IsEnabled follows the target too, so listeners on the presenter
            // see the same state.
            this.IsEnabled = bIsEnabled;
            if (this.KeyTipAdorner != null)
            {
                this.KeyTipAdorner.DrawEnabled = bIsEnabled;
            }
        }
    }
}
