/*
 * Stores replacement bindings for a RibbonList on its Bindings object, with one private slot per
 * bound aspect: the current item, the items source, the command handler and the parts an item
 * template shows. Each Set method fetches that object, creating it through CreateBindings when the
 * list has none, and writes the slot; passing null empties the slot again. Each Get method returns
 * the stored binding or builds a new default, so callers always receive a non-null binding. Only
 * Current is read and written through a binding, using the base-class helpers and CurrentProperty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Autodesk.Internal.Windows
{
	internal class RibbonListBindings : RibbonItemBindings
	{
		#region Current

		/// <summary>
		/// Holds the binding set through SetCurrentBinding. While it is non-null, TryGetCurrent and
		/// TrySetCurrent go through it instead of returning false.
		/// </summary>
		private BindingBase CurrentBinding
		{
			get;
			set;
		}

		public static new bool TryGetCurrent(Autodesk.Windows.RibbonList o, out object value)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding != null && binding.CurrentBinding != null)
			{
				// The value comes from RibbonItemBindings.GetValue, given this bindings object,
				// CurrentProperty and the stored binding, so this method does not consult the
				// list's own Current.
				value = RibbonItemBindings.GetValue(binding, CurrentProperty, binding.CurrentBinding);
				return true;
			}

			// With no bindings object or no stored binding, value is null and false reports that
			// nothing was read.
			value = null;
			return false;
		}

		public static new bool TrySetCurrent(Autodesk.Windows.RibbonList o, object value)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding != null && binding.CurrentBinding != null)
			{
				RibbonItemBindings.SetValue(binding, CurrentProperty, binding.CurrentBinding, value);
				return true;
			}

			return false;
		}

		public static new System.Windows.Data.BindingBase GetCurrentBinding(Autodesk.Windows.RibbonList o)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null || binding.CurrentBinding == null)
			{
                // The default is a new Binding on each call, bound to the list's own Current
                // property. It is not stored, so two calls return different objects and
                // HasCurrentBinding stays false.
                return new Binding() { Source = o, Path = new PropertyPath("Current") };
			}

			return binding.CurrentBinding;
		}

		public static new void SetCurrentBinding(Autodesk.Windows.RibbonList o, System.Windows.Data.BindingBase bind)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null)
			{
				// The as-cast yields null unless CreateBindings returns a RibbonListBindings, so
				// the assignment below needs that type back.
				binding = o.CreateBindings() as RibbonListBindings;
			}
			// Assigning null here clears the slot; after that, Has returns false and Get falls
			// back to its default.
			binding.CurrentBinding = bind;
		}

		public static new bool HasCurrentBinding(Autodesk.Windows.RibbonList o)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null || binding.CurrentBinding == null)
			{
				return false;
			}

			return true;
		}

		#endregion


		#region ItemTemplateImage
		/// <summary>
		/// This region has no Try or Has methods, so the slot is only stored by the Set method and
		/// returned by the Get method.
		/// </summary>
		private BindingBase ItemTemplateImageBinding
		{
			get;
			set;
		}

		public static new BindingBase GetItemTemplateImageBinding(Autodesk.Windows.RibbonList o)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null || binding.ItemTemplateImageBinding == null)
			{
				// PriorityBinding tries its child bindings in order, so LargeImage is used first
				// and Image only when the LargeImage path gives no usable value. Neither child has
				// a Source, so both resolve against the DataContext of the element the binding is
				// applied to.
				return new PriorityBinding() { Bindings = { new Binding("LargeImage"), new Binding("Image") } };
			}

			return binding.ItemTemplateImageBinding;
		}

		public static new void SetItemTemplateImageBinding(Autodesk.Windows.RibbonList o, System.Windows.Data.BindingBase bind)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null)
			{
				binding = o.CreateBindings() as RibbonListBindings;
			}
			binding.ItemTemplateImageBinding = bind;
		}
		#endregion


		#region ItemTemplateText
		private BindingBase ItemTemplateTextBinding
		{
			get;
			set;
		}

		public static new BindingBase GetItemTemplateTextBinding(Autodesk.Windows.RibbonList o)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null || binding.ItemTemplateTextBinding == null)
			{
				// Like the other item-template defaults, this path has no Source, so it reads Text
				// from the target's DataContext rather than from the list.
				return new Binding("Text");
			}

			return binding.ItemTemplateTextBinding;
		}

		public static new void SetItemTemplateTextBinding(Autodesk.Windows.RibbonList o, System.Windows.Data.BindingBase bind)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null)
			{
				binding = o.CreateBindings() as RibbonListBindings;
			}
			binding.ItemTemplateTextBinding = bind;
		}
		#endregion


		#region ItemTemplateId
		private BindingBase ItemTemplateIdBinding
		{
			get;
			set;
		}


		public static new BindingBase GetItemTemplateIdBinding(Autodesk.Windows.RibbonList o)
		{
            var binding = o.Bindings as RibbonListBindings;
			if (binding == null || binding.ItemTemplateIdBinding == null)
			{
				return new Binding("Id");
			}

			return binding.ItemTemplateIdBinding;
		}

		public static new void SetItemTemplateIdBinding(Autodesk.Windows.RibbonList o, System.Windows.Data.BindingBase bind)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null)
			{
				binding = o.CreateBindings() as RibbonListBindings;
			}
			binding.ItemTemplateIdBinding = bind;
		}
		#endregion


		#region ItemTemplateIsEnabled
		private BindingBase ItemTemplateIsEnabledBinding
		{
			get;
			set;
		}

		public static new BindingBase GetItemTemplateIsEnabledBinding(Autodesk.Windows.RibbonList o)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null || binding.ItemTemplateIsEnabledBinding == null)
			{
				// Reads IsEnabled from the target's DataContext, not from the list itself.
				return new Binding("IsEnabled");
			}

			return binding.ItemTemplateIsEnabledBinding;
		}

		public static new void SetItemTemplateIsEnabledBinding(Autodesk.Windows.RibbonList o, System.Windows.Data.BindingBase bind)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null)
			{
				binding = o.CreateBindings() as RibbonListBindings;
			}
			binding.ItemTemplateIsEnabledBinding = bind;
		}
		#endregion


		#region ItemTemplateToolTip
		private BindingBase ItemTemplateToolTipBinding
		{
			get;
			set;
		}

		public static new BindingBase GetItemTemplateToolTipBinding(Autodesk.Windows.RibbonList o)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null || binding.ItemTemplateToolTipBinding == null)
			{
				return new Binding("ToolTip");
			}

			return binding.ItemTemplateToolTipBinding;
		}

		public static new void SetItemTemplateToolTipBinding(Autodesk.Windows.RibbonList o, System.Windows.Data.BindingBase bind)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null)
			{
				binding = o.CreateBindings() as RibbonListBindings;
			}
			binding.ItemTemplateToolTipBinding = bind;
		}
		#endregion


		#region ItemTemplateShowOverlayImage
		private BindingBase ItemTemplateShowOverlayImageBinding
		{
			get;
			set;
		}

		public static new BindingBase GetItemTemplateShowOverlayImageBinding(Autodesk.Windows.RibbonList o)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null || binding.ItemTemplateShowOverlayImageBinding == null)
			{
				// BooleanToVisibilityConverter maps true to Visibility.Visible and false to
				// Visibility.Collapsed, so a bound element shows the overlay only when
				// ShowOverlayImage is true.
				return new Binding("ShowOverlayImage") { Converter = new BooleanToVisibilityConverter() };
			}

			return binding.ItemTemplateShowOverlayImageBinding;
		}

		public static new void SetItemTemplateShowOverlayImageBinding(Autodesk.Windows.RibbonList o, System.Windows.Data.BindingBase bind)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null)
			{
				binding = o.CreateBindings() as RibbonListBindings;
			}
			binding.ItemTemplateShowOverlayImageBinding = bind;
		}
		#endregion


		#region ItemTemplateOverlayImage
		private BindingBase ItemTemplateOverlayImageBinding
		{
			get;
			set;
		}

		public static new BindingBase GetItemTemplateOverlayImageBinding(Autodesk.Windows.RibbonList o)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null || binding.ItemTemplateOverlayImageBinding == null)
			{
				return new Binding("OverlayImage");
			}

			return binding.ItemTemplateOverlayImageBinding;
		}

		public static new void SetItemTemplateOverlayImageBinding(Autodesk.Windows.RibbonList o, System.Windows.Data.BindingBase bind)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null)
			{
				binding = o.CreateBindings() as RibbonListBindings;
			}
			binding.ItemTemplateOverlayImageBinding = bind;
		}
		#endregion


		#region ItemsSource
		private BindingBase ItemsSourceBinding
		{
			get;
			set;
		}

        public static new System.Windows.Data.BindingBase GetItemsSourceBinding(Autodesk.Windows.RibbonList o)
		{
            RibbonListBindings binding = o.Bindings as RibbonListBindings;
            if (binding == null || binding.ItemsSourceBinding == null)
			{
                // The default binds to the list's Items property, not to a property named
                // ItemsSource.
                return new System.Windows.Data.Binding() { Source = o, Path = new System.Windows.PropertyPath("Items") };
			}

			return binding.ItemsSourceBinding;
		}

        public static new void SetItemsSourceBinding(Autodesk.Windows.RibbonList rl, System.Windows.Data.BindingBase binding)
        {
            RibbonListBindings b = rl.Bindings as RibbonListBindings;
            if (b == null)
            {
                b = rl.CreateBindings() as RibbonListBindings;
            }
            b.ItemsSourceBinding = binding;
        }

        /// <summary>
        /// Counts only a stored binding; the default that GetItemsSourceBinding builds does not
        /// count.
        /// </summary>
        public static new bool HasItemsSourceBinding(Autodesk.Windows.RibbonList o)
        {
            RibbonListBindings binding = o.Bindings as RibbonListBindings;
            if (binding == null || binding.ItemsSourceBinding == null)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region CommandHandler
        private BindingBase CommandHandlerBinding
		{
			get;
			set;
		}

		public static new BindingBase GetCommandHandlerBinding(Autodesk.Windows.RibbonList o)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null || binding.CommandHandlerBinding == null)
			{
                return new Binding() { Source = o, Path = new PropertyPath("CommandHandler") };
			}

			return binding.CommandHandlerBinding;
		}

		public static new void SetCommandHandlerBinding(Autodesk.Windows.RibbonList o, System.Windows.Data.BindingBase bind)
		{
			var binding = o.Bindings as RibbonListBindings;
			if (binding == null)
			{
				binding = o.CreateBindings() as RibbonListBindings;
			}
			binding.CommandHandlerBinding = bind;
		}
		#endregion

        /// <summary>
        /// It is registered without PropertyMetadata, so no change callback runs when its value
        /// changes, unlike the spinner and list-button properties. TryGetCurrent and TrySetCurrent
        /// use it as the property the stored binding is applied through.
        /// </summary>
        public static readonly DependencyProperty CurrentProperty = DependencyProperty.Register("Current", typeof(object), typeof(RibbonListBindings));
    }
}
