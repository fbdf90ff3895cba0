/*
 * Keeps a ribbon text box's value and the string shown for it in step through two overridable
 * conversion hooks. Setting Value runs strings through ConvertFromString, stores the result and
 * rebuilds the display text with ConvertToString. SetValueFromText does the same for entered text
 * but rejects text that converts to null. TextValue and the command handler can also be served by
 * data bindings kept in the RibbonTextBoxBindings object that CreateBindingsOverride supplies.
 * Every setter ignores an unchanged value and otherwise raises a property-changed notification by
 * name.
 */
using Autodesk.Internal; 
using Autodesk.Internal.Windows; 
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace Autodesk.Windows
{
	/// <summary>
	/// Represents a text box in a ribbon.
	/// </summary>
	[PublicApi]
	public class RibbonTextBox : RibbonItem
	{
		/// <summary>
		/// Initializes a new instance of the RibbonTextBox class.
		/// </summary>
		[PublicApi]
		public RibbonTextBox()
		{
			// Turns off the inherited image display, so a new box starts without an image.
			ShowImage = false;
		}

		#region public properties

		/// <summary>
		/// Gets and sets the value of the text box. May be any object that can be written as string.
		/// </summary>
		[DefaultValue( null )]
		[PublicApi]
		public object Value
		{
			get
			{
				return mValue;
			}
			set
			{
				// Only strings are parsed; any other object is stored as given, so under the
				// default conversion "12" stays the string "12".
				object valueConverted = ConvertFromObject( value );

				// On object, == compares references, so two separately boxed 5.0 values count as a
				// change and raise the notification again.
				if( mValue == valueConverted )
				{
					return;
				}

				mValue = valueConverted;
				// The display text is rebuilt from the converted value, so setting 3.14159265358
				// shows "3.1415927".
				TextValueInternal = ConvertToString( mValue );
				NotifyPropertyChanged( "Value" );
			}
		}

		/// <summary>
		/// Stores a value that is already converted, without refreshing the text; SetValueFromText
		/// updates the text itself right after calling this.
		/// </summary>
		private object ValueInternal
		{
			get
			{
				return mValue;
			}
			set
			{
				if( mValue == value )
				{
					return;
				}

				mValue = value;

				NotifyPropertyChanged( "Value" );
			}
		}

		/// <summary>
		/// The text box text component
		/// </summary>
		[PrivateUseOnly]
		public string TextValue
		{
			get 
			{
                string boundValue;

                // When a binding supplies the text, it wins over the stored field, which is read
                // only when no binding answers.
                if( RibbonTextBoxBindings.TryGetTextValue( this, out boundValue ) ) 
                {
                    return boundValue; 
                }

                return msTextValue;
			}
			set
			{
                // If the binding accepts the write, the local field and notification are skipped.
                // Either way Value is left unchanged.
                if( !RibbonTextBoxBindings.TrySetTextValue( this, value ) )
                {
				    string transformedValue = value;

				    if( msTextValue == transformedValue )
				    {
					    return;
				    }

				    msTextValue = transformedValue;

				    NotifyPropertyChanged( "TextValue" );
                }
			}
		}
		
		/// <summary>
		/// Writes the local field directly, bypassing any TextValue binding; Value, CopyFrom and
		/// SetValueFromText use it.
		/// </summary>
		private string TextValueInternal
		{
			get
			{
				return msTextValue;
			}
			set
			{
				if( msTextValue == value )
				{
					return;
				}

				msTextValue = value;

				NotifyPropertyChanged( "TextValue" );
			}
		}

		/// <summary>
		/// Gets and sets the image location relative to the button
		/// </summary>
		[DefaultValue( RibbonTextBoxImageLocation.Left )]
		[PublicApi]
		public RibbonTextBoxImageLocation ImageLocation
		{
			get
			{
				return mnImageLocation;
			}
			set
			{
				if( mnImageLocation == value )
				{
					return;
				}

				mnImageLocation = value;

				NotifyPropertyChanged( "ImageLocation" );
			}
		}

		/// <summary>
		/// Gets and sets whether the image is viewed as a button. If true, TextValue is not editable. Default is false.
		/// </summary>
		[PublicApi]
		[DefaultValue( false )]
		public bool ShowImageAsButton
		{
			get
			{
				return mbShowImageAsButton;
			}
			set
			{
				if( mbShowImageAsButton == value )
				{
					return;
				}

				mbShowImageAsButton = value;

				NotifyPropertyChanged( "ShowImageAsButton" );
			}
		}

		/// <summary>
		/// Gets and sets whether the text should also be selected when this box receives focus
		/// </summary>
		[DefaultValue( false )]
		[PublicApi]
		public bool SelectTextOnFocus
		{
			get
			{
				return mbSelectTextOnFocus;
			}
			set
			{
				if( mbSelectTextOnFocus == value )
				{
					return;
				}

				mbSelectTextOnFocus = value;

				NotifyPropertyChanged( "SelectTextOnFocus" );
			}
		}

		/// <summary>
		/// Gets and sets whether to accept the text or just revert to the last entered
		/// good value on lost focus.
		/// </summary>
		[PublicApi]
		[DefaultValue(true)]
		public bool AcceptTextOnLostFocus
		{
			get
			{
				return mbAcceptTextOnLostFocus;
			}
			set
			{
				if (mbAcceptTextOnLostFocus == value)
				{
					return;
				}

				mbAcceptTextOnLostFocus = value;

				NotifyPropertyChanged("AcceptTextOnLostFocus");
			}
		}

		/// <summary>
		/// Gets and sets whether the box invokes the command on receiving a return notification
		/// from the enclosing panel.
		/// </summary>
		[DefaultValue( false )]
		[PublicApi]
		public bool InvokesCommand
		{
			get
			{
				return mbInvokesCommand;
			}
			set
			{
				if( mbInvokesCommand == value )
				{
					return;
				}

				mbInvokesCommand = value;

				NotifyPropertyChanged( "InvokesCommand" );
			}
		}

		/// <summary>
		/// Gets and sets the prompt displayed when the text box is empty
		/// </summary>
		[PublicApi]
		[DefaultValue( null )]
		public string Prompt
		{
			get
			{
				return msPrompt;
			}
			set
			{
				if( msPrompt == value )
				{
					return;
				}

				msPrompt = value;
				NotifyPropertyChanged( "Prompt" );
			}
		}

		public BindingBase TextValueBinding
		{
			get
			{
                // The binding lives in this item's bindings object rather than in a field of this
                // class.
                return RibbonTextBoxBindings.GetTextValueBinding( this );
			}
			set
			{
                RibbonTextBoxBindings.SetTextValueBinding( this, value );
			}
		}

		public BindingBase CommandHandlerBinding
		{
			get
			{
                return RibbonTextBoxBindings.GetCommandHandlerBinding( this );
			}
			set
			{
                RibbonTextBoxBindings.SetCommandHandlerBinding( this, value );
			}
		}

        #endregion public properties

        /// <summary>
        /// Supplies the text-box-specific bindings object that TextValueBinding,
        /// CommandHandlerBinding and TextValue read and write.
        /// </summary>
        internal override RibbonItemBindings CreateBindingsOverride()
        {
            return new RibbonTextBoxBindings();
        }

		/// <summary>
		/// Gets and sets the command handler.
		/// </summary>
		[PublicApi]
		[DefaultValue( null )]
		public ICommand CommandHandler
		{
			get
			{
				return mCommandHandler;
			}
			set
			{
				// Commands are compared by reference, so an equal but distinct command instance
				// still counts as a change.
				if( object.ReferenceEquals( mCommandHandler, value ) )
				{
					return;
				}

				mCommandHandler = value;
				NotifyPropertyChanged( "CommandHandler" );
			}
		}

		/// <summary>
		/// Gets and sets whether empty text is a valid value for the text box. Default is true.
		/// </summary>
		[PublicApi]
		[DefaultValue( true )]
		public bool IsEmptyTextValid
		{
			get
			{
				return mbIsEmptyTextValid;
			}
			set
			{
				if( mbIsEmptyTextValid == value )
				{
					return;
				}

				mbIsEmptyTextValid = value;

				NotifyPropertyChanged( "IsEmptyTextValid" );
			}
		}


		/// <summary>
		/// Makes this instance of RibbonTextBox a copy of source.
		/// </summary>
		/// <param name="source"></param>
		[PublicApi]
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom( source );

			RibbonTextBox sourceTextBox = source as RibbonTextBox;

			// A source of another item type contributes only the base settings copied above.
			if( sourceTextBox == null )
			{
				return;
			}

			// The Value setter already rebuilds the text, but the next line then takes the
			// source's local text, so the shown string matches the source's exactly.
			Value = sourceTextBox.Value;
			TextValueInternal = sourceTextBox.TextValueInternal;
			// Only these text box settings are copied; the others keep this box's current
			// values.
			ImageLocation = sourceTextBox.ImageLocation;
			SelectTextOnFocus = sourceTextBox.SelectTextOnFocus;
			Prompt = sourceTextBox.Prompt;
			CommandHandler = sourceTextBox.CommandHandler;
			InvokesCommand = sourceTextBox.InvokesCommand;
			IsEmptyTextValid = sourceTextBox.IsEmptyTextValid;
			AcceptTextOnLostFocus = sourceTextBox.AcceptTextOnLostFocus;
		}

		/// <summary>
		/// Converts the value to a string representation for display in the box.
		/// </summary>
		/// <param name="value">The value used to create a string representation.</param>
		/// <returns>If value is null, then string.Empty.  If value is a double, 8 significant digits used.  Otherwise ToString is called on the object.</returns>
		[InternalUseOnly]
		protected virtual string ConvertToString( object value )
		{
			if( value == null )
			{
				return string.Empty;
			}
			else if( value is double )
			{
				// Eight significant digits: 1234567.891 gives "1234567.9", and 123456789.0
				// switches to "1.2345679E+08".
				return ((double)value).ToString( "G8" );
			}
			
			return value.ToString();
		}

		/// <summary>
		/// Parses the text to an object.  Default returns the string value.
		/// </summary>
		/// <param name="source">The text to parse.</param>
		[InternalUseOnly]
		protected virtual object ConvertFromString( string source )
		{
			// A subclass overrides this to parse text; returning null marks the text invalid for
			// SetValueFromText.
			return source;
		}

		private object ConvertFromObject( object value )
		{
			// The as-cast yields null for non-strings, so numbers and other objects skip parsing
			// entirely.
			string valueAsString = value as string;

			if( valueAsString != null )
			{
				return ConvertFromString( valueAsString );
			}
			
			return value;
		}

		/// <summary>
		/// Returns false and leaves both value and text untouched when conversion yields null.
		/// Under the default conversion any non-null text succeeds and is stored as is.
		/// </summary>
		internal bool SetValueFromText( string text )
		{
			object valueConverted = ConvertFromObject( text );

			if( valueConverted == null )
			{
				return false;
			}

			ValueInternal = valueConverted;
			// Normalizes the shown text: a subclass that parses "1.50" to the double 1.5 then
			// displays "1.5".
			TextValueInternal = ConvertToString( valueConverted );

			return true;
		}

		private RibbonTextBoxImageLocation mnImageLocation;
		private bool mbShowImageAsButton;
		/// <summary>
		/// These initializers match the DefaultValue attributes on AcceptTextOnLostFocus and
		/// IsEmptyTextValid.
		/// </summary>
		private bool mbAcceptTextOnLostFocus = true;
		private string msPrompt;
		private object mValue;
		private bool mbSelectTextOnFocus;
		private bool mbInvokesCommand;
		private string msTextValue;
		private System.Windows.Input.ICommand mCommandHandler;
		private bool mbIsEmptyTextValid = true;
	}
}
