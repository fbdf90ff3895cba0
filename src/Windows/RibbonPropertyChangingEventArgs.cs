using System;

namespace Autodesk.Windows
{
	/// <summary>
	/// Provides data for the <see cref="RibbonControl.PropertyChanging"/> and 
	/// <see cref="RibbonApplicationMenu.PropertyChanging"/> events.
	/// </summary>
	/// <remarks>
	/// <newpara><b>New in 2010</b></newpara>
	/// </remarks>
	[PublicApi]
	public class RibbonPropertyChangingEventArgs : EventArgs
	{
		internal RibbonPropertyChangingEventArgs(object newValue)
		{
			Init(newValue);
		}

		internal void Init(object newValue)
		{
			mNewValue = newValue;
		}

		/// <summary>
		/// Gets the new value for the property.
		/// </summary>		
		[InternalUseOnly]
		public object NewValue
		{
			get { return mNewValue; }
			set { mNewValue = value; }
		}

		private object mNewValue;
	}

	/// <summary>
	/// Provides data for the <see cref="RibbonControl.PropertyChanged"/> and 
	/// <see cref="RibbonApplicationMenu.PropertyChanged"/> events.
	/// </summary>
	/// <remarks>
	/// <newpara><b>New in 2010</b></newpara>
	/// </remarks>
	[PublicApi]
	public class RibbonPropertyChangedEventArgs : EventArgs
	{
		internal RibbonPropertyChangedEventArgs(System.Windows.DependencyPropertyChangedEventArgs args)
		{
			Init(args.OldValue, args.NewValue);
		}

		internal RibbonPropertyChangedEventArgs(object oldValue, object newValue)
		{
			Init(oldValue, newValue);
		}

		internal void Init(object oldValue, object newValue)
		{
			mOldValue = oldValue;
			mNewValue = newValue;
		}

		/// <summary>
		/// Gets the new value for the property.
		/// </summary>		
		[InternalUseOnly]
		public object NewValue
		{
			get { return mNewValue; }
		}

		/// <summary>
		/// Gets the old (previous) value for the property.
		/// </summary>		
		[InternalUseOnly]
		public object OldValue
		{
			get { return mOldValue; }
		}

		private object mNewValue;
		private object mOldValue;
	}
}
