/*
 * Implements a ribbon spinner whose Value, Change, Maximum and Minimum are untyped objects handled
 * as int or double, with strings parsed according to the type of the current Value. Setting Value
 * coerces it (parsed with the invariant culture, then clamped to the limits) and stores it unless
 * a binding takes it. It then rewrites TextValue with the current culture and raises ValueChanged
 * and a property notification. Setting TextValue goes the other way: the typed text is parsed with
 * the current culture, clamped, pushed into Value, and replaced by the formatted clamped value.
 * The mbSynchronizing flag stops each side from rewriting the other during these updates, and
 * changing a limit re-assigns Value so it is clamped again.
 */
using System;
using System.Windows.Data;
using System.ComponentModel;
using System.Globalization;

namespace Autodesk.Windows
{
	/// <summary>Represents a UI object that lets the user increment or decrement a numeric or date value using the up or down arrows.</summary>
	[PublicApi]
	public class RibbonSpinner : RibbonItem
	{
		/// <summary>Occurs when the Value property changes.</summary>
		/// <exclude />
		[PublicApi]
		public event PropertyChangedEventHandler ValueChanged;

		/// <summary>Initializes a new instance of the RibbonSpinner class.</summary>
		/// <exclude />
		[PublicApi]
		public RibbonSpinner()
		{
			// Spinners show no image unless this is changed.
			ShowImage = false;
		}

		/// <seealso cref="RibbonItem.CreateBindingsOverride"/>
		internal override Internal.Windows.RibbonItemBindings CreateBindingsOverride()
		{
			return new Internal.Windows.RibbonSpinnerBindings();
		}

		/// <summary>Gets or sets the current value of the spinner.</summary>
		/// <exclude />
		[PublicApi]
		[System.ComponentModel.DefaultValue(null)]
		public object Value
		{
			get
			{
				object value;
				// A value held by the bindings takes precedence; the mValue field is only the
				// fallback.
				if (Internal.Windows.RibbonSpinnerBindings.TryGetValue(this, out value))
					return value;
				return mValue;
			}
			set
			{
				// When the bindings accept the value, coercion and the unchanged-value check are
				// skipped and change handling always runs.
				if (!Internal.Windows.RibbonSpinnerBindings.TrySetValue(this, value))
				{
					value = CoerceValue(value);
					if (object.Equals(mValue, value))
						return;
					mValue = value;
				}
				// Runs whether the value went to the bindings or to mValue.
				OnValueChangedInternal();
			}
		}

		/// <seealso cref="RibbonItem.OnBindingsChanged"/>
		internal override bool OnBindingsChanged(Internal.Windows.DependencyPropertyChangedEventManager.PropertyChangedEventArgs e)
		{
			if (e.Property == Internal.Windows.RibbonSpinnerBindings.ValueProperty)
			{
				// A change in the bound Value resyncs the text and raises the events. The change
				// is reported as handled and is not passed to the base class.
				OnValueChangedInternal();
				return true;
			}
			return base.OnBindingsChanged(e);
		}

		/// <seealso cref="Value"/>
		[InternalUseOnly]
		public BindingBase ValueBinding
		{
			get { return Internal.Windows.RibbonSpinnerBindings.GetValueBinding(this); }
			set { Internal.Windows.RibbonSpinnerBindings.SetValueBinding(this, value); }
		}

		/// <summary>Gets or sets how to increment the value when the user clicks the up or down arrows.</summary>
		[System.ComponentModel.DefaultValue(null)]
		[PublicApi]
		public object Change
		{
			get
			{
				object value;
				if (Internal.Windows.RibbonSpinnerBindings.TryGetChange(this, out value))
					return value;
				return mChange;
			}
			set
			{
				if (!Internal.Windows.RibbonSpinnerBindings.TrySetChange(this, value))
				{
					value = CoerceChange(value);
					// Compares against the getter, so the new value is checked against a bound
					// Change when there is one.
					if (object.Equals(Change, value))
						return;
					mChange = value;
					// Only a locally stored Change raises the notification from this setter.
					OnChangeChanged(Bindings, EventArgs.Empty);
				}
			}
		}

		internal void OnChangeChanged(object sender, EventArgs e)
		{
			NotifyPropertyChanged("Change");
		}

