/*
 * Stores optional replacement bindings for a RibbonSpinner's Change and Value on the spinner's
 * Bindings object, and declares ChangeProperty and ValueProperty as the dependency properties
 * those bindings are applied through. While a binding is stored, TryGet and TrySet pass the work
 * to RibbonItemBindings.GetValue or SetValue with the matching property and return true. Otherwise
 * they return false, and the getter sets its value to null. Set methods create the bindings object
 * through CreateBindings when the spinner has none, and Get methods fall back to a new Binding on
 * the spinner's own property.
 */
using System.Windows;
using System.Windows.Data;

namespace Autodesk.Internal.Windows
{
	internal class RibbonSpinnerBindings : RibbonItemBindings
	{
        /// <summary>
        /// Both properties are typed object and share
        /// RibbonItemBindings.OnDependencyPropertyChanged as their change callback, so they accept
        /// a value of any type.
        /// </summary>
        public static readonly DependencyProperty ChangeProperty = DependencyProperty.Register("Change", typeof(object), typeof(RibbonSpinnerBindings), new PropertyMetadata(new PropertyChangedCallback(RibbonItemBindings.OnDependencyPropertyChanged)));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(RibbonSpinnerBindings), new PropertyMetadata(new PropertyChangedCallback(RibbonItemBindings.OnDependencyPropertyChanged)));

        #region Change
        private BindingBase ChangeBinding
		{
			get;
			set;
		}

		public static new bool TryGetChange(Autodesk.Windows.RibbonSpinner o, out object value)
		{
			Autodesk.Internal.Windows.RibbonSpinnerBindings binding = o.Bindings as RibbonSpinnerBindings;
			if (binding != null && binding.ChangeBinding != null)
			{
				value = RibbonItemBindings.GetValue(binding, ChangeProperty, binding.ChangeBinding);
				return true;
			}

			value = null;
			return false;
		}

		public static new bool TrySetChange(Autodesk.Windows.RibbonSpinner o, object value)
		{
            RibbonSpinnerBindings binding = o.Bindings as RibbonSpinnerBindings;
			if (binding != null && binding.ChangeBinding != null)
			{
				RibbonItemBindings.SetValue(binding, ChangeProperty, binding.ChangeBinding, value);
				return true;
			}

			return false;
		}

		public static new System.Windows.Data.BindingBase GetChangeBinding(Autodesk.Windows.RibbonSpinner o)
		{
            RibbonSpinnerBindings binding = o.Bindings as RibbonSpinnerBindings;
			// This check and the ?? below together return the default when there is no bindings
			// object or it holds no Change binding. That is the same outcome as the combined test
			// in the other classes.
			if (binding == null)
			{
                return new Binding() { Source = o, Path = new PropertyPath("Change") };
			}

			return binding.ChangeBinding ?? new Binding() { Source = o, Path = new PropertyPath("Change") };
		}

		public static new void SetChangeBinding(Autodesk.Windows.RibbonSpinner o, System.Windows.Data.BindingBase bind)
		{
			var binding = o.Bindings as RibbonSpinnerBindings;
			if (binding == null)
			{
				// CreateBindings must return a RibbonSpinnerBindings; otherwise the as-cast gives
				// null and the assignment throws.
				binding = o.CreateBindings() as RibbonSpinnerBindings;
			}
			binding.ChangeBinding = bind;
		}
		#endregion


		#region Value
		private BindingBase ValueBinding
		{
			get;
			set;
		}

		public static new bool TryGetValue(Autodesk.Windows.RibbonSpinner o, out object value)
		{
			Autodesk.Internal.Windows.RibbonSpinnerBindings binding = o.Bindings as RibbonSpinnerBindings;
			if (binding != null && binding.ValueBinding != null)
			{
				value = RibbonItemBindings.GetValue(binding, ValueProperty, binding.ValueBinding);
				return true;
			}

			value = null;
			return false;
		}

		public static new bool TrySetValue(Autodesk.Windows.RibbonSpinner o, object value)
		{
			Autodesk.Internal.Windows.RibbonSpinnerBindings binding = o.Bindings as RibbonSpinnerBindings;
			if (binding != null && binding.ValueBinding != null)
			{
				RibbonItemBindings.SetValue(binding, ValueProperty, binding.ValueBinding, value);
				return true;
			}

			return false;
		}

		public static new System.Windows.Data.BindingBase GetValueBinding(Autodesk.Windows.RibbonSpinner o)
		{
			var binding = o.Bindings as RibbonSpinnerBindings;
			if (binding == null)
			{
				return new Binding() { Source = o, Path = new PropertyPath("Value") };
			}

			// Without a stored Value binding, a new default Binding is built on every call, so it
			// never equals an earlier result by reference.
			return binding.ValueBinding ?? new Binding() { Source = o, Path = new PropertyPath("Value") };
		}

		public static new void SetValueBinding(Autodesk.Windows.RibbonSpinner o, System.Windows.Data.BindingBase bind)
		{
			var binding = o.Bindings as RibbonSpinnerBindings;
			if (binding == null)
			{
				binding = o.CreateBindings() as RibbonSpinnerBindings;
			}
			binding.ValueBinding = bind;
		}
		#endregion
	}
}
