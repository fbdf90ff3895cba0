/*
 * Holds one menu background brush as a dependency property on a Freezable, with a null default and
 * CreateInstanceCore returning a fresh instance for cloning.
 */
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using Autodesk;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    internal class ApplicationMenuTheme : Freezable
    {
        public ApplicationMenuTheme() { }
        protected override Freezable CreateInstanceCore()
        {

            return new ApplicationMenuTheme();

        }

        /// <summary>
        /// The identifier is registered with the name "Background" and owner type RibbonTheme; the
        /// Background wrapper below stores its value on this instance through it.
        /// </summary>
        public static readonly DependencyProperty MenuBackgroundProperty = DependencyProperty.Register("Background",
                                                                                        typeof(Brush), typeof(RibbonTheme),
                                                                                        new FrameworkPropertyMetadata(null,
                                                                                        FrameworkPropertyMetadataOptions.AffectsRender));

        [DefaultValue(null)]
        public Brush Background
        {
            get
            {
                return (Brush)GetValue(MenuBackgroundProperty);
            }
            set
            {
                SetValue(MenuBackgroundProperty, value);
            }
        }

    }
}
