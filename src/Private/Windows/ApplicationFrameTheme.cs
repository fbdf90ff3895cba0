/*
 * Holds the window-frame colors and gradient brushes as dependency properties on a Freezable, with
 * defaults read from the ComponentManager.Resources table. The static fields read each resource
 * once, when the type initializes. The registrations that follow use those fields as metadata
 * defaults, so every instance starts from the same resource values until a property is set
 * locally. Color properties hold the top, bottom and border colors for the active and inactive
 * states, and Brush properties hold whole active, inactive and current gradients.
 */
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using Autodesk;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    [PrivateUseOnly]
    public class ApplicationFrameTheme : Freezable
    {
        public ApplicationFrameTheme () {}
        /// <summary>
        /// Freezable cloning and freezing create the empty copy through this method before copying
        /// values into it, so it has to return a new ApplicationFrameTheme.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {

            return new ApplicationFrameTheme();

        }

        /// <summary>
        /// Static initializers run in textual order, so these lookups finish before the
        /// registrations below read them. If a registration were moved above its default field, it
        /// would register default(Color) or null instead of the resource value. The cast unboxes,
        /// so a lookup that fails or yields something other than a Color makes the type initializer
        /// throw, and every later use of ApplicationFrameTheme then fails with
        /// TypeInitializationException.
        /// </summary>
        private static readonly System.Windows.Media.Color mActiveGradientTopDefault = (System.Windows.Media.Color)ComponentManager.Resources["ApplicationFrame_ActiveGradientTopColor"];
        private static readonly System.Windows.Media.Color mActiveGradientBottomDefault = (System.Windows.Media.Color)ComponentManager.Resources["ApplicationFrame_ActiveGradientBottomColor"];
        private static readonly System.Windows.Media.Color mOuterBorderDefault = (System.Windows.Media.Color)ComponentManager.Resources["ApplicationFrame_OuterBorderColor"];
        private static readonly System.Windows.Media.Color mInnerBorderDefault = (System.Windows.Media.Color)ComponentManager.Resources["ApplicationFrame_InnerBorderColor"];
        /// <summary>
        /// This one color is the default for both InactiveGradientTop and InactiveGradientBottom.
        /// </summary>
        private static readonly System.Windows.Media.Color mInactiveGradientColorDefault = (System.Windows.Media.Color)ComponentManager.Resources["ApplicationFrame_InactiveGradientColor"];
        private static readonly System.Windows.Media.Color mInactiveBorderDefault = (System.Windows.Media.Color)ComponentManager.Resources["ApplicationFrame_InactiveBorderColor"];

        /// <summary>
        /// These are read as Brush objects rather than colors, and the reference cast rejects any
        /// non-Brush entry. The resulting object is the default shared by every instance, and the
        /// active one also serves as the default for CurrentGradient.
        /// </summary>
        private static readonly System.Windows.Media.Brush mActiveGradientDefault = (System.Windows.Media.Brush)ComponentManager.Resources["ApplicationFrame_GradientBrush"];
        private static readonly System.Windows.Media.Brush mInactiveGradientDefault = (System.Windows.Media.Brush)ComponentManager.Resources["ApplicationFrame_InactiveGradientBrush"];

        /// <summary>
        /// The registered type is Color, so only Color values can be stored. The metadata default
        /// is the resource color read above, not a hard-coded value.
        /// </summary>
        public static readonly DependencyProperty ActiveGradientTopProperty = DependencyProperty.Register("ActiveGradientTop",
                                                                typeof(Color), typeof(ApplicationFrameTheme),
                                                                new FrameworkPropertyMetadata(mActiveGradientTopDefault,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// DefaultValue is component-model metadata for designers and serializers only. An unset
        /// instance returns the resource color from the registration, never null, since Color is a
        /// struct.
        /// </summary>
        [DefaultValue(null)]
        public Color ActiveGradientTop
        {
            get
            {
                // GetValue yields a boxed Color, either the local value or the registered default.
                // The unboxing cast cannot fail because the registration allows only Color.
                return (Color)GetValue(ActiveGradientTopProperty);
            }
            set
            {
                SetValue(ActiveGradientTopProperty, value);
            }
        }

        public static readonly DependencyProperty ActiveGradientBottomProperty = DependencyProperty.Register("ActiveGradientBottom",
                                                                typeof(Color), typeof(ApplicationFrameTheme),
                                                                new FrameworkPropertyMetadata(mActiveGradientBottomDefault,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));

        [DefaultValue(null)]
        public Color ActiveGradientBottom
        {
            get
            {
                return (Color)GetValue(ActiveGradientBottomProperty);
            }
            set
            {
                SetValue(ActiveGradientBottomProperty, value);
            }
        }

        /// <summary>
        /// Top and bottom share one default. For example, an instance where neither is set returns
        /// the ApplicationFrame_InactiveGradientColor resource for both, giving a uniform inactive
        /// gradient until one of them is set.
        /// </summary>
        public static readonly DependencyProperty InactiveGradientTopProperty = DependencyProperty.Register("InactiveGradientTop",
                                                                typeof(Color), typeof(ApplicationFrameTheme),
                                                                new FrameworkPropertyMetadata(mInactiveGradientColorDefault,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));

        [DefaultValue(null)]
        public Color InactiveGradientTop
        {
            get
            {
                return (Color)GetValue(InactiveGradientTopProperty);
            }
            set
            {
                SetValue(InactiveGradientTopProperty, value);
            }
        }

        public static readonly DependencyProperty InactiveGradientBottomProperty = DependencyProperty.Register("InactiveGradientBottom",
                                                                typeof(Color), typeof(ApplicationFrameTheme),
                                                                new FrameworkPropertyMetadata(mInactiveGradientColorDefault,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));

        [DefaultValue(null)]
        public Color InactiveGradientBottom
        {
            get
            {
                return (Color)GetValue(InactiveGradientBottomProperty);
            }
            set
            {
                SetValue(InactiveGradientBottomProperty, value);
            }
        }

        /// <summary>
        /// Registration names only need to be unique per owner type, so this Color-typed
        /// "OuterBorder" does not clash with TabTheme's Brush-typed property of the same name.
        /// </summary>
        public static readonly DependencyProperty OuterBorderProperty = DependencyProperty.Register("OuterBorder",
                                                                typeof(Color), typeof(ApplicationFrameTheme),
                                                                new FrameworkPropertyMetadata(mOuterBorderDefault,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));

        [DefaultValue(null)]
        public Color OuterBorder
        {
            get
            {
                return (Color)GetValue(OuterBorderProperty);
            }
            set
            {
                SetValue(OuterBorderProperty, value);
            }
        }

        public static readonly DependencyProperty InnerBorderProperty = DependencyProperty.Register("InnerBorder",
                                                                typeof(Color), typeof(ApplicationFrameTheme),
                                                                new FrameworkPropertyMetadata(mInnerBorderDefault,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));

        [DefaultValue(null)]
        public Color InnerBorder
        {
            get
            {
                return (Color)GetValue(InnerBorderProperty);
            }
            set
            {
                SetValue(InnerBorderProperty, value);
            }
        }

        /// <summary>
        /// A single color for the inactive border state, with its own resource default, separate
        /// from the outer and inner border colors.
        /// </summary>
        public static readonly DependencyProperty InactiveBorderProperty = DependencyProperty.Register("InactiveBorder",
                                                                typeof(Color), typeof(ApplicationFrameTheme),
                                                                new FrameworkPropertyMetadata(mInactiveBorderDefault,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));

        [DefaultValue(null)]
        public Color InactiveBorder
        {
            get
            {
                return (Color)GetValue(InactiveBorderProperty);
            }
            set
            {
                SetValue(InactiveBorderProperty, value);
            }
        }

        /// <summary>
        /// A whole Brush rather than two colors. Its default is the shared resource brush, which is
        /// independent of the ActiveGradientTop and ActiveGradientBottom values, so changing those
        /// colors does not alter this brush.
        /// </summary>
        public static readonly DependencyProperty ActiveGradientProperty = DependencyProperty.Register("ActiveGradient",
                                                                typeof(Brush), typeof(ApplicationFrameTheme),
                                                                new FrameworkPropertyMetadata(mActiveGradientDefault,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));

        [DefaultValue(null)]
        public Brush ActiveGradient
        {
            get
            {
                return (Brush)GetValue(ActiveGradientProperty);
            }
            set
            {
                SetValue(ActiveGradientProperty, value);
            }
        }

        /// <summary>
        /// Default is the inactive gradient resource brush, shared by every instance until set.
        /// </summary>
        public static readonly DependencyProperty InactiveGradientProperty = DependencyProperty.Register("InactiveGradient",
                                                                typeof(Brush), typeof(ApplicationFrameTheme),
                                                                new FrameworkPropertyMetadata(mInactiveGradientDefault,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));

        [DefaultValue(null)]
        public Brush InactiveGradient
        {
            get
            {
                return (Brush)GetValue(InactiveGradientProperty);
            }
            set
            {
                SetValue(InactiveGradientProperty, value);
            }
        }

        /// <summary>
        /// Defaults to the same brush object as ActiveGradient, so both return it before anything
        /// is set. It is a separate property, though: setting ActiveGradient or InactiveGradient
        /// does not change it.
        /// </summary>
        public static readonly DependencyProperty CurrentGradientProperty = DependencyProperty.Register("CurrentGradient",
                                                                typeof(Brush), typeof(ApplicationFrameTheme),
                                                                new FrameworkPropertyMetadata(mActiveGradientDefault,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));

        [DefaultValue(null)]
        public Brush CurrentGradient
        {
            get
            {
                return (Brush)GetValue(CurrentGradientProperty);
            }
            // Like every setter here, this throws InvalidOperationException on a frozen instance,
            // so a frozen theme has to be cloned before CurrentGradient is changed.
            set
            {
                SetValue(CurrentGradientProperty, value);
            }
        }

    }
}
