/*
 * Holds an optional binding that replaces a RibbonListButton's Current value, stored on the
 * button's Bindings object when that object is a RibbonListButtonBindings. SetCurrentBinding
 * stores the binding, creating the object through CreateBindings if needed. While the binding is
 * set, TryGetCurrent and TrySetCurrent read and write through RibbonItemBindings.GetValue and
 * SetValue with CurrentProperty and return true; otherwise they return false.
 */
using System.Windows;
using System.Windows.Data;

namespace Autodesk.Internal.Windows
{
    internal class RibbonListButtonBindings : RibbonCommandItemBindings
    {
        /// <summary>
        /// Unlike the same-named property in RibbonListBindings, this registration passes
        /// RibbonItemBindings.OnDependencyPropertyChanged as its change callback. The name Current
        /// can be registered again here because the owner type is different.
        /// </summary>
        public static readonly DependencyProperty CurrentProperty = DependencyProperty.Register("Current", typeof(object), typeof(RibbonListButtonBindings), new PropertyMetadata(new PropertyChangedCallback(RibbonItemBindings.OnDependencyPropertyChanged)));

        #region Current

        private BindingBase CurrentBinding
        {
            get;
            set;
        }

        public static new bool TryGetCurrent(Autodesk.Windows.RibbonListButton o, out object value)
        {
            Autodesk.Internal.Windows.RibbonListButtonBindings binding = o.Bindings as RibbonListButtonBindings;
            if (binding != null && binding.CurrentBinding != null)
            {
                value = RibbonItemBindings.GetValue(binding, CurrentProperty, binding.CurrentBinding);
                return true;
            }

            value = null;
            return false;
        }

        public static new bool TrySetCurrent(Autodesk.Windows.RibbonListButton o, object value)
        {
            Autodesk.Internal.Windows.RibbonListButtonBindings binding = o.Bindings as RibbonListButtonBindings;
            if (binding != null && binding.CurrentBinding != null)
            {
                RibbonItemBindings.SetValue(binding, CurrentProperty, binding.CurrentBinding, value);
                return true;
            }

            return false;
        }

        public static new System.Windows.Data.BindingBase GetCurrentBinding(Autodesk.Windows.RibbonListButton o)
        {
            var binding = o.Bindings as RibbonListButtonBindings;
            if (binding == null || binding.CurrentBinding == null)
            {
                // Without a stored binding, the default is a new Binding to the button's own
                // Current property, built again on each call.
                return new Binding() { Source = o, Path = new PropertyPath("Current") };
            }

            return binding.CurrentBinding;
        }

        public static void SetCurrentBinding(Autodesk.Windows.RibbonListButton o, System.Windows.Data.BindingBase bind)
        {
            var binding = o.Bindings as RibbonListButtonBindings;
            if (binding == null)
            {
                // CreateBindings must return a RibbonListButtonBindings, or the as-cast gives null
                // and the next line cannot assign.
                binding = o.CreateBindings() as RibbonListButtonBindings;
            }
            binding.CurrentBinding = bind;
        }

        public static bool HasCurrentBinding(Autodesk.Windows.RibbonListButton o)
        {
            var binding = o.Bindings as RibbonListButtonBindings;
            if (binding == null || binding.CurrentBinding == null)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
