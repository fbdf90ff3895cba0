/*
 * Keeps optional per-item bindings for a RibbonCommandItem's IsChecked and CommandHandler values
 * in a RibbonCommandItemBindings object reached through the item's Bindings property. The setters
 * create that object through CreateBindings on first use. The getters and Try methods only read
 * it, and fall back when it or the wanted binding is missing. IsChecked reads and writes go
 * through the base class helpers with IsCheckedProperty as the target.
 */
namespace Autodesk.Internal.Windows
{
  using System.Windows;
  using Autodesk.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;

  //--------------------------------------------
  internal class RibbonCommandItemBindings : RibbonItemBindings
  {
    //--------------------------------------------
    public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), 
      typeof(RibbonCommandItemBindings), new PropertyMetadata(new PropertyChangedCallback(RibbonItemBindings.OnDependencyPropertyChanged)));

    /// <summary>
    /// Null until SetIsCheckedBinding stores one; while it is null, TryGetIsChecked and
    /// TrySetIsChecked report false.
    /// </summary>
    BindingBase IsCheckedBinding { get; set; }
    BindingBase CommandHandlerBinding { get; set; }


    //--------------------------------------------
    public static bool TryGetIsChecked(RibbonCommandItem o, out bool value)
    {
      // The cast requires Bindings to be null or of this type; any other bindings type throws
      // InvalidCastException.
      RibbonCommandItemBindings bindings = (RibbonCommandItemBindings)o.Bindings;
      if (bindings != null && bindings.IsCheckedBinding != null)
      {
        value = (bool)RibbonItemBindings.GetValue(bindings, IsCheckedProperty, bindings.IsCheckedBinding);
        return true;
      }
      // With no stored binding the out value is false and the method returns false, so a false
      // value here does not mean unchecked.
      value = false;
      return false;
    }

    //---------------------------------------------
    public static bool TrySetIsChecked(RibbonCommandItem o, bool value)
    {
      RibbonCommandItemBindings bindings = (RibbonCommandItemBindings)o.Bindings;
      if (bindings != null && bindings.IsCheckedBinding != null)
      {
        RibbonItemBindings.SetValue(bindings, IsCheckedProperty, bindings.IsCheckedBinding, value);
        return true;
      }

      // False tells the caller nothing was written, because no IsChecked binding is stored.
      return false;
    }

    //---------------------------------------------
    public static BindingBase GetIsCheckedBinding(RibbonCommandItem o)
    {
      RibbonCommandItemBindings bindings = (RibbonCommandItemBindings)o.Bindings;
      // With no stored binding, each call builds a new Binding to the item's own IsChecked
      // property, so callers still get a usable binding; it is not stored, and HasIsCheckedBinding
      // keeps reporting false.
      if (bindings == null || bindings.IsCheckedBinding == null)
      {
        System.Windows.Data.Binding binding = new System.Windows.Data.Binding();
        binding.Source = o;
        binding.Path = new System.Windows.PropertyPath("IsChecked");
        return binding;
      }
      return bindings.IsCheckedBinding;
    }

    //---------------------------------------------
    public static void SetIsCheckedBinding(RibbonCommandItem o, BindingBase bind)
    {
      RibbonCommandItemBindings bindings = (RibbonCommandItemBindings)o.Bindings;
      // The bindings object is created only on the first set and reused afterwards; passing null
      // for bind clears the stored binding but keeps the object.
      if (bindings == null)
        bindings = (RibbonCommandItemBindings)o.CreateBindings();
      bindings.IsCheckedBinding = bind;
    }

    //---------------------------------------------
    public static bool HasIsCheckedBinding(RibbonCommandItem o)
    {
      RibbonCommandItemBindings bindings = (RibbonCommandItemBindings)o.Bindings;
      if (bindings == null || bindings.IsCheckedBinding == null)
        return false;
      return true;
    }

    //--------------------------------------------
    public static BindingBase GetCommandHandlerBinding(RibbonCommandItem o)
    {
      RibbonCommandItemBindings bindings = (RibbonCommandItemBindings)o.Bindings;
      // Same fallback as GetIsCheckedBinding, aimed at the item's CommandHandler property.
      if (bindings == null || bindings.CommandHandlerBinding == null)
      {
        System.Windows.Data.Binding binding = new System.Windows.Data.Binding();
        binding.Source = o;
        binding.Path = new System.Windows.PropertyPath("CommandHandler");
        return binding;
      }
      return bindings.CommandHandlerBinding;
    }

    //---------------------------------------------
    public static void SetCommandHandlerBinding(RibbonCommandItem o, BindingBase bind)
    {
      RibbonCommandItemBindings bindings = (RibbonCommandItemBindings)o.Bindings;
      if (bindings == null)
        bindings = (RibbonCommandItemBindings)o.CreateBindings();
      bindings.CommandHandlerBinding = bind;
    }
  }
}
