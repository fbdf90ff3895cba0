/*
 * Keeps the brushes for drawing tabs and panels as WPF dependency properties on a Freezable, so
 * one instance can be shared, cloned or frozen as a unit. Each CLR property is a thin wrapper that
 * forwards to GetValue or SetValue on its registered identifier, so the property system holds all
 * the state. Styles, bindings and code that use the identifiers directly therefore read and write
 * the same storage as the wrappers. Every property defaults to null, so code reading an unset
 * brush gets null.
 */
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    [InternalUseOnly]
    public class TabTheme : Freezable
    {

        /// <summary>
        /// Freezable's Clone, CloneCurrentValue and GetAsFrozen call this to create an empty copy
        /// and then copy the property values into it. It has to return a new TabTheme: a shared
        /// instance would alias the original, and a base type would have no slots for these
        /// properties.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {

            return new TabTheme();

        }

        /// <summary>
        /// Accepts any Brush, unlike the selected, rollover and panel-title entries below, which
        /// accept only GradientBrush. Because the owner is a Freezable, changing the value on an
        /// unfrozen instance also raises its Changed notification to anything holding this theme as
        /// a property value.
        /// </summary>
        [InternalUseOnly]
        public static readonly DependencyProperty TabHeaderBackgroundProperty = DependencyProperty.Register("TabHeaderBackground", 
                                                                                                typeof(System.Windows.Media.Brush), typeof(TabTheme),
                                                                                                new FrameworkPropertyMetadata(null, 
                                                                                                FrameworkPropertyMetadataOptions.AffectsRender));
        [DefaultValue(null)][InternalUseOnly]
        public Brush TabHeaderBackground
        {
            get
            {
                // GetValue returns the effective value: a local value if one is set, otherwise the
                // registered null default. The cast cannot fail because the property system stores
                // only Brush or null here.
                return (Brush)GetValue(TabHeaderBackgroundProperty);
            }
            set
            {
                // Once the theme is frozen, SetValue throws InvalidOperationException, so to
                // change a frozen or shared frozen instance, edit a clone of it instead.
                SetValue(TabHeaderBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Registered as GradientBrush, so the property system rejects other brush types. For
        /// example, SetValue with a SolidColorBrush throws ArgumentException here, while the same
        /// brush is accepted by TabHeaderBackground.
        /// </summary>
        [InternalUseOnly]
        public static readonly DependencyProperty SelectedTabHeaderBackgroundProperty = DependencyProperty.Register("SelectedTabHeaderBackground",
                                                                                                typeof(GradientBrush), typeof(TabTheme),
                                                                                                new FrameworkPropertyMetadata(null,
                                                                                                FrameworkPropertyMetadataOptions.AffectsRender));
        [InternalUseOnly][DefaultValue(null)]
        public GradientBrush SelectedTabHeaderBackground
        {
            get
            {
                return (GradientBrush)GetValue(SelectedTabHeaderBackgroundProperty);
            }
            set
            {
                SetValue(SelectedTabHeaderBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Also limited to GradientBrush, so a linear or radial gradient is accepted but a solid or
        /// image brush is rejected when set.
        /// </summary>
        [InternalUseOnly]
        public static readonly DependencyProperty RolloverTabHeaderBackgroundProperty = DependencyProperty.Register("RolloverTabHeaderBackground",
                                                                                                typeof(GradientBrush), typeof(TabTheme),
                                                                                                new FrameworkPropertyMetadata(null,
                                                                                                FrameworkPropertyMetadataOptions.AffectsRender));
        [InternalUseOnly][DefaultValue(null)]
        public GradientBrush RolloverTabHeaderBackground
        {
            get
            {
                return (GradientBrush)GetValue(RolloverTabHeaderBackgroundProperty);
            }
            set
            {
                SetValue(RolloverTabHeaderBackgroundProperty, value);
            }
        }

        /// <summary>
        /// The same GradientBrush restriction applies, and the null default means an unset title
        /// background reads back as null rather than as a fallback gradient.
        /// </summary>
        [InternalUseOnly]
        public static readonly DependencyProperty PanelTitleBackgroundProperty = DependencyProperty.Register("PanelTitleBackground",
                                                                                                typeof(GradientBrush), typeof(TabTheme),
                                                                                                new FrameworkPropertyMetadata(null,
                                                                                                FrameworkPropertyMetadataOptions.AffectsRender));
        [DefaultValue(null)][InternalUseOnly]
        public GradientBrush PanelTitleBackground
        {
            get
            {
                return (GradientBrush)GetValue(PanelTitleBackgroundProperty);
            }
            set
            {
                SetValue(PanelTitleBackgroundProperty, value);
            }
        }


        /// <summary>
        /// Any Brush is accepted for the outer border, with a null default like the other entries.
        /// </summary>
        [InternalUseOnly]
        public static readonly DependencyProperty OuterBorderProperty = DependencyProperty.Register("OuterBorder",
                                                                                                typeof(Brush), typeof(TabTheme),
                                                                                                new FrameworkPropertyMetadata(null,
                                                                                                FrameworkPropertyMetadataOptions.AffectsRender));
        [InternalUseOnly][DefaultValue(null)]
        public Brush OuterBorder
        {
            get
            {
                return (Brush)GetValue(OuterBorderProperty);
            }
            set
            {
                SetValue(OuterBorderProperty, value);
            }
        }

        /// <summary>
        /// Inner border brush; any Brush type, null when unset.
        /// </summary>
        [InternalUseOnly]
        public static readonly DependencyProperty InnerBorderProperty = DependencyProperty.Register("InnerBorder",
                                                                                                typeof(Brush), typeof(TabTheme),
                                                                                                new FrameworkPropertyMetadata(null,
                                                                                                FrameworkPropertyMetadataOptions.AffectsRender));
        [DefaultValue(null)][InternalUseOnly]
        public Brush InnerBorder
        {
            get
            {
                return (Brush)GetValue(InnerBorderProperty);
            }
            set
            {
                SetValue(InnerBorderProperty, value);
            }
        }

        /// <summary>
        /// This field has no InternalUseOnly marker, unlike the fields above, though its wrapper
        /// property carries one. It takes any Brush and defaults to null.
        /// </summary>
        public static readonly DependencyProperty PanelBackgroundProperty = DependencyProperty.Register("PanelBackground",
                                                                typeof(Brush), typeof(TabTheme),
                                                                new FrameworkPropertyMetadata(null,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));
        [DefaultValue(null)][InternalUseOnly]
        public Brush PanelBackground
        {
            get
            {
                return (Brush)GetValue(PanelBackgroundProperty);
            }
            set
            {
                SetValue(PanelBackgroundProperty, value);
            }
        }

        /// <summary>
        /// A separate panel background brush for the vertical-left case, stored independently, so
        /// setting PanelBackground leaves this value at null.
        /// </summary>
        public static readonly DependencyProperty PanelBackgroundVerticalLeftProperty = DependencyProperty.Register("PanelBackgroundVerticalLeft",
                                                                typeof(Brush), typeof(TabTheme),
                                                                new FrameworkPropertyMetadata(null,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));
        [DefaultValue(null)][InternalUseOnly]
        public Brush PanelBackgroundVerticalLeft
        {
            get
            {
                return (Brush)GetValue(PanelBackgroundVerticalLeftProperty);
            }
            set
            {
                SetValue(PanelBackgroundVerticalLeftProperty, value);
            }
        }

        /// <summary>
        /// The right-side counterpart, which is likewise independent of PanelBackground and of the
        /// left-side brush.
        /// </summary>
        public static readonly DependencyProperty PanelBackgroundVerticalRightProperty = DependencyProperty.Register("PanelBackgroundVerticalRight",
                                                                typeof(Brush), typeof(TabTheme),
                                                                new FrameworkPropertyMetadata(null,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));
        [InternalUseOnly][DefaultValue(null)]
        public Brush PanelBackgroundVerticalRight
        {
            get
            {
                return (Brush)GetValue(PanelBackgroundVerticalRightProperty);
            }
            set
            {
                SetValue(PanelBackgroundVerticalRightProperty, value);
            }
        }

        /// <summary>
        /// Panel border brush; any Brush, null by default, and it changes only when set explicitly.
        /// </summary>
        public static readonly DependencyProperty PanelBorderProperty = DependencyProperty.Register("PanelBorder",
                                                                typeof(Brush), typeof(TabTheme),
                                                                new FrameworkPropertyMetadata(null,
                                                                FrameworkPropertyMetadataOptions.AffectsRender));
        [DefaultValue(null)][InternalUseOnly]
        public Brush PanelBorder
        {
            get
            {
                return (Brush)GetValue(PanelBorderProperty);
            }
            set
            {
                SetValue(PanelBorderProperty, value);
            }
        }
    }
}