		/// <seealso cref="Change"/>
		[InternalUseOnly]
		public BindingBase ChangeBinding
		{
			get { return Internal.Windows.RibbonSpinnerBindings.GetChangeBinding(this); }
			set { Internal.Windows.RibbonSpinnerBindings.SetChangeBinding(this, value); }
		}

		/// <summary>Gets or sets the upper limit of the Value property.</summary>
		[System.ComponentModel.DefaultValue(null)]
		[PublicApi]
		public object Maximum
		{
			get { return mMaximum; }
			set
			{
				// A string is parsed by the type of the current Value: "10" becomes int 10 when
				// Value is null or int, and 10.0 when Value is double.
				value = CoerceMaximum(value);
				if (object.Equals(mMaximum, value))
					return;
				mMaximum = value;
				NotifyPropertyChanged("Maximum");
				// Re-assigning Value clamps it to the new limit: with Value 15 and Maximum set to
				// 10, Value becomes 10 and the text shows "10". If Minimum is then greater than
				// Maximum, the clamp throws after mMaximum has already been stored.
				Value = Value;
			}
		}

		/// <summary>Gets or sets lower limit of the Value property.</summary>
		[System.ComponentModel.DefaultValue(null)]
		[PublicApi]
		public object Minimum
		{
			get { return mMinimum; }
			set
			{
				value = CoerceMinimum(value);
				if (object.Equals(mMinimum, value))
					return;
				mMinimum = value;
				NotifyPropertyChanged("Minimum");
				// The same re-clamp as for Maximum, here against the new lower limit.
				Value = Value;
			}
		}

		/// <summary>Gets or sets whether the user can type values in the spinner.</summary>
		[System.ComponentModel.DefaultValue(false)]
		[PublicApi]
		public bool IsEditable
		{
			get { return mbIsEditable; }
			set
			{
				if (mbIsEditable == value)
					return;
				mbIsEditable = value;
				NotifyPropertyChanged("IsEditable");
			}
		}

		/// <summary>Gets or sets text value of the spinner.</summary>
		[PrivateUseOnly]
		public string TextValue
		{
			get { return mTextValue; }
			set
			{
				// Coercion may also push a new Value, and it returns the old text when the input
				// cannot be parsed.
				string text = (string)CoerceTextValue(value);
				if (mTextValue == text)
					return;
				mTextValue = text;
				NotifyPropertyChanged("TextValue");
			}
		}

		/// <seealso cref="RibbonItem.CopyFrom"/>
		[PublicApi]
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);
			RibbonSpinner src = source as RibbonSpinner;
			if (src == null)
				return;

