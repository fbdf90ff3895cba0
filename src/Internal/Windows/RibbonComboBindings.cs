/*
 * Keeps an optional replacement binding for a RibbonCombo's EditableText on the combo's Bindings
 * object, when that object is a RibbonComboBindings. SetEditableTextBinding stores the binding,
 * creating the bindings object through CreateBindings on first use. GetEditableTextBinding returns
 * the stored binding or, if none is stored, a new Binding to the combo's own EditableText
 * property. The try methods never read or write a value: once a binding is stored they throw
 * InvalidOperationException, and otherwise they return false.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.Internal.Windows
{
	internal class RibbonComboBindings : RibbonListBindings
	{
		#region EditableText
		private BindingBase EditableTextBinding
		{
			get;
			set;
		}

		public static bool TryGetEditableText(Autodesk.Windows.RibbonCombo o, out object value)
		{
			var binding = o.Bindings as RibbonComboBindings;
			if (binding != null && binding.EditableTextBinding != null)
			{
				throw new InvalidOperationException("Binding is active.");
			}

			value = null;
			return false;
		}

		public static bool TrySetEditableText(Autodesk.Windows.RibbonCombo o, object value)
		{
			Autodesk.Internal.Windows.RibbonComboBindings binding = o.Bindings as RibbonComboBindings;
			if (binding != null && binding.EditableTextBinding != null)
			{
				throw new InvalidOperationException("Binding is active.");
			}

			return false;
		}

		public static System.Windows.Data.BindingBase GetEditableTextBinding(Autodesk.Windows.RibbonCombo o)
		{
			var binding = o.Bindings as RibbonComboBindings;
			if (binding == null || binding.EditableTextBinding == null)
			{
                return new Binding() { Source = o, Path = new PropertyPath("EditableText") };
			}

			return binding.EditableTextBinding;
		}

		public static void SetEditableTextBinding(Autodesk.Windows.RibbonCombo o, System.Windows.Data.BindingBase bind)
		{
			var binding = o.Bindings as RibbonComboBindings;
			if (binding == null)
			{
				// The as-cast gives null unless CreateBindings returns a RibbonComboBindings, so
				// the assignment below relies on getting that type back.
				binding = o.CreateBindings() as RibbonComboBindings;
			}
			binding.EditableTextBinding = bind;
		}

		public static bool HasEditableTextBinding(Autodesk.Windows.RibbonCombo o)
		{
			Autodesk.Internal.Windows.RibbonComboBindings binding = o.Bindings as RibbonComboBindings;
			if (binding == null || binding.EditableTextBinding == null)
			{
				return false;
			}

			return true;
		}

		#endregion
	}
}
