/*
 * Keeps optional replacement bindings for a RibbonSlider's Value, TextBox1Text, Minimum and
 * Maximum on the slider's Bindings object. Each Set method stores one, creating the object through
 * CreateBindings when the slider has none. Each Get method returns the stored binding or a new
 * Binding to the slider's property of the same name. The try methods never read or write through a
 * binding: with one stored they throw InvalidOperationException, and without one they return false
 * with a default of 0 or null.
 */
using System;
using System.Windows.Data;

namespace Autodesk.Internal.Windows
{
    internal class RibbonSliderBindings : RibbonItemBindings
    {
        #region Value
        /// <summary>
        /// Set by SetValueBinding. Once it is non-null, TryGetValue and TrySetValue throw instead
        /// of returning false.
        /// </summary>
        private BindingBase ValueBinding { get; set; }

        public static bool TryGetValue(RibbonSlider o, out double value)
        {
            RibbonSliderBindings b = o.Bindings as RibbonSliderBindings;
            if (b != null && b.ValueBinding != null)
            {
                // The exception is thrown only when a bindings object of this type exists and
                // holds a Value binding. A slider whose Bindings is null or of some other type
                // falls through to false.
                throw new InvalidOperationException("Binding is already set.");
            }

            // Zero here is only the out default that comes with false, not a bound value.
            value = 0d;
            return false;
        }

        public static bool TrySetValue(RibbonSlider o, double value)
        {
            RibbonSliderBindings b = o.Bindings as RibbonSliderBindings;
            if (b != null && b.ValueBinding != null)
            {
                throw new InvalidOperationException("Binding is already set.");
            }

            // In this path the given value is dropped and only false is returned.
            return false;
        }

        public static new System.Windows.Data.BindingBase GetValueBinding(RibbonSlider o)
        {
            RibbonSliderBindings b = o.Bindings as RibbonSliderBindings;
            if (b == null || b.ValueBinding == null)
            {
                // A new Binding is built on each call, with the slider as Source and its own Value
                // property as path. Nothing is stored, so later Get calls build another one.
                return new Binding() { Source = o, Path = new System.Windows.PropertyPath("Value") };
            }

            return b.ValueBinding;
        }

        public static new void SetValueBinding(RibbonSlider o, System.Windows.Data.BindingBase bind)
        {
            var binding = o.Bindings as RibbonSliderBindings;
            if (binding == null)
            {
                // CreateBindings must return a RibbonSliderBindings, or the as-cast yields null
                // and the assignment throws NullReferenceException.
                binding = o.CreateBindings() as RibbonSliderBindings;
            }
            // Passing null clears the slot, so the try methods return false again and
            // GetValueBinding goes back to its default.
            binding.ValueBinding = bind;
        }

        #endregion


        #region TextBox1Text
        private BindingBase TextBox1TextBinding { get; set; }

        public static bool TryGetTextBox1Text(RibbonSlider o, out string value)
        {
            RibbonSliderBindings b = o.Bindings as RibbonSliderBindings;
            if (b != null && b.TextBox1TextBinding != null)
            {
                throw new InvalidOperationException("Binding is already set.");
            }

            // When no binding is stored, the text defaults to null rather than an empty string.
            value = null;
            return false;
        }

        public static bool TrySetTextBox1Text(RibbonSlider o, string value)
        {
            RibbonSliderBindings b = o.Bindings as RibbonSliderBindings;
            if (b != null && b.TextBox1TextBinding != null)
            {
                throw new InvalidOperationException("Binding is already set.");
            }

            return false;
        }

        public static System.Windows.Data.BindingBase GetTextBox1TextBinding(RibbonSlider o)
        {
            RibbonSliderBindings b = o.Bindings as RibbonSliderBindings;
            if (b == null || b.TextBox1TextBinding == null)
            {
                // TextBox1Text is used as the property path exactly as written, so the slider
                // needs a property with exactly that name for the default to resolve.
                return new Binding() { Source = o, Path = new System.Windows.PropertyPath("TextBox1Text") };
            }

            return b.TextBox1TextBinding;
        }

        public static void SetTextBox1TextBinding(RibbonSlider o, System.Windows.Data.BindingBase bind)
        {
            var binding = o.Bindings as RibbonSliderBindings;
            if (binding == null)
            {
                binding = o.CreateBindings() as RibbonSliderBindings;
            }
            binding.TextBox1TextBinding = bind;
        }
        #endregion


        #region Minimum
        private BindingBase MinimumBinding { get; set; }

        public static bool TryGetMinimum(RibbonSlider o, out double value)
        {
            RibbonSliderBindings b = o.Bindings as RibbonSliderBindings;
            if (b != null && b.MinimumBinding != null)
            {
                // Same rule as for Value: a stored Minimum binding makes both try methods throw.
                throw new InvalidOperationException("Binding is already set.");
            }

            value = 0d;
            return false;
        }

        public static bool TrySetMinimum(RibbonSlider o, double value)
        {
            RibbonSliderBindings b = o.Bindings as RibbonSliderBindings;
            if (b != null && b.MinimumBinding != null)
            {
                throw new InvalidOperationException("Binding is already set.");
            }

            return false;
        }

        public static System.Windows.Data.BindingBase GetMinimumBinding(RibbonSlider o)
        {
            RibbonSliderBindings b = o.Bindings as RibbonSliderBindings;
            if (b == null || b.MinimumBinding == null)
            {
                // The default binds to the slider's own Minimum; the Maximum region below does the
                // same with its own slot.
                return new Binding() { Source = o, Path = new System.Windows.PropertyPath("Minimum") };
            }

            return b.MinimumBinding;
        }

        public static void SetMinimumBinding(RibbonSlider o, System.Windows.Data.BindingBase bind)
        {
            var binding = o.Bindings as RibbonSliderBindings;
            if (binding == null)
            {
                binding = o.CreateBindings() as RibbonSliderBindings;
            }
            binding.MinimumBinding = bind;
        }
        #endregion


        #region Maximum
        private BindingBase MaximumBinding { get; set; }

        public static bool TryGetMaximum(RibbonSlider o, out double value)
        {
            RibbonSliderBindings b = o.Bindings as RibbonSliderBindings;
            if (b != null && b.MaximumBinding != null)
            {
                throw new InvalidOperationException("Binding is already set.");
            }

            value = 0d;
            return false;
        }

        public static bool TrySetMaximum(RibbonSlider o, double value)
        {
            RibbonSliderBindings b = o.Bindings as RibbonSliderBindings;
            if (b != null && b.MaximumBinding != null)
            {
                throw new InvalidOperationException("Binding is already set.");
            }

            return false;
        }

        public static System.Windows.Data.BindingBase GetMaximumBinding(RibbonSlider o)
        {
            RibbonSliderBindings b = o.Bindings as RibbonSliderBindings;
            if (b == null || b.MaximumBinding == null)
            {
                return new Binding() { Source = o, Path = new System.Windows.PropertyPath("Maximum") };
            }

            return b.MaximumBinding;
        }

        public static void SetMaximumBinding(RibbonSlider o, System.Windows.Data.BindingBase bind)
        {
            var binding = o.Bindings as RibbonSliderBindings;
            if (binding == null)
            {
                binding = o.CreateBindings() as RibbonSliderBindings;
            }
            // Minimum and Maximum bindings are stored independently; nothing here checks that
            // Minimum stays at or below Maximum.
            binding.MaximumBinding = bind;
        }
        #endregion

    }
}
