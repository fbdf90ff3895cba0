using System;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Autodesk.Windows.ToolBars {
	/// <summary>
	/// Provides information about an event that has occurred in a collection.
	/// </summary>
	/// <remarks>
	/// Modeled after System.Collections.Specialized.NotifyCollectionChangedEventArgs.
	/// </remarks>
	[InternalUseOnly]
	public class ValidateItemEventArgs : System.EventArgs {
		private object mItem = null;
        private int mnIndex = -1;
        private NotifyCollectionChangedAction mAction;
        private bool mbIsValid = true;
        private Exception mException = null;

		/// <summary>
		/// Gets the item being validated.
		/// </summary>
		[InternalUseOnly]
		[DefaultValue(null)]
		public object Item {
			get { return mItem; }
		}

		/// <summary>
		/// Gets the action that occurred, such as Add, Remove, Replace, or Move.
		/// </summary>
        [InternalUseOnly]
		public NotifyCollectionChangedAction Action {
			get { return mAction; }
		}

		/// <summary>
		/// Gets the index for the requested item.
		/// </summary>
		[InternalUseOnly]
		[DefaultValue(-1)]
		public int Index {
			get { return mnIndex; }
		}

        /// <summary>
        /// Gets or sets whether this item is valid.
        /// </summary>
        [InternalUseOnly]
        [DefaultValue(true)]
        public bool IsValid {
            get { return mbIsValid; }
            set { mbIsValid = value; }
        }

		/// <summary>
		/// Gets or sets the exception that occurred when the collection was being modified 
		/// and the new value is invalid.
		/// </summary>
        [InternalUseOnly]
		[DefaultValue(null)]
		public System.Exception Exception {
			get { return mException; }
            set { mException = value; }
		}

		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="item">The item being validated.</param>
		/// <param name="action">The type of action being performed.</param>
        [InternalUseOnly]
        public ValidateItemEventArgs(object item, NotifyCollectionChangedAction action) {
			mItem = item;
			mAction = action;
		}
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="item">The item being validated.</param>
		/// <param name="action">The type of action being performed.</param>
		/// <param name="index">The location of the item in the collection.</param>
        [InternalUseOnly]
		public ValidateItemEventArgs(object item, NotifyCollectionChangedAction action, int index) : this(item, action) {
			mnIndex = index;
		}

        /// <summary>
        /// Throws the mException.
        /// </summary>
        [InternalUseOnly]
        public void ThrowException() {
            if (!IsValid && Exception != null) {
                throw Exception;
            }
        }
	}
}
