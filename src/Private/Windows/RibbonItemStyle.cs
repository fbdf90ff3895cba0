/*
 * Holds one set of ribbon item appearance values and pushes them onto a WPF element as inheritable
 * attached properties, so every descendant reads the same values through the static Get accessors.
 * The instance properties are plain fields, filled by the constructor and by whatever deserializes
 * the style from a resource. Apply copies those fields onto an element, and the static Apply first
 * looks up a style instance by resource key. The constructor reads generic resources, so those
 * resources must be resolvable before a style is built. IsCollapsed, IsItemKeyTipActive and
 * IsPreviewing have no instance storage and change only through their static setters.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    /// An instance of this classes holds a set of properties that defines
    /// the appearance of RibbonItem-derived objects. This class can be deserialized
    /// from the style resource file that defines an ItemStyle and its associated properties.
    internal class RibbonItemStyle
    {
        #region Methods

        /// <summary>
        /// This method is used to apply all the RibbonItemStyle properties of the
        /// RibbonItemStyle of the given resource key to the control.
        /// </summary>
        public static void Apply(FrameworkElement elem, string resKey)
        {
            // A resource that is not a RibbonItemStyle makes this cast throw InvalidCastException.
            // A null resource casts to null, and the next line then throws NullReferenceException.
            RibbonItemStyle itemStyle = (RibbonItemStyle)ComponentManager.GetGenericResourceStrict(resKey);
            itemStyle.Apply(elem);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Every attached property here is registered with Inherits, so a value set on one element
        /// flows to its whole visual subtree until a descendant sets its own. Text brushes only
        /// force a re-render when they change.
        /// </summary>
        public static readonly DependencyProperty TextForegroundProperty =
            DependencyProperty.RegisterAttached("TextForeground", typeof(Brush), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty DisabledTextForegroundProperty =
            DependencyProperty.RegisterAttached("DisabledTextForeground", typeof(Brush), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// Nullable, with a null default, so null is a distinct state from false. This property and
        /// the next three carry the parent measure and arrange flags, so a change re-lays out both
        /// the element and its parent panel.
        /// </summary>
        public static readonly DependencyProperty IsItemTextVisibleProperty =
            DependencyProperty.RegisterAttached("IsItemTextVisible", typeof(Boolean?), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange |
                    FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty ItemSizeProperty =
            DependencyProperty.RegisterAttached("ItemSize", typeof(RibbonItemSize?), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange |
                    FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty ItemOrientationProperty =
            DependencyProperty.RegisterAttached("ItemOrientation", typeof(Orientation?), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange |
                    FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// Unlike the nullable layout properties, this one defaults to false and is never written
        /// by Apply. It changes only through SetIsCollapsed or ClearIsCollapsed.
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty =
            DependencyProperty.RegisterAttached("IsCollapsed", typeof(Boolean), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange |
                    FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty GalleryDisplayModeProperty =
            DependencyProperty.RegisterAttached("GalleryDisplayMode", typeof(GalleryDisplayMode?), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange |
                    FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// Inherited but flagged for neither layout nor render, so a change here triggers no
        /// re-measure or redraw by itself.
        /// </summary>
        public static readonly DependencyProperty IsItemKeyTipActiveProperty =
            DependencyProperty.RegisterAttached("IsItemKeyTipActive", typeof(Boolean), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The six brush properties from here to ComboBoxBorderBrush are each paired with an
        /// instance field of the same name. Apply writes all six, null included, and a change only
        /// forces a re-render.
        /// </summary>
        public static readonly DependencyProperty StandardButtonBorderBrushProperty =
            DependencyProperty.RegisterAttached("StandardButtonBorderBrush", typeof(Brush), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty StandardButtonBackgroundProperty =
            DependencyProperty.RegisterAttached("StandardButtonBackground", typeof(Brush), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty StandardButtonWithTextBorderBrushProperty =
            DependencyProperty.RegisterAttached("StandardButtonWithTextBorderBrush", typeof(Brush), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty LargeButtonBorderBrushProperty =
            DependencyProperty.RegisterAttached("LargeButtonBorderBrush", typeof(Brush), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty ComboBoxBackgroundBrushProperty =
            DependencyProperty.RegisterAttached("ComboBoxBackgroundBrush", typeof(Brush), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty ComboBoxBorderBrushProperty =
            DependencyProperty.RegisterAttached("ComboBoxBorderBrush", typeof(Brush), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Only re-measures the element itself, not its parent, unlike the nullable layout
        /// properties above.
        /// </summary>
        public static readonly DependencyProperty UseMinWidthAsStartingWidthProperty =
            DependencyProperty.RegisterAttached("UseMinWidthAsStartingWidth", typeof(Boolean), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Has no instance property or field, so a style never sets it. Its value comes only from
        /// SetIsPreviewing on some element or one of its ancestors.
        /// </summary>
        public static readonly DependencyProperty IsPreviewingProperty =
            DependencyProperty.RegisterAttached("IsPreviewing", typeof(Boolean), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Apply sets this to the element being styled. Because it inherits, any descendant can
        /// call GetHostControl to find the nearest ancestor that had a style applied.
        /// </summary>
        public static readonly DependencyProperty HostControlProperty =
            DependencyProperty.RegisterAttached("HostControl", typeof(FrameworkElement), typeof(RibbonItemStyle),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.Inherits));

        #endregion

        #region Constructors

        /// <summary>
        /// Only the two text brushes get values here. Every other field starts as null or false
        /// until a setter runs, for example during deserialization, which can also replace these
        /// two brushes.
        /// </summary>
        public RibbonItemStyle()
        {
            TextForeground = (Brush)ComponentManager.GetGenericResourceStrict("RibbonTextForeground");
            DisabledTextForeground = (Brush)ComponentManager.GetGenericResourceStrict("RibbonDisabledTextForeground");
        }

        #endregion

        #region Properties

        /// <summary>
        /// A plain field-backed property with no change notification. Changing it after Apply has
        /// run leaves already styled elements unchanged until Apply is called again.
        /// </summary>
        public Brush TextForeground
        {
            get { return mTextForeground; }
            set { mTextForeground = value; }
        }
        public Brush DisabledTextForeground
        {
            get { return mDisabledTextForeground; }
            set { mDisabledTextForeground = value; }
        }
        /// <summary>
        /// Returns null when neither this element nor any ancestor has the value set, which is the
        /// registered default.
        /// </summary>
        public static FrameworkElement GetHostControl(FrameworkElement elem)
        {
            return (FrameworkElement)elem.GetValue(HostControlProperty);
        }
        public static void SetHostControl(FrameworkElement elem, FrameworkElement value)
        {
            elem.SetValue(HostControlProperty, value);
        }

        /// <summary>
        /// Null here is copied by Apply as an explicit local null. It does not mean "leave the
        /// element's value alone".
        /// </summary>
        public Boolean? IsItemTextVisible
        {
            get { return mbIsItemTextVisible; }
            set { mbIsItemTextVisible = value; }
        }
        /// <summary>
        /// The cast is to a nullable type, so an element with no value anywhere up its tree yields
        /// null rather than throwing.
        /// </summary>
        public static Boolean? GetIsItemTextVisible(FrameworkElement elem)
        {
            return (Boolean?)elem.GetValue(IsItemTextVisibleProperty);
        }
        public static void SetIsItemTextVisible(FrameworkElement elem, Boolean? value)
        {
            elem.SetValue(IsItemTextVisibleProperty, value);
        }
        /// <summary>
        /// Removing the local value lets the element inherit again from its nearest ancestor, or
        /// fall back to null. This differs from setting null, which blocks inheritance.
        /// </summary>
        public static void ClearIsItemTextVisible(FrameworkElement elem)
        {
            elem.ClearValue(IsItemTextVisibleProperty);
        }

        public RibbonItemSize? ItemSize
        {
            get { return mnItemSize; }
            set { mnItemSize = value; }
        }
        /// <summary>
        /// Returns the inherited value when this element has none of its own. For example,
        /// SetItemSize on a parent panel makes this return that size for every child that has not
        /// set its own.
        /// </summary>
        public static RibbonItemSize? GetItemSize(FrameworkElement elem)
        {
            return (RibbonItemSize?)elem.GetValue(ItemSizeProperty);
        }
        public static void SetItemSize(FrameworkElement elem, RibbonItemSize? value)
        {
            elem.SetValue(ItemSizeProperty, value);
        }
        public static void ClearItemSize(FrameworkElement elem)
        {
            elem.ClearValue(ItemSizeProperty);
        }

        /// <summary>
        /// Same pattern as ItemSize. The nullable orientation is stored on the style and written by
        /// Apply even when null.
        /// </summary>
        public Orientation? ItemOrientation
        {
            get { return mnItemOrientation; }
            set { mnItemOrientation = value; }
        }
        public static Orientation? GetItemOrientation(FrameworkElement elem)
        {
            return (Orientation?)elem.GetValue(ItemOrientationProperty);
        }
        public static void SetItemOrientation(FrameworkElement elem, Orientation? value)
        {
            elem.SetValue(ItemOrientationProperty, value);
        }
        public static void ClearItemOrientation(FrameworkElement elem)
        {
            elem.ClearValue(ItemOrientationProperty);
        }

        /// <summary>
        /// Defaults to false, so an element with no ancestor that has set it reports not collapsed.
        /// </summary>
        public static Boolean GetIsCollapsed(FrameworkElement elem)
        {
            return (Boolean)elem.GetValue(IsCollapsedProperty);
        }
        public static void SetIsCollapsed(FrameworkElement elem, Boolean value)
        {
            elem.SetValue(IsCollapsedProperty, value);
        }
        public static void ClearIsCollapsed(FrameworkElement elem)
        {
            elem.ClearValue(IsCollapsedProperty);
        }

        /// <summary>
        /// The property shares its name with its enum type. Inside this class, GalleryDisplayMode
        /// can therefore mean either, depending on context, and the static accessors below spell
        /// out the nullable enum type.
        /// </summary>
        public GalleryDisplayMode? GalleryDisplayMode
        {
            get { return mnGalleryDisplayMode; }
            set { mnGalleryDisplayMode = value; }
        }
        public static GalleryDisplayMode? GetGalleryDisplayMode(FrameworkElement elem)
        {
            return (GalleryDisplayMode?)elem.GetValue(GalleryDisplayModeProperty);
        }
        public static void SetGalleryDisplayMode(FrameworkElement elem, GalleryDisplayMode? value)
        {
            elem.SetValue(GalleryDisplayModeProperty, value);
        }
        public static void ClearGalleryDisplayMode(FrameworkElement elem)
        {
            elem.ClearValue(GalleryDisplayModeProperty);
        }

        /// <summary>
        /// The attribute makes designers offer this attached property on the children of an element
        /// as well.
        /// </summary>
        [AttachedPropertyBrowsableForChildren]
        public static Boolean GetIsItemKeyTipActive(FrameworkElement elem)
        {
            return (Boolean)elem.GetValue(IsItemKeyTipActiveProperty);
        }
        public static void SetIsItemKeyTipActive(FrameworkElement elem, Boolean value)
        {
            elem.SetValue(IsItemKeyTipActiveProperty, value);
        }

        /// <summary>
        /// The six brush properties below only store a value. Rendering sees them only after Apply
        /// copies them onto an element's attached properties.
        /// </summary>
        public Brush StandardButtonBorderBrush
        {
            get { return mStandardButtonBorderBrush; }
            set { mStandardButtonBorderBrush = value; }
        }
        public Brush StandardButtonWithTextBorderBrush
        {
            get { return mStandardButtonWithTextBorderBrush; }
            set { mStandardButtonWithTextBorderBrush = value; }
        }
        public Brush StandardButtonBackground
        {
            get { return mStandardButtonBackground; }
            set { mStandardButtonBackground = value; }
        }
        public Brush LargeButtonBorderBrush
        {
            get { return mLargeButtonBorderBrush; }
            set { mLargeButtonBorderBrush = value; }
        }
        public Brush ComboBoxBackgroundBrush
        {
            get { return mComboBoxBackgroundBrush; }
            set { mComboBoxBackgroundBrush = value; }
        }
        public Brush ComboBoxBorderBrush
        {
            get { return mComboBoxBorderBrush; }
            set { mComboBoxBorderBrush = value; }
        }

        /// <summary>
        /// Non-nullable, so a style always writes either true or false through Apply. It never
        /// leaves the inherited value in place.
        /// </summary>
        public bool UseMinWidthAsStartingWidth
        {
            get { return mbUseMinWidthAsStartingWidth; }
            set { mbUseMinWidthAsStartingWidth = value; }
        }

        /// <summary>
        /// Returns false unless this element or an ancestor has set it, for example through Apply.
        /// </summary>
        public static Boolean GetUseMinWidthAsStartingWidth(FrameworkElement elem)
        {
            return (Boolean) elem.GetValue(UseMinWidthAsStartingWidthProperty);
        }
        public static void SetUseMinWidthAsStartingWidth(FrameworkElement elem, Boolean value)
        {
            elem.SetValue(UseMinWidthAsStartingWidthProperty, value);
        }

        /// <summary>
        /// Defaults to false. The value is inherited, so setting it on a container marks every
        /// descendant as previewing.
        /// </summary>
        public static Boolean GetIsPreviewing(FrameworkElement elem)
        {
            return (Boolean)elem.GetValue(IsPreviewingProperty);
        }
        public static void SetIsPreviewing(FrameworkElement elem, Boolean value)
        {
            elem.SetValue(IsPreviewingProperty, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes fourteen values as local values on elem. Local values take precedence over
        /// inherited ones, and nulls are written too. For example, if an outer panel has ItemSize
        /// Large and this style's ItemSize is null, GetItemSize on elem and its subtree returns
        /// null, not Large. IsCollapsed, IsItemKeyTipActive and IsPreviewing are left untouched.
        /// </summary>
        public void Apply(FrameworkElement elem)
        {
            elem.SetValue(TextForegroundProperty, mTextForeground);
            elem.SetValue(DisabledTextForegroundProperty, mDisabledTextForeground);
            elem.SetValue(IsItemTextVisibleProperty, mbIsItemTextVisible);
            elem.SetValue(ItemSizeProperty, mnItemSize);
            elem.SetValue(ItemOrientationProperty, mnItemOrientation);
            elem.SetValue(GalleryDisplayModeProperty, mnGalleryDisplayMode);

            elem.SetValue(StandardButtonBorderBrushProperty, mStandardButtonBorderBrush);
            elem.SetValue(StandardButtonWithTextBorderBrushProperty, mStandardButtonWithTextBorderBrush);
            elem.SetValue(StandardButtonBackgroundProperty, mStandardButtonBackground);
            elem.SetValue(LargeButtonBorderBrushProperty, mLargeButtonBorderBrush);
            elem.SetValue(ComboBoxBackgroundBrushProperty, mComboBoxBackgroundBrush);
            elem.SetValue(ComboBoxBorderBrushProperty, mComboBoxBorderBrush);

            elem.SetValue(UseMinWidthAsStartingWidthProperty, mbUseMinWidthAsStartingWidth);

            // Marks elem as the host for its whole subtree. A nested element on which Apply runs
            // later becomes the host for its own descendants instead.
            elem.SetValue(HostControlProperty, elem);
        }

        #endregion

        #region Fields

        /// <summary>
        /// The only fields the constructor fills, from generic resources.
        /// </summary>
        private Brush mTextForeground;
        private Brush mDisabledTextForeground;

        /// <summary>
        /// Nullable so a style can carry "unset" as null. Apply still writes that null onto the
        /// element.
        /// </summary>
        private Boolean? mbIsItemTextVisible;
        private RibbonItemSize? mnItemSize;
        private Orientation? mnItemOrientation;
        private GalleryDisplayMode? mnGalleryDisplayMode;

        private Brush mStandardButtonBorderBrush;
        private Brush mStandardButtonWithTextBorderBrush;
        private Brush mStandardButtonBackground;
        private Brush mLargeButtonBorderBrush;
        private Brush mComboBoxBackgroundBrush;
        private Brush mComboBoxBorderBrush;

        /// <summary>
        /// Defaults to false when the style never sets it.
        /// </summary>
        private bool mbUseMinWidthAsStartingWidth;

        #endregion

    }
}
