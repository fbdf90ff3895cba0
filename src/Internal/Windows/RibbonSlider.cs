/*
 * Holds the state of a ribbon slider: value, range, snapping, tick marks and a companion text box,
 * and raises a change notification only when a setter actually alters a stored field. Value and
 * TextBox1Text are read and written through RibbonSliderBindings first, falling back to the
 * private field when no binding answers. The *Binding properties attach bindings through the same
 * helper, and CopyFrom transfers the stored fields from another slider.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows {
  public class RibbonSlider : RibbonItem {
    private double mValue;
    private double mMinimum;
    private double mMaximum;
    private bool mIsSnapToTickEnabled = true;
    private DoubleCollection mTicks;
    /// <summary>
    /// The text box starts hidden and appears only after TextBox1Visibility is set to another
    /// value.
    /// </summary>
    private Visibility mTextBox1Visibility = Visibility.Collapsed;
    private bool mTextBox1Editable;
    private string mTextBox1Text;
    private double mTextBox1Width;
    private TickPlacement mTickPlacement;

    public RibbonSlider() {
      // Sets the starting width to 27, matching the DefaultValue declared on TextBox1Width.
      this.mTextBox1Width = 27.0;
    }

    internal override RibbonItemBindings CreateBindingsOverride() {
      // Supplies the bindings object that the RibbonSliderBindings helpers consult for this
      // slider.
      return new RibbonSliderBindings();
    }

    [DefaultValue(0.0)]
    public double Value {
      get {
        double num;
        // A bound value wins; mValue is returned only when TryGetValue reports no value.
        if (RibbonSliderBindings.TryGetValue(this, out num))
          return num;
        return this.mValue;
      }
      set {
        // If the bindings accept the value, the field stays untouched and nothing is raised here;
        // otherwise setting 5.0 over 5.0 also returns early, so listeners see no redundant event.
        if (RibbonSliderBindings.TrySetValue(this, value) || this.mValue == value)
          return;
        this.mValue = value;
        this.NotifyPropertyChanged("Value");
      }
    }

    [InternalUseOnly]
    public BindingBase ValueBinding {
      get {
        return RibbonSliderBindings.GetValueBinding(this);
      }
      set {
        RibbonSliderBindings.SetValueBinding(this, value);
      }
    }

    [DefaultValue(0.0)]
    public double Minimum {
      get {
        return this.mMinimum;
      }
      set {
        // Exact double comparison: NaN never equals itself, so assigning NaN always stores it and
        // notifies.
        if (this.mMinimum == value)
          return;
        this.mMinimum = value;
        this.NotifyPropertyChanged("Minimum");
      }
    }

    [InternalUseOnly]
    public BindingBase MinimumBinding {
      get {
        return RibbonSliderBindings.GetMinimumBinding(this);
      }
      set {
        RibbonSliderBindings.SetMinimumBinding(this, value);
      }
    }

    [DefaultValue(0.0)]
    public double Maximum {
      get {
        return this.mMaximum;
      }
      set {
        if (this.mMaximum == value)
          return;
        this.mMaximum = value;
        this.NotifyPropertyChanged("Maximum");
      }
    }

    [InternalUseOnly]
    public BindingBase MaximumBinding {
      get {
        return RibbonSliderBindings.GetMaximumBinding(this);
      }
      set {
        RibbonSliderBindings.SetMaximumBinding(this, value);
      }
    }

    [DefaultValue(true)]
    public bool IsSnapToTickEnabled {
      get {
        return this.mIsSnapToTickEnabled;
      }
      set {
        if (this.mIsSnapToTickEnabled == value)
          return;
        this.mIsSnapToTickEnabled = value;
        this.NotifyPropertyChanged("IsSnapToTickEnabled");
      }
    }

    [DefaultValue(TickPlacement.None)]
    public TickPlacement TickPlacement {
      get {
        return this.mTickPlacement;
      }
      set {
        if (this.mTickPlacement == value)
          return;
        this.mTickPlacement = value;
        this.NotifyPropertyChanged("TickPlacement");
      }
    }

    [DefaultValue(null)]
    public DoubleCollection Ticks {
      get {
        return this.mTicks;
      }
      set {
        // Compares references, so a different collection holding the same numbers still replaces
        // the field and notifies.
        if (this.mTicks == value)
          return;
        this.mTicks = value;
        this.NotifyPropertyChanged("Ticks");
      }
    }

    [DefaultValue(Visibility.Collapsed)]
    public Visibility TextBox1Visibility {
      get {
        return this.mTextBox1Visibility;
      }
      set {
        if (this.mTextBox1Visibility == value)
          return;
        this.mTextBox1Visibility = value;
        this.NotifyPropertyChanged("TextBox1Visibility");
      }
    }

    [DefaultValue(false)]
    public bool TextBox1Editable {
      get {
        return this.mTextBox1Editable;
      }
      set {
        if (this.mTextBox1Editable == value)
          return;
        this.mTextBox1Editable = value;
        this.NotifyPropertyChanged("TextBox1Editable");
      }
    }

    [DefaultValue(27.0)]
    public double TextBox1Width {
      get {
        return this.mTextBox1Width;
      }
      set {
        if (this.mTextBox1Width == value)
          return;
        this.mTextBox1Width = value;
        this.NotifyPropertyChanged("TextBox1Width");
      }
    }

    [DefaultValue(null)]
    public string TextBox1Text {
      get {
        string str;
        if (RibbonSliderBindings.TryGetTextBox1Text(this, out str))
          return str;
        return this.mTextBox1Text;
      }
      set {
        // The negated inequality returns when the text is unchanged: "10" over "10" does nothing,
        // while null over "10" stores null and notifies.
        if (RibbonSliderBindings.TrySetTextBox1Text(this, value) || !(this.mTextBox1Text != value))
          return;
        this.mTextBox1Text = value;
        this.NotifyPropertyChanged("TextBox1Text");
      }
    }

    [InternalUseOnly]
    public BindingBase TextBox1TextBinding {
      get {
        return RibbonSliderBindings.GetTextBox1TextBinding(this);
      }
      set {
        RibbonSliderBindings.SetTextBox1TextBinding(this, value);
      }
    }

    public override void CopyFrom(RibbonItem source) {
      base.CopyFrom(source);
      // A source of another item type keeps only what base.CopyFrom transferred.
      RibbonSlider ribbonSlider = source as RibbonSlider;
      if (ribbonSlider == null)
        return;
      // Fields are written directly, so no change notifications fire, and the source's stored
      // fields are read rather than any bound Value or TextBox1Text.
      this.mValue = ribbonSlider.mValue;
      this.mMinimum = ribbonSlider.mMinimum;
      this.mMaximum = ribbonSlider.mMaximum;
      this.mIsSnapToTickEnabled = ribbonSlider.mIsSnapToTickEnabled;
      // Both sliders end up sharing the same DoubleCollection instance.
      this.mTicks = ribbonSlider.mTicks;
      this.mTextBox1Visibility = ribbonSlider.mTextBox1Visibility;
      this.mTextBox1Editable = ribbonSlider.mTextBox1Editable;
      this.mTextBox1Text = ribbonSlider.mTextBox1Text;
      this.mTextBox1Width = ribbonSlider.mTextBox1Width;
      this.mTickPlacement = ribbonSlider.mTickPlacement;
    }
  }
}