			// Value is copied before the limits, so the Maximum and Minimum setters re-clamp it
			// against the copied limits. TextValue comes last; it is parsed again and pushed into
			// Value.
			Value = src.Value;
			Change = src.Change;
			Maximum = src.Maximum;
			Minimum = src.Minimum;
			IsEditable = src.IsEditable;
			TextValue = src.TextValue;
		}

		/// <summary>Thie method is called when Value property has been changed.</summary>
		/// <exclude />
		[InternalUseOnly]
		protected virtual void OnValueChanged()
		{
			// Raises the spinner's own ValueChanged event before the general property
			// notification; both carry the name Value.
			ValueChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
			NotifyPropertyChanged("Value");
		}

		/// <summary>Spins the Value property by Change value.</summary>
		/// <param name="value">Value to spin</param>
		/// <param name="up">'true' for increment, 'false' for decrement</param>
		/// <returns>New value.</returns>
		protected virtual object Spin(object value, bool up)
		{
			// Dispatches on the runtime type. A null Value stays null, so spinning an empty
			// spinner does nothing.
			if (value == null)
				return null;

			if (value is int)
				return SpinInt32((int)value, up);
			
			if (value is double)
				return SpinDouble((double)value, up);

			// Types other than int and double need an override of this method.
			throw new InvalidOperationException("Unsupported object in RibbonSpinner.Value. Override RibbonSpinner.Spin.");
		}

		/// <summary>Converts Value property to string to display on the field.</summary>
		/// <param name="value">The value to convert</param>
		/// <param name="info">Culture information</param>
		/// <returns>String representation of the value.</returns>
		protected virtual string ConvertToString(object value, CultureInfo info)
		{
			// Null displays as an empty field.
			if (value == null)
				return "";
			// G8 keeps at most eight significant digits, so 0.1 + 0.2, stored as
			// 0.30000000000000004, displays as "0.3".
			if (value is double)
				return ((double)value).ToString("G8", info);
			return value.ToString();
		}

		/// <summary>Converts a string to Value type.</summary>
		/// <param name="source">String to convert.</param>
		/// <param name="info">Culture information.</param>
		/// <returns>Converted value.</returns>
		protected virtual object ConvertFromString(string source, CultureInfo info)
		{
			// Empty input maps to the current Value, so clearing the typed field restores the text
			// of the current value.
			if (string.IsNullOrEmpty(source))
				return Value;

			object val = Value;

			// With no current Value the type is inferred: "3" becomes int 3, "3.5" fails the int
			// parse and becomes double 3.5, and "abc" gives null.
			bool numeric = (val == null);
			if (numeric || (val is int))
			{
				int v;
				// The Integer style rejects decimal points and group separators. On an int
				// spinner, "3.5" or "1,000" therefore yield null instead of falling back to
				// double.
				if (int.TryParse(source, System.Globalization.NumberStyles.Integer, info, out v))
					return v;
				else if (!numeric)
					return null;
			}
			if (numeric || (val is double))
			{
				double v;
				// The Number style accepts signs, decimal points and group separators of the given
				// culture; for example, "1,000.5" is 1000.5 under en-US.
				if (double.TryParse(source, System.Globalization.NumberStyles.Number, info, out v))
					return v;
				else if (!numeric)
					return null;
			}

			// Reached when the current Value is neither int nor double, so any text is rejected.
			return null;
		}

		/// <summary>Validates a value before setting a new Value.</summary>
		/// <param name="value">Value to validate.</param>
		/// <returns>Validated value.</returns>
		/// <remarks>This method is not supposed to throw ignoring any input values.</remarks>
		protected virtual object ValidateValue(object value)
		{
			// Only numeric values are clamped; other values, including null, pass through
			// unchanged.
			if (value is int)
				return ValidateInt32(ToInt32(value));
			if (value is double)
				return ValidateDouble(ToDouble(value));

			return value;
		}
		
		private static int ToInt32(object value)
		{
			int ret;
			// A double limit or step is floored for int use: Change 2.7 steps by 2, Maximum 9.9
			// caps at 9, and Minimum -0.5 becomes -1.
			if (value is int)
				ret = (int)value;
			else if (value is double)
				ret = (int)Math.Floor((double)value);
			else
				throw new InvalidOperationException("Unsupported object. Override RibbonSpinner.Spin.");
			return ret;
		}
		
		/// <summary>
		/// Int limits widen to double exactly.
		/// </summary>
		private static double ToDouble(object value)
		{
			double ret;
			if (value is int)
				ret = (int)value;
			else if (value is double)
				ret = (double)value;
			else
				throw new InvalidOperationException("Unsupported object. Override RibbonSpinner.Spin.");
			return ret;
		}

		private void OnValueChangedInternal()
		{
			// While the text side is pushing Value, the text is not reformatted, so the text
			// setter's own result wins.
			if (!mbSynchronizing)
			{
				// The null check covers an override of ConvertToString that returns null; in that
				// case the text is left as it is.
				string val = ConvertToString(Value, CultureInfo.CurrentCulture);
				if (val != null)
					SetTextValue(val);
			}

			OnValueChanged();
		}

		#region Synchronizing

		private void SetValue(object val)
		{
			// Saves and restores the previous flag instead of clearing it. A call nested inside
			// another synchronized update therefore leaves the flag set for the outer one.
			bool sync = mbSynchronizing;
			mbSynchronizing = true;
			Value = val;
			mbSynchronizing = sync;
		}

		private void SetTextValue(string val)
		{
			bool sync = mbSynchronizing;
			mbSynchronizing = true;
			TextValue = val;
			mbSynchronizing = sync;
		}

		#endregion

		/// <summary>Spins Value property up or down.</summary>
		/// <param name="up">True to spin up, False to spin down.</param>
		internal void Spin(bool up)
		{
			// Goes through the Value setter, so the spun result is coerced again and the text and
			// events follow.
			Value = Spin(Value, up);
		}

		#region Coerce functions

		private object CoerceValue(object value)
		{
			// Strings assigned to Value in code are parsed with the invariant culture, so "1.5"
			// means one and a half in any user culture. Typed text uses the current culture
			// instead.
			return ValidateValue(ConvertFromObject(value, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Change and the limits are only converted from strings, never clamped.
		/// </summary>
		private object CoerceChange(object value)
		{
			return ConvertFromObject(value, CultureInfo.InvariantCulture);
		}

		private object CoerceMaximum(object value)
		{
			return ConvertFromObject(value, CultureInfo.InvariantCulture);
		}

		private object CoerceMinimum(object value)
		{
			return ConvertFromObject(value, CultureInfo.InvariantCulture);
		}

		private object CoerceTextValue(object value)
		{
			// Text coming from a Value update is already formatted and is accepted as is.
			if (mbSynchronizing)
				return value;

			// For example, on an int spinner with Maximum 10, typing "25" sets Value to 10 and the
			// text becomes "10".
			object val = ValidateValue(ConvertFromObject(value));
			if (val != null)
			{
				// Pushes Value under the flag so the Value setter does not reformat the text while
				// it is being set here.
				SetValue(val);
				return ConvertToString(val, CultureInfo.CurrentCulture);
			}
			// Input that cannot be parsed, such as "abc" on an int spinner, keeps the previous
			// text and Value.
			return TextValue; // ignore new value
		}

		#endregion

		#region Internal Helper Methods

		/// <summary>
		/// This overload uses the current culture and serves typed text.
		/// </summary>
		private object ConvertFromObject(object value)
		{
			return ConvertFromObject(value, CultureInfo.CurrentCulture);
		}

		private object ConvertFromObject(object value, CultureInfo info)
		{
			// Non-string values, such as boxed numbers, are returned as given.
			string str = value as string;
			if (str != null)
			{
				return ConvertFromString(str, info);
			}
			return value; // not changed
		}

		private int SpinInt32(int value, bool up)
		{
			// The step is 1 when Change is null.
			int change = (Change != null) ? ToInt32(Change) : 1;
			// The result is clamped: Value 9, step 2 and Maximum 10 give 10.
			return ValidateInt32(up ? value + change : value - change);
		}

		private int ValidateInt32(int value)
		{
			// Missing limits mean the full int range. A Minimum above Maximum throws instead of
			// clamping.
			int max = (Maximum != null) ? ToInt32(Maximum) : int.MaxValue;
			int min = (Minimum != null) ? ToInt32(Minimum) : int.MinValue;
			if (min > max)
				throw new InvalidOperationException("Spinner's Maximum shouldn't be less than Minimum");
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		/// <summary>
		/// Works like the int path with a default step of 1.0; Value 0.5 with Change 0.25 spun up
		/// gives 0.75.
		/// </summary>
		private double SpinDouble(double value, bool up)
		{
			double change = (Change != null) ? ToDouble(Change) : 1.0;
			return ValidateDouble(up ? value + change : value - change);
		}

		private double ValidateDouble(double value)
		{
			// Missing limits fall back to double.MinValue and double.MaxValue.
			double max = (Maximum != null) ? ToDouble(Maximum) : double.MaxValue;
			double min = (Minimum != null) ? ToDouble(Minimum) : double.MinValue;
			if (min > max)
				throw new InvalidOperationException("Spinner's Maximum shouldn't be less than Minimum");
			if (value < min)
				return min;
			if (value > max)
				return max;
			return value;
		}

		#endregion

		#region Private Data

		/// <summary>
		/// True only while Value or TextValue is being updated from the other side.
		/// </summary>
		private bool mbSynchronizing = false;
		/// <summary>
		/// Limits and step are stored after string conversion, so each holds a number, null, or the
		/// non-string object given.
		/// </summary>
		private object mMaximum;
		private object mMinimum;
		private object mChange;
		private bool mbIsEditable;
		/// <summary>
		/// Used only when the bindings hold no value.
		/// </summary>
		private object mValue;
		/// <summary>
		/// Holds the text last accepted or formatted.
		/// </summary>
		private string mTextValue;

		#endregion
	}
}
