/*
 * Holds a ribbon toolbar's colour scheme as WPF dependency properties on a Freezable, so a theme
 * can be cloned or frozen and shared. Each brush is read and written through a CLR wrapper over
 * GetValue and SetValue. The main tab theme is kept in an ordinary field rather than a dependency
 * property, so it takes no part in freezing or change notification.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Autodesk.Private.Windows {
    [Autodesk.Windows.PrivateUseOnly]
    public class RibbonTheme : Freezable {
        /// <summary>
        /// Freezable's Clone and GetAsFrozen call this to get an empty instance and then copy the
        /// dependency property values onto it, so it must return RibbonTheme for copies to keep the
        /// derived type.
        /// </summary>
        protected override Freezable CreateInstanceCore() {
            return new RibbonTheme();
        }

        /// <summary>
        /// The default is null, so an unset brush reads as null; the last null means there is no
        /// property-changed callback, and changes surface only through the Freezable's Changed
        /// event.
        /// </summary>
        public static readonly DependencyProperty TabBarBorderProperty = DependencyProperty.Register("TabBarBorder", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, null));

        public static readonly DependencyProperty TabBarBackgroundProperty = DependencyProperty.Register("TabBarBackground", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, null));

        /// <summary>
        /// Registered as GradientBrush, so SetValue with a SolidColorBrush fails type validation
        /// and throws ArgumentException.
        /// </summary>
        public static readonly DependencyProperty PanelBarBackgroundProperty = DependencyProperty.Register("PanelBarBackground", typeof(GradientBrush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, null));

        public static readonly DependencyProperty TabHeaderForegroundProperty = DependencyProperty.Register("TabHeaderForeground", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, null));

        public static readonly DependencyProperty SelectedTabHeaderForegroundProperty = DependencyProperty.Register("SelectedTabHeaderForeground", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, null));

        public static readonly DependencyProperty PanelOuterBorderProperty = DependencyProperty.Register("PanelOuterBorder", typeof(Brush), typeof(RibbonTheme), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, null));
        
        [Autodesk.Windows.PrivateUseOnly]
        [System.ComponentModel.DefaultValue(null)]
        public Brush TabBarBorder {
            // The cast cannot fail, since registration limits stored values to Brush or null.
            get { return (Brush)GetValue(TabBarBorderProperty); }
            // Once the theme is frozen, SetValue throws InvalidOperationException.
            set { SetValue(TabBarBorderProperty, value); }
        }

        
        [System.ComponentModel.DefaultValue(null)]
        [Autodesk.Windows.PrivateUseOnly]
        public Brush TabBarBackground {
            get { return (Brush)GetValue(TabBarBackgroundProperty); }
            set { SetValue(TabBarBackgroundProperty, value); }
        }

        
        [System.ComponentModel.DefaultValue(null)]
        [Autodesk.Windows.PrivateUseOnly]
        public GradientBrush PanelBarBackground {
            get { return (GradientBrush)GetValue(PanelBarBackgroundProperty); }
            set { SetValue(PanelBarBackgroundProperty, value); }
        }

        
        [System.ComponentModel.DefaultValue(null)]
        [Autodesk.Windows.PrivateUseOnly]
        public Brush TabHeaderForeground {
            get { return (Brush)GetValue(TabHeaderForegroundProperty); }
            set { SetValue(TabHeaderForegroundProperty, value); }
        }

        
        [System.ComponentModel.DefaultValue(null)]
        [Autodesk.Windows.PrivateUseOnly]
        public Brush SelectedTabHeaderForeground {
            get { return (Brush)GetValue(SelectedTabHeaderForegroundProperty); }
            set { SetValue(SelectedTabHeaderForegroundProperty, value); }
        }

        
        [Autodesk.Windows.PrivateUseOnly]
        [System.ComponentModel.DefaultValue(null)]
        public Brush PanelOuterBorder {
            get { return (Brush)GetValue(PanelOuterBorderProperty); }
            set { SetValue(PanelOuterBorderProperty, value); }
        }

        /// <summary>
        /// Starts null, so MainTab returns null until it is first set, even though the setter
        /// rejects null.
        /// </summary>
        Autodesk.Internal.Windows.TabTheme mTabTheme;
        [System.ComponentModel.DefaultValue(null)]
        internal Autodesk.Internal.Windows.TabTheme MainTab {
            get {
                return mTabTheme;
            }
            set {
                // Only assignment is guarded; the DefaultValue attribute above does not give a
                // default value at runtime.
                if (value==null)
                    throw new ArgumentNullException("value");
                mTabTheme = value;
            }
        }
    }
}
