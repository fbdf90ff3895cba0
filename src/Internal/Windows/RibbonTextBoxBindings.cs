/*
 * Holds optional replacement bindings for a RibbonTextBox's TextValue and CommandHandler on the
 * text box's Bindings object, with a dependency property for each that its binding is applied
 * through. While a binding is stored, the try methods go through RibbonItemBindings.GetValue or
 * SetValue and return true; otherwise they return false. Set methods create the bindings object
 * through CreateBindings if the text box has none. Get methods return the stored binding or a new
 * Binding to the text box's own property, and Has methods report whether a binding is stored.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Autodesk.Internal.Windows
{
	internal class RibbonTextBoxBindings : RibbonItemBindings
	{
		// Autodesk.Windows.RibbonTextBox
		#region TextValue
		public static readonly DependencyProperty TextValueProperty = DependencyProperty.Register("TextValue", typeof(object), typeof(RibbonTextBoxBindings));

		private BindingBase TextValueBinding
		{
			get;
			set;
		}

		public static new bool TryGetTextValue(Autodesk.Windows.RibbonTextBox o, out string value)
		{
			var binding = o.Bindings as RibbonTextBoxBindings;
			if (binding != null && binding.TextValueBinding != null)
			{
				// TextValueProperty is typed object, so the explicit string cast throws
				// InvalidCastException if the bound value is of another type; a null value passes
				// through as null.
				value = (string)RibbonItemBindings.GetValue(binding, TextValueProperty, binding.TextValueBinding);
				return true;
			}

			value = null;
			return false;
		}

		public static new bool TrySetTextValue(Autodesk.Windows.RibbonTextBox o, string value)
		{
			var binding = o.Bindings as RibbonTextBoxBindings;
			if (binding != null && binding.TextValueBinding != null)
			{
				RibbonItemBindings.SetValue(binding, TextValueProperty, binding.TextValueBinding, value);
				return true;
			}

			return false;
		}

		public static new System.Windows.Data.BindingBase GetTextValueBinding(Autodesk.Windows.RibbonTextBox o)
		{
			var binding = o.Bindings as RibbonTextBoxBindings;
			if (binding == null || binding.TextValueBinding == null)
			{
                return new Binding() { Source = o, Path = new PropertyPath("TextValue") };
			}

			return binding.TextValueBinding;
		}

		public static new void SetTextValueBinding(Autodesk.Windows.RibbonTextBox o, System.Windows.Data.BindingBase binding)
		{
			var bind = o.Bindings as RibbonTextBoxBindings;
			if (bind == null)
			{
				// CreateBindings must return a RibbonTextBoxBindings, otherwise the as-cast gives
				// null and the assignment throws.
				bind = o.CreateBindings() as RibbonTextBoxBindings;
			}
			bind.TextValueBinding = binding;
		}

		public static new bool HasTextValueBinding(Autodesk.Windows.RibbonTextBox o)
		{
			var binding = o.Bindings as RibbonTextBoxBindings;
			if (binding == null || binding.TextValueBinding == null)
			{
				return false;
			}

			return true;
		}
		#endregion


		#region CommandHandler
		/// <summary>
		/// It is typed ICommand and, like TextValueProperty, registered without a change callback.
		/// </summary>
		public static readonly DependencyProperty CommandHandlerProperty = DependencyProperty.Register("CommandHandler", typeof(ICommand), typeof(RibbonTextBoxBindings));

		private BindingBase CommandHandlerBinding
		{
			get;
			set;
		}

		public static new bool TryGetCommandHandler(Autodesk.Windows.RibbonTextBox o, out ICommand value)
		{
			var binding = o.Bindings as RibbonTextBoxBindings;
			if (binding != null && binding.CommandHandlerBinding != null)
			{
				// The explicit cast throws InvalidCastException for a result that is not an
				// ICommand, and lets null through.
				value = (ICommand)RibbonItemBindings.GetValue(binding, CommandHandlerProperty, binding.CommandHandlerBinding);
				return true;
			}

			value = null;
			return false;
		}

		public static new bool TrySetCommandHandler(Autodesk.Windows.RibbonTextBox o, ICommand value)
		{
			var binding = o.Bindings as RibbonTextBoxBindings;
			if (binding != null && binding.CommandHandlerBinding != null)
			{
				RibbonItemBindings.SetValue(binding, CommandHandlerProperty, binding.CommandHandlerBinding, value);
				return true;
			}

			return false;
		}

		public static new System.Windows.Data.BindingBase GetCommandHandlerBinding(Autodesk.Windows.RibbonTextBox o)
		{
			var binding = o.Bindings as RibbonTextBoxBindings;
			if (binding == null || binding.CommandHandlerBinding == null)
			{
                // The default binds to the text box's own CommandHandler; it is built again on
                // each call and never stored.
                return new Binding() { Source = o, Path = new PropertyPath("CommandHandler") };
			}

			return binding.CommandHandlerBinding;
		}

		public static new void SetCommandHandlerBinding(Autodesk.Windows.RibbonTextBox o, System.Windows.Data.BindingBase binding)
		{
			var bind = o.Bindings as RibbonTextBoxBindings;
			if (bind == null)
			{
				bind = o.CreateBindings() as RibbonTextBoxBindings;
			}
			bind.CommandHandlerBinding = binding;
		}

		/// <summary>
		/// Counts only a stored binding, not the default that GetCommandHandlerBinding returns.
		/// </summary>
		public static new bool HasCommandHandlerBinding(Autodesk.Windows.RibbonTextBox o)
		{
			var binding = o.Bindings as RibbonTextBoxBindings;
			if (binding == null || binding.CommandHandlerBinding == null)
			{
				return false;
			}

			return true;
		}
		#endregion
	}
}
