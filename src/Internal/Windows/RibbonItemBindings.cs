/*
 * Gives each ribbon item an optional WPF binding for four values: enabled state, small image,
 * large image and caption. A value is read or written by attaching its binding to a matching
 * dependency property on a RibbonItemBindings instance the first time it is used. The static Try*
 * methods return false when the item has no bindings object or no binding for that value, so
 * callers keep using their own stored value. Get*Binding falls back to a new binding onto the
 * item's own property of the same name. Every change to the four properties is forwarded to
 * DependencyPropertyChanged subscribers.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using Autodesk.Windows;

using IPropertyChangedEventHandler = Autodesk.Internal.Windows.DependencyPropertyChangedEventManager.PropertyChangedEventHandler;
using PropertyChangedEventArgs = Autodesk.Internal.Windows.DependencyPropertyChangedEventManager.PropertyChangedEventArgs;

namespace Autodesk.Internal.Windows
{
    /// <summary>
    /// Serves as the binding target for one item's values; Set*Binding calls the item's
    /// CreateBindings when the item has none and stores the binding on the object it returns.
    /// </summary>
    internal class RibbonItemBindings : DependencyObject, DependencyPropertyChangedEventManager.INotifyPropertyChanged
    {
        #region DependencyPropertyChanged
        /// <summary>
        /// Multicast delegate behind DependencyPropertyChanged; it is null until the first handler
        /// is added.
        /// </summary>
        private IPropertyChangedEventHandler propertyChangedHandler;
        /// <summary>
        /// Shared change callback for all four registered properties. It wraps WPF's event args in
        /// the manager's PropertyChangedEventArgs and passes this object as sender, so listeners
        /// see changes pushed by a binding as well as explicit writes.
        /// </summary>
        protected static void OnDependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RibbonItemBindings)d).propertyChangedHandler(d, new PropertyChangedEventArgs(e));
        }
        /// <summary>
        /// The accessors are written out so they can be marked Synchronized, which locks this
        /// instance while delegates are combined or removed.
        /// </summary>
        public event IPropertyChangedEventHandler DependencyPropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { propertyChangedHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { propertyChangedHandler -= value; }
        }
        #endregion
        #region OnCopied, OnCreated
        /// <summary>
        /// The source item is not used; only the copy is passed to the manager along with this
        /// object.
        /// </summary>
        public void OnCopied(RibbonItem target, RibbonItem source)
        {
            DependencyPropertyChangedEventManager.AddListener(this, target);
        }
        public void OnCreated(RibbonItem item)
        {
            DependencyPropertyChangedEventManager.AddListener(this, item);
        }
        #endregion
        #region IsEnabled property and binding
        /// <summary>
        /// The bound value is held on this object, not on the item, and reflects a binding only
        /// after GetValue or SetValue has attached IsEnabledBinding.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled",
			typeof(bool), typeof(RibbonItemBindings), new PropertyMetadata(OnDependencyPropertyChanged));
        /// <summary>
        /// Null means the enabled state is not bound; every helper below treats that the same as
        /// the item having no bindings object.
        /// </summary>
        private BindingBase IsEnabledBinding { get; set; }
        /// <summary>
        /// Example: if a binding's source flag is false, the first call attaches the binding,
        /// returns true and sets value to false. With no binding it also gives false but returns
        /// false, so callers must check the result, not the value.
        /// </summary>
        public static bool TryGetIsEnabled(RibbonItem o, out bool value)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.IsEnabledBinding != null)
            {
                value = (bool)GetValue(bindings, RibbonItemBindings.IsEnabledProperty, bindings.IsEnabledBinding);
                return true;
            }
            value = default(bool);
            return false;
        }
        public static bool TrySetIsEnabled(RibbonItem o, bool value)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.IsEnabledBinding != null)
            {
                // The write goes into the bound property, so whether it reaches the binding source
                // depends on the binding's mode.
                SetValue(bindings, RibbonItemBindings.IsEnabledProperty, bindings.IsEnabledBinding, value);
                return true;
            }
            return false;
        }
        public static BindingBase GetIsEnabledBinding(RibbonItem o)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.IsEnabledBinding != null)
                return bindings.IsEnabledBinding;
            // When no binding is stored, a new Binding onto the item's own IsEnabled is built on
            // every call, so callers always get something they can bind to.
            return new Binding { Source = o, Path = new PropertyPath("IsEnabled") };
        }
        public static void SetIsEnabledBinding(RibbonItem o, BindingBase bind)
        {
            RibbonItemBindings bindings = o.Bindings;
            // Ensures a bindings object exists before the binding is stored; the other three
            // setters follow the same step.
            if (bindings == null) bindings = o.CreateBindings();
            // Storing the binding does not attach it. GetValue or SetValue attaches it later, and
            // only while the property is not already data bound.
            bindings.IsEnabledBinding = bind;
        }
        public static bool HasIsEnabledBinding(RibbonItem o)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.IsEnabledBinding != null)
                return true;
            return false;
        }
        #endregion
        #region Image property and binding
        /// <summary>
        /// Same pattern as IsEnabled, for the small image.
        /// </summary>
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image",
			typeof(ImageSource), typeof(RibbonItemBindings), new PropertyMetadata(OnDependencyPropertyChanged));
        private BindingBase ImageBinding { get; set; }
        public static bool TryGetImage(RibbonItem o, out ImageSource value)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.ImageBinding != null)
            {
                // The cast takes whatever the binding produced; an unset property yields null here
                // while the method still returns true.
                value = (ImageSource)GetValue(bindings, RibbonItemBindings.ImageProperty, bindings.ImageBinding);
                return true;
            }
            value = default(ImageSource);
            return false;
        }
        public static bool TrySetImage(RibbonItem o, ImageSource value)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.ImageBinding != null)
            {
                SetValue(bindings, RibbonItemBindings.ImageProperty, bindings.ImageBinding, value);
                return true;
            }
            return false;
        }
        public static BindingBase GetImageBinding(RibbonItem o)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.ImageBinding != null)
                return bindings.ImageBinding;
            // Fallback binding onto the item's Image property, built fresh on each call.
            return new Binding { Source = o, Path = new PropertyPath("Image") };
        }
        public static void SetImageBinding(RibbonItem o, BindingBase bind)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings == null) bindings = o.CreateBindings();
            bindings.ImageBinding = bind;
        }
        public static bool HasImageBinding(RibbonItem o)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.ImageBinding != null)
                return true;
            return false;
        }
        #endregion
        #region LargeImage property and binding
        /// <summary>
        /// Same pattern again, for the large image, kept separate from Image so each size can have
        /// its own source.
        /// </summary>
        public static readonly DependencyProperty LargeImageProperty = DependencyProperty.Register("LargeImage",
			typeof(ImageSource), typeof(RibbonItemBindings), new PropertyMetadata(OnDependencyPropertyChanged));
        private BindingBase LargeImageBinding { get; set; }
        public static bool TryGetLargeImage(RibbonItem o, out ImageSource value)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.LargeImageBinding != null)
            {
                // A null image from the binding is passed through as is, with a true result.
                value = (ImageSource)GetValue(bindings, RibbonItemBindings.LargeImageProperty, bindings.LargeImageBinding);
                return true;
            }
            value = default(ImageSource);
            return false;
        }
        public static bool TrySetLargeImage(RibbonItem o, ImageSource value)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.LargeImageBinding != null)
            {
                SetValue(bindings, RibbonItemBindings.LargeImageProperty, bindings.LargeImageBinding, value);
                return true;
            }
            return false;
        }
        public static BindingBase GetLargeImageBinding(RibbonItem o)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.LargeImageBinding != null)
                return bindings.LargeImageBinding;
            // Fallback binding onto the item's LargeImage property.
            return new Binding { Source = o, Path = new PropertyPath("LargeImage") };
        }
        public static void SetLargeImageBinding(RibbonItem o, BindingBase bind)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings == null) bindings = o.CreateBindings();
            bindings.LargeImageBinding = bind;
        }
        public static bool HasLargeImageBinding(RibbonItem o)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.LargeImageBinding != null)
                return true;
            return false;
        }
        #endregion
        #region Text property and binding
        /// <summary>
        /// Caption value; the same pattern as the properties above, typed as string.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
			typeof(string), typeof(RibbonItemBindings), new PropertyMetadata(OnDependencyPropertyChanged));
        private BindingBase TextBinding { get; set; }
        public static bool TryGetText(RibbonItem o, out string value)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.TextBinding != null)
            {
                value = (string)GetValue(bindings, RibbonItemBindings.TextProperty, bindings.TextBinding);
                return true;
            }
            // Without a binding the caption comes back as null with a false result, which callers
            // must not take as an empty caption.
            value = default(string);
            return false;
        }
        public static bool TrySetText(RibbonItem o, string value)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.TextBinding != null)
            {
                SetValue(bindings, RibbonItemBindings.TextProperty, bindings.TextBinding, value);
                return true;
            }
            return false;
        }
        public static BindingBase GetTextBinding(RibbonItem o)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.TextBinding != null)
                return bindings.TextBinding;
            // Fallback binding onto the item's Text property.
            return new Binding { Source = o, Path = new PropertyPath("Text") };
        }
        public static void SetTextBinding(RibbonItem o, BindingBase bind)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings == null) bindings = o.CreateBindings();
            bindings.TextBinding = bind;
        }
        public static bool HasTextBinding(RibbonItem o)
        {
            RibbonItemBindings bindings = o.Bindings;
            if (bindings != null && bindings.TextBinding != null)
                return true;
            return false;
        }
        #endregion

        #region AlneRa bound property helpers
        /// <summary>
        /// Lazily attaches the binding on the first read, so no binding is active on this object
        /// until a value is actually asked for. Later calls read the property directly.
        /// </summary>
        public static object GetValue(DependencyObject dO, DependencyProperty dP, BindingBase bind)
        {
            // The check keeps a second call from replacing an existing binding, which would reset
            // its state. It also means a binding stored after the first attach is not used here.
            if (!BindingOperations.IsDataBound(dO, dP))
                BindingOperations.SetBinding(dO, dP, bind);
            return dO.GetValue(dP);
        }
        /// <summary>
        /// Write counterpart of GetValue; it attaches the binding first so that the assignment goes
        /// into a bound property and not into an unbound local value.
        /// </summary>
        public static void SetValue(DependencyObject dO, DependencyProperty dP, BindingBase bind, object value)
        {
            if (!BindingOperations.IsDataBound(dO, dP))
                BindingOperations.SetBinding(dO, dP, bind);
            // This assignment raises OnDependencyPropertyChanged only when the new value differs
            // from the current one.
            dO.SetValue(dP, value);
        }

        #endregion
    }
}
