/*
 * Draws one keyboard shortcut badge, a shadowed rounded rectangle with centred text, in the
 * adorner layer over a single target element. Setting KeyTip builds the FormattedText and the
 * badge size. Every render then recomputes the position: CalculateKeyTipLocation starts at the
 * lower middle of the target, undoes any rotation for tabs and dialog launchers, and then
 * AdjustKeyTipLocation chooses a placement by target kind. Only the toolbar and plain ribbon item
 * placements are then clamped to the adorner layer. Colours, padding and shadow come from
 * ComponentManager.Resources, and ApplyTransformToKeyTip rotates the badge to suit how the ribbon
 * is docked.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using Autodesk.Windows;
using System.Windows.Media.Effects;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Adorner that renders a single key tip. Its owner sets KeyTip and DrawEnabled, adds it to an
    /// adorner layer and then calls ApplyTransformToKeyTip.
    /// </summary>
    internal class KeyTipAdorner : System.Windows.Documents.Adorner
    {
        // constants
        private static readonly int kKeyTipHeight = (int)ComponentManager.Resources["KeyTipHeight"];
        /// <summary>
        /// These are read once when the type initializes, and each resource must be a boxed int for
        /// the unboxing cast to succeed.
        /// </summary>
        private static readonly int kFontSize = (int)ComponentManager.Resources["KeyTipFontSize"];
        private static readonly int kMinQATGapFromTopOfTarget = (int)ComponentManager.Resources["KeyTipMinQATGapFromTopOfTarget"];
        private static readonly int kMinQATGapFromLeftOfTarget = (int)ComponentManager.Resources["KeyTipMinQATGapFromLeftOfTarget"];
        private static readonly int kKeyTipRibbonItemLeftMargin = (int)ComponentManager.Resources["KeyTipRibbonItemLeftMargin"];

        /// <summary>
        /// While this is null or empty, OnRender draws nothing and CreateAdornerContent keeps the
        /// previous text and size.
        /// </summary>
        private string mKeytip;  // preferably three letters or numbers
        /// <summary>
        /// Top-left corner of the text, set last in CalculateKeyTipLocation so the text sits
        /// centred inside mKeyTipRect.
        /// </summary>
        private Point mTextLocation;
        /// <summary>
        /// Badge rectangle in the adorned element's coordinates; CreateAdornerContent sets its size
        /// and the location methods set its X and Y.
        /// </summary>
        private Rect mKeyTipRect;
        /// <summary>
        /// Built only from a non-empty mKeytip, with its brush chosen from DrawEnabled at build
        /// time; its Width and Height drive the badge width and the text centring.
        /// </summary>
        private FormattedText mText;

        /// <summary>
        /// Per-instance border pen built from the shared border brush.
        /// </summary>
        private Pen mRenderPen;  // outline
        private Typeface mTypeface;
        /// <summary>
        /// These styling fields are static, so every new adorner reassigns them from the resources
        /// and all instances draw with the values loaded last.
        /// </summary>
        private static Thickness mPadding;
        private static SolidColorBrush mKeyTipBackgroundBrush;
        private static SolidColorBrush mKeyTipBorderBrush;
        private static SolidColorBrush mKeyTipTextBrush;
        private static SolidColorBrush mKeyTipDisabledTextBrush;
        private static DropShadowBitmapEffect mKeyTipShadowEffect;

        /// <summary>
        /// Chooses the normal or the disabled text brush each time the text is built.
        /// </summary>
        private bool mbDrawEnabled = true;

        public KeyTipAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            // Styling has to be loaded before KeyTip is set, because CreateAdornerContent reads
            // the typeface and brushes.
            InitializeKeyTipStyle();
        }

        private void InitializeKeyTipStyle()
        {
            mTypeface = new Typeface(SystemFonts.MessageFontFamily, SystemFonts.MessageFontStyle, SystemFonts.MessageFontWeight, FontStretches.Normal);
            mKeyTipBackgroundBrush = (SolidColorBrush)ComponentManager.Resources["KeyTipBackgroundBrush"];
            mKeyTipBorderBrush = (SolidColorBrush)ComponentManager.Resources["KeyTipBorderBrush"];
            mKeyTipTextBrush = (SolidColorBrush)ComponentManager.Resources["KeyTipTextBrush"];
            mKeyTipDisabledTextBrush = (SolidColorBrush)ComponentManager.Resources["KeyTipTextDisabledBrush"];
            // Disabled badges differ from enabled ones only by this text brush and its opacity;
            // the background and border stay the same.
            mKeyTipDisabledTextBrush.Opacity = (double)ComponentManager.Resources["KeyTipDisabledOpacity"];
            mRenderPen = new Pen(mKeyTipBorderBrush, 1.0);
            int padding = (int)ComponentManager.Resources["KeyTipPadding"];
            // The padding is uniform, but only its Left and Right sides add to the badge width;
            // the height stays fixed at kKeyTipHeight.
            mPadding = new Thickness(padding, padding, padding, padding);
            // Several placement methods use the shadow depth of this effect to offset or clamp the
            // badge.
            mKeyTipShadowEffect = (DropShadowBitmapEffect)ComponentManager.Resources["KeyTipShadowBitmapEffect"];
        }

        /// <summary>
        /// Create our key tip by creating content and determining location, size.
        /// </summary>
        private bool CreateKeyTip()
        {
            // The content must be built first, because the location code reads mKeyTipRect's size
            // and mText's size.
            CreateAdornerContent();  // creates FormattedText; determines key tip's size
            return CalculateKeyTipLocation();  // determines key tip's X and Y
        }

        /// <summary>
        /// Creates adorner's content: text locaton, key tip rect.
        /// </summary>
        private void CreateAdornerContent()
        {
            if (!string.IsNullOrEmpty(mKeytip))
            {
                mText = new FormattedText(
                    mKeytip,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    mTypeface,
                    kFontSize,
                    DrawEnabled ? (Brush)mKeyTipTextBrush : (Brush)mKeyTipDisabledTextBrush);
                // Only the width follows the text. For example, text 14 wide with padding 2 gives
                // a width of 14 + 2 + 2 = 18 and a height of kKeyTipHeight.
                mKeyTipRect = new Rect(0, 0, mText.Width + mPadding.Left + mPadding.Right, kKeyTipHeight);
            }
        }

        /// <summary>
        /// Calculate location where we need to draw the key tip.
        /// </summary>
        /// <returns>Returns whether or not we can create a valid key tip.</returns>
        internal bool CalculateKeyTipLocation()
        {
            // Returning false makes OnRender skip drawing entirely.
            FrameworkElement frameworkElement = AdornedElement as FrameworkElement;
            if (frameworkElement == null)
            {
                // Can't do anything for non-FrameworkElements!
                return false;
            }

            // Normally, the keytip should be drawn on the lower-middle of its target.
            mKeyTipRect.X = frameworkElement.ActualWidth / 2.0 - mKeyTipRect.Width / 2.0;
            // The bottom edge sits one unit above the element's bottom. For example, a 60x22
            // element and an 18x16 badge give X = 30 - 9 = 21 and Y = 22 - 16 - 1 = 5.
            mKeyTipRect.Y = frameworkElement.ActualHeight - mKeyTipRect.Height - 1;

            // Check if we need to do any special case handling for transformations.
            if (LayoutTransform != null && LayoutTransform != Transform.Identity)
            {
                // Only tab buttons and dialog launchers get the inverse rotation; other targets
                // keep the unrotated default before the placement adjustment.
                if (AdornedElement is RibbonTabButton || AdornedElement is DialogLauncherButton)
                {
                    RotateTransform rotateTransform = LayoutTransform as RotateTransform;
                    if (rotateTransform != null)
                    {
                        // If the adorned element has been transformed, we're going to undo that transformation
                        //   locally for X and Y,  but leave it in the RenderTransform so that it will still
                        //   appear transformed.
                        RotateTransform rotateLocal = new RotateTransform(-rotateTransform.Angle);
                        // The point is rotated by the opposite angle. For example, a 90 degree
                        // LayoutTransform means rotating (21, 5) by -90, which gives (5, -21).
                        Point rotatedPoint = rotateLocal.Transform(new Point(mKeyTipRect.X, mKeyTipRect.Y));
                        mKeyTipRect.X = rotatedPoint.X;
                        mKeyTipRect.Y = rotatedPoint.Y;
                    }
                }
            }

            // This runs after the default and the inverse rotation, so each placement method can
            // overwrite X or Y or offset the value it inherits.
            AdjustKeyTipLocation();

            // Set the text location last, now that we've calculated the keyTipRect
            mTextLocation = new Point(mKeyTipRect.X + mKeyTipRect.Width / 2.0 - mText.Width / 2.0,
                mKeyTipRect.Y + mKeyTipRect.Height / 2.0 - mText.Height / 2.0);

            // Past the FrameworkElement check this always succeeds, so the badge is drawn whenever
            // it has text.
            return true;
        }

        /// <summary>
        /// Sets LayoutTransform from the target type, whether its panel floats, and the ribbon
        /// dock. When no case matches, the current transform is left alone, and the presenter
        /// clears it on hide so each show starts fresh.
        /// </summary>
        public void ApplyTransformToKeyTip()
        {
            if (ComponentManager.Ribbon != null)
            {
                if (AdornedElement is DialogLauncherButton)
                {
                    // A floating panel takes precedence over the ribbon dock for dialog launchers
                    // and always uses a 90 degree rotation.
                    RibbonPanelControl ctrl = RibbonUtil.GetAncestor(AdornedElement, typeof(RibbonPanelControl)) as RibbonPanelControl;
                    if (ctrl != null
                        && ctrl.Panel != null
                        && ctrl.Panel.IsFloating)
                    {
                        LayoutTransform = new RotateTransform(90);
                    }
                    else if (ComponentManager.Ribbon.Dock == Autodesk.Internal.Windows.RibbonDock.Right)
                    {
                        LayoutTransform = new RotateTransform(-90);
                    }
                    else if (ComponentManager.Ribbon.Dock == Autodesk.Internal.Windows.RibbonDock.Left
                        || ComponentManager.Ribbon.Dock == Autodesk.Internal.Windows.RibbonDock.Floating)
                    {
                        LayoutTransform = new RotateTransform(90);
                    }
                }
                else if (AdornedElement is RibbonTabButton)
                {
                    // rotate the key tip over
                    switch (ComponentManager.Ribbon.Dock)
                    {
                        // With top docking the tab badge keeps its current, normally cleared,
                        // transform.
                        case Autodesk.Internal.Windows.RibbonDock.Top:
                            break;

                        case Autodesk.Internal.Windows.RibbonDock.Left:
                        case Autodesk.Internal.Windows.RibbonDock.Right:
                        case Autodesk.Internal.Windows.RibbonDock.Floating:
                            LayoutTransform = new RotateTransform(-90);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the key tip location around so that it is no longer drawn
        /// on top of its target.
        /// </summary>
        private void AdjustKeyTipLocation()
        {
            // The order of checks matters: the three type checks come before the DataContext test,
            // which casts AdornedElement directly to FrameworkElement.
            if (AdornedElement == null)
            {
                return;
            }

            if (AdornedElement is RibbonTabButton)
            {
                AdjustTabKeyTipLocation();
                return;
            }
            
            if (AdornedElement is PanelTitleBar)
            {
                AdjustPanelTitleBarKeyTipLocation();
                return;
            }

            if (AdornedElement is DialogLauncherButton)
            {
                AdjustDialogLauncherButtonKeyTipLocation();
                return;
            }
       
            // Special handling for legacy controls which have no context or display information in them.
            if (((FrameworkElement)AdornedElement).DataContext is RibbonHwnd
                || ((FrameworkElement)AdornedElement).DataContext is RibbonForm)
            {
                AdjustLegacyControlsKeyTipLocation();
                return;
            }

            FrameworkElement adornedElement = AdornedElement as FrameworkElement;
            if (adornedElement != null)
            {
                FrameworkElement hostControl = RibbonItemStyle.GetHostControl(adornedElement);
                // Because && binds tighter than ||, a ToolBarToggleButton takes the toolbar path
                // whatever its host control is.
                if (hostControl != null
                    && hostControl is Autodesk.Private.Windows.ToolBars.ToolBarControl
                    || AdornedElement is Autodesk.Private.Windows.ToolBars.ToolBarToggleButton)
                {
                    AdjustQATKeyTipLocation();
                    return;
                }
                else
                {
                    // Unlike the tab, title bar, launcher and legacy paths, this path and the
                    // toolbar path clamp the badge to the adorner layer bounds.
                    AdjustRibbonItemKeyTipLocation();
                }
            }
        }

        /// <summary>
        /// Moves tab key tip down, because with glass off, the backing isn't high enough for the text to be fully visible
        /// </summary>
        private void AdjustTabKeyTipLocation()
        {
            RibbonTabButton tabButton = AdornedElement as RibbonTabButton;
            if (tabButton != null)
            {
                RibbonControl ribbonStub = ComponentManager.Ribbon;
                // The move applies only to a full, top-docked ribbon whose panel bar is not
                // hidden; otherwise the tab keeps the default lower-middle position.
                if (ribbonStub != null
                    && !ribbonStub.IsTruncated  // ribbon isn't truncated
                    && ribbonStub.Dock == Autodesk.Internal.Windows.RibbonDock.Top
                    && ribbonStub.AutoHideMode != Autodesk.Internal.Windows.RibbonAutoHideMode.HidePanelBar)
                {
                    // For example, a tab 30 high with font size 12 gives Y = 15 + 6 = 21, just
                    // below the centred label.
                    mKeyTipRect.Y = tabButton.ActualHeight / 2.0 + tabButton.FontSize / 2.0;
                }
            }
        }

        /// <summary>
        /// Moves Panel Title Ba key tip down by offsetting shadow
        /// </summary>
        private void AdjustPanelTitleBarKeyTipLocation()
        {
            PanelTitleBar panelTitleBar = AdornedElement as PanelTitleBar;
            RibbonControl ribbonStub = ComponentManager.Ribbon;
            if (panelTitleBar != null && ribbonStub != null)
            {
                // When the ribbon is not docked at the top, the badge is centred vertically on the
                // title bar and pushed to the side away from the ribbon content.
                if (ribbonStub.Dock != Autodesk.Internal.Windows.RibbonDock.Top)
                {
                    mKeyTipRect.Y = panelTitleBar.ActualHeight / 2.0 - mKeyTipRect.Height / 2.0;
                    if (ribbonStub.Dock == Autodesk.Internal.Windows.RibbonDock.Left ||
                        ribbonStub.Dock == Autodesk.Internal.Windows.RibbonDock.Floating)
                    {
                        // The badge sits flush right, 3 units in from the right edge.
                        mKeyTipRect.X = panelTitleBar.ActualWidth - mKeyTipRect.Width - 3;
                    }
                    if (ribbonStub.Dock == Autodesk.Internal.Windows.RibbonDock.Right)
                    {
                        // With right docking the badge sits at the left edge instead.
                        mKeyTipRect.X = 1;
                    }
                }
                else
                {
                    // apply shadow offset
                    mKeyTipRect.Y -= mKeyTipShadowEffect.ShadowDepth;
                }
            }
        }

        /// <summary>
        /// Moves the key tip down because the visual is at the top of the ribbon
        /// where the mouse tip can obscure the key tip.
        /// </summary>
        private void AdjustDialogLauncherButtonKeyTipLocation()
        {
            DialogLauncherButton dialogLauncherButton = AdornedElement as DialogLauncherButton;
            if (dialogLauncherButton != null)
            {
                // A floating panel is checked first, and only Y moves, to the launcher's half
                // height; X keeps the default value.
                RibbonPanelControl ctrl = RibbonUtil.GetAncestor(AdornedElement, typeof(RibbonPanelControl)) as RibbonPanelControl;
                if (ctrl != null
                    && ctrl.Panel != null
                    && ctrl.Panel.IsFloating)
                {
                    mKeyTipRect.Y = dialogLauncherButton.ActualHeight / 2.0;
                    return;
                }

                RibbonControl ribbonStub = ComponentManager.Ribbon;
                if (ribbonStub != null && ribbonStub.Dock == Autodesk.Internal.Windows.RibbonDock.Right)
                {
                    // With right docking the badge is shifted right by half its width and up by
                    // half the button height, so it sits above the button.
                    mKeyTipRect.X = mKeyTipRect.Width / 2.0;
                    mKeyTipRect.Y = - dialogLauncherButton.ActualHeight / 2.0;
                }
                else if (ribbonStub != null && ribbonStub.Dock == Autodesk.Internal.Windows.RibbonDock.Top)
                {
                    // For example, an 18-wide badge on a 12-wide button gives X = -(9 + 6) = -15,
                    // so the badge ends left of the button.
                    mKeyTipRect.X = -(mKeyTipRect.Width / 2.0 + dialogLauncherButton.ActualWidth / 2.0);
                    mKeyTipRect.Y -= mKeyTipShadowEffect.ShadowDepth;
                }
                else if (ribbonStub != null
                    && (ribbonStub.Dock == Autodesk.Internal.Windows.RibbonDock.Left
                        || ribbonStub.Dock == Autodesk.Internal.Windows.RibbonDock.Floating))
                {
                    // Docked to the left so we need to put the task on the left.
                    mKeyTipRect.X = -(mKeyTipRect.Width / 4);
                    // The badge overlaps the left edge by a quarter of its width and starts at the
                    // button's vertical middle.
                    mKeyTipRect.Y = dialogLauncherButton.ActualHeight / 2;
                }
            }
        }

        /// <summary>
        /// AdjustRibbonItemKeyTipLocation, ensures key tip is on a ribbon item.
        /// This is defaulted from the lower-middle location.  It can move the key tip
        /// on top of its target as a fall back, or over to the left.
        /// </summary>
        private void AdjustRibbonItemKeyTipLocation()
        {
            FrameworkElement frameworkElement = AdornedElement as FrameworkElement;
            if (frameworkElement != null)
            {
                // The choice depends on the element's height. With a badge 16 high, an element 40
                // high (more than 32) keeps the centred bottom position, raised by twice the
                // shadow depth, while an element 24 high gets the left margin and Y = 12.
                if (frameworkElement.ActualHeight > (mKeyTipRect.Height * 2.0))
                {
                    // Put it on top
                    mKeyTipRect.X = frameworkElement.ActualWidth / 2.0 - mKeyTipRect.Width / 2.0;
                    mKeyTipRect.Y = frameworkElement.ActualHeight - mKeyTipRect.Height - mKeyTipShadowEffect.ShadowDepth * 2;
                }
                else
                {
                    // Put it at the left
                    mKeyTipRect.X = kKeyTipRibbonItemLeftMargin;
                    mKeyTipRect.Y = frameworkElement.ActualHeight / 2.0;
                }
                // A split application menu item can carry a separate SplitKeyTip; the adorner
                // showing that one moves to the left edge, X = 0.
                ApplicationMenuItem applicationMenuItem = frameworkElement.DataContext as ApplicationMenuItem;
                if (null != applicationMenuItem)
                {
                    if (applicationMenuItem.IsSplit)
                    {
                        if (null != KeyTip && KeyTip.Equals(applicationMenuItem.SplitKeyTip))
                        {
                            mKeyTipRect.X = 0;
                        }
                    }
                }
            }

            // Clamping runs last, so it sees the final position from either branch.
            EnsureInAdornerLayerBounds(frameworkElement);
        }

        /// <summary>
        /// AdjustQATKeyTipLocation, ensures QAT location is closer to its target.
        /// With QATs that are to the left we want the keytip to be closer since it's vertical.
        /// </summary>
        private void AdjustQATKeyTipLocation()
        {
            FrameworkElement frameworkElement = AdornedElement as FrameworkElement;
            if (frameworkElement != null)
            {
                // Toolbar badges use fixed offsets from the target's top-left corner, whatever the
                // target's size.
                mKeyTipRect.X = kMinQATGapFromLeftOfTarget;
                mKeyTipRect.Y = kMinQATGapFromTopOfTarget;
            }

            EnsureInAdornerLayerBounds(frameworkElement);
        }

        /// <summary>
        /// Moves the key tip below the legacy Ribbon controls
        /// because they cannot be positioned by XAML and miss the check
        /// to reposition if off screen.
        /// </summary>
        private void AdjustLegacyControlsKeyTipLocation()
        {
            FrameworkElement frameworkElement = AdornedElement as FrameworkElement;
            if (frameworkElement != null)
            {
                // The badge goes just below the element with a one-unit gap; X keeps the
                // lower-middle default.
                mKeyTipRect.Y = frameworkElement.ActualHeight + 1;
            }
        }

        /// <summary>
        /// Makes sense to keep the entire key tip visible if possible so in case of overlap,
        /// ensure we remove the overlap.
        /// </summary>
        /// <param name="frameworkElement"></param>
        private void EnsureInAdornerLayerBounds(FrameworkElement frameworkElement)
        {
            // The badge's top-left corner is translated into adorner layer coordinates to compare
            // it with the layer size, and the result moves the badge in the element's own
            // coordinates.
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(frameworkElement);
            Point rectLocation = new Point(this.mKeyTipRect.X, this.mKeyTipRect.Y);
            Point transformedLocation = frameworkElement.TranslatePoint(rectLocation, adornerLayer);
            if (transformedLocation.X + mKeyTipRect.Width > adornerLayer.ActualWidth)
            {
                // The badge moves left by its overhang less the shadow depth. For example, a layer
                // 500 wide with the badge at 490 and 18 wide gives an overhang of 18 - 10 = 8.
                mKeyTipRect.X -= mKeyTipRect.Width - (adornerLayer.ActualWidth - transformedLocation.X) - mKeyTipShadowEffect.ShadowDepth;
            }
            if (transformedLocation.Y + mKeyTipRect.Height > adornerLayer.ActualHeight)
            {
                mKeyTipRect.Y -= mKeyTipRect.Height - (adornerLayer.ActualHeight - transformedLocation.Y) - -mKeyTipShadowEffect.ShadowDepth;
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The desired size is only the badge size; the badge itself is drawn at its own X and
            // Y offset inside the adorned element's space.
            return new Size(mKeyTipRect.Width, mKeyTipRect.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Arrangement accepts whatever size the adorner layer gives, since rendering uses
            // mKeyTipRect directly.
            return finalSize;
        }

        /// <summary>
        /// Text and position are rebuilt on every render, so changes to size, dock or DrawEnabled
        /// take effect the next time the adorner renders.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            if (AdornedElement == null)
            {
                return;
            }

            // Turns out we only need a few things to show a key tip.
            // No need to query anything except on initial setup really, or if we need to move it.
            if (string.IsNullOrEmpty(mKeytip))
            {
                return;
            }

            // Create our key tip if we don't already know everything we don't need anything else.
            if (CreateKeyTip())
            {
                // Now do drawing we only need to...
                dc.PushEffect(mKeyTipShadowEffect, null);
                // The shadow effect is pushed only around the background, so the text drawn after
                // Pop has no shadow; the corner radius is 1.
                dc.DrawRoundedRectangle(mKeyTipBackgroundBrush, mRenderPen, mKeyTipRect, 1, 1);
                dc.Pop();

                dc.DrawText(mText, mTextLocation);
            }
        }

        /// <summary>
        /// Just the key tip letters.  e.g. "AB"
        /// </summary>
        internal string KeyTip
        {
            get { return mKeytip; }
            set 
            {
                // Assigning an equal value skips the rebuild, and a null or empty value keeps the
                // old text and size.
                if (mKeytip != value)
                {
                    mKeytip = value;
                    CreateAdornerContent();
                }
            }
        }

        /// <summary>
        /// The setter only stores the flag; the matching brush is applied when OnRender next
        /// rebuilds the text.
        /// </summary>
        internal bool DrawEnabled 
        {
            get { return mbDrawEnabled; }
            set 
            {
                if (mbDrawEnabled != value)
                {
                    mbDrawEnabled = value;
                }
            }
        }
    }
}
