/*
 * Resolves a binding held in data instead of a value. The source is Source when set; otherwise it
 * is the DataContext of the target, or of an ancestor or templated parent chosen by
 * RelativeSource, read once at the time ProvideValue runs. A Binding from that source along Path
 * is applied to a private dummy property typed BindingBase, so the value found there must itself
 * be a binding. That inner binding's ProvideValue is then called for the real target, which
 * attaches it.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using System.Diagnostics;

namespace Autodesk.Windows
{
  /// <summary>
  /// This class is used to support binding to DataContext on a parent's parent.  It has
  /// the same syntax as a standard WPF Binding object, with the exception 
  /// that instead of specifying a RelativeSource, you can use a Source, or
  /// a nested IndirectBindingExtension instead.
  /// </summary>
  public class IndirectBindingExtension : MarkupExtension
  {
    #region Constructor

    public IndirectBindingExtension() : base()
    {
    }

    /// <summary>
    /// The path string becomes a PropertyPath, which is resolved against the source when
    /// ProvideValue runs.
    /// </summary>
    public IndirectBindingExtension(string path):base()
    {
        m_path = new PropertyPath(path);
    }
    #endregion
 
    #region Private members
    /// <summary>
    /// Exists only so the binding can be evaluated and its value read back. Because the property is
    /// typed BindingBase, a source value of any other type leaves it at null.
    /// </summary>
    private class DummyBindingTarget : DependencyObject
    {
      public static readonly DependencyProperty BindingBaseProperty =
          DependencyProperty.Register("BindingBase", typeof(BindingBase), 
                                      typeof(DummyBindingTarget));
    }
    #endregion

    #region Public properties

    object m_source;
    public object Source
    {
      get { return m_source; }
      set { m_source = value; }
    }

    PropertyPath m_path;
    public PropertyPath Path
    {
      get { return m_path; }
      set { m_path = value; }
    }
   
    //
    // We include this property along with an implementation of it because
    // it leaks through IntelliSense if we don't.
    // 
    RelativeSource m_relativeSource;
    /// <summary>
    /// Only FindAncestor and TemplatedParent modes are accepted; ProvideValue throws for every
    /// other mode.
    /// </summary>
    public RelativeSource RelativeSource
    {
        get { return m_relativeSource; }
        set { m_relativeSource = value; }
    }
    #endregion

    /// <summary>
    /// The templated parent wins over the visual parent, so a walk that starts inside a control
    /// template jumps straight to the control that owns the template.
    /// </summary>
    private static FrameworkElement GetParent(FrameworkElement element)
    {
        FrameworkElement parent = element.TemplatedParent as FrameworkElement;
        if (parent == null)
        {
            parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
        }
        return parent;
    }

    /// <summary>
    /// Matches only the exact type, so a derived type does not count. It returns null when the walk
    /// passes the root without a match.
    /// </summary>
    private static FrameworkElement FindAncestor(FrameworkElement element, Type type)
    {
        while ((element != null) && (type != element.GetType()))
        {
            element = GetParent(element);
        }
        return element;
    }
    
    #region MarkupExtension overrides

    public override Object ProvideValue(IServiceProvider serviceProvider)
    {
      //
      // The DataContext of the target may have changed since the
      // last time this was called.  Call through to BindingExtension
      // to provide a chained-immediate binding
      //

        IProvideValueTarget target = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
        if (target == null)
        {
            // Without a target service nothing can be resolved, so no value is supplied.
            return null;
        }

        object source = Source;
        if (source == null)
        {
            DependencyObject d = target.TargetObject as DependencyObject;
            if ( d == null )
            {
                // A target that is not a DependencyObject, such as a shared template or setter
                // placeholder, gets the extension itself back, so the markup parser can apply it
                // again later to a real element.
                return this;
            }
            if (RelativeSource != null)
            {
                switch (RelativeSource.Mode)
                {
                    case RelativeSourceMode.FindAncestor:
                        // The target and every ancestor on the walk must be FrameworkElements, or
                        // the casts throw InvalidCastException.
                        d = FindAncestor((FrameworkElement)d, RelativeSource.AncestorType);
                        break;

                    case RelativeSourceMode.TemplatedParent:
                        d = ((FrameworkElement)d).TemplatedParent;
                        break;

                    // The default label shares the Self case, so every mode other than the two
                    // above throws here.
                    default:
                    case RelativeSourceMode.Self:
                        throw new System.ArgumentException("Unsupported RelativeSourceMode in IndirectBinding");
                }
            }

            if (d == null)
            {
                throw new System.InvalidOperationException("IndirectBinding couldn't resolve its target object");
            }

            // The DataContext is read at this moment; later changes to it do not affect the
            // binding built from it.
            source = d.GetValue(FrameworkElement.DataContextProperty);
        }

        Binding binding = new Binding();
        binding.Source = source;
        binding.Path = Path;

        //
        // Now, bind to an actual target, so we can get the value back
        // for the property.  Hopefully the dummyBinding target
        // and value will get collected.
        // 
        DependencyObject dummyBindingTarget = new DummyBindingTarget();
        DependencyProperty dummyBindingBaseProperty = 
            DummyBindingTarget.BindingBaseProperty;

        // The binding has an explicit Source, so reading the property right after SetBinding
        // returns the value it resolved.
        BindingOperations.SetBinding(dummyBindingTarget, dummyBindingBaseProperty, binding);
        object result =  dummyBindingTarget.GetValue(dummyBindingBaseProperty);
        // Keeps the dummy target reachable until its value has been read.
        GC.KeepAlive(dummyBindingTarget);
        // A null result means the path did not resolve or did not hold a BindingBase. In that case
        // an attached debugger breaks here, and the target receives null.
        if (result == null)
        {
            if (Debugger.IsAttached) 
            {
                Debugger.Break();
            }
            return null;
        }
        // The original service provider is passed on, so the inner binding attaches to the real
        // target object and property rather than to the dummy.
        return ((BindingBase) result).ProvideValue(serviceProvider);
    }
    #endregion
  }
}
