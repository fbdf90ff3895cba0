/*
 * Holds the state of a panel drag-drop: whether a drag is in progress, whether it moves a floating
 * frame, and the drop result and effect. Only IsDragging raises PropertyChanged; the other setters
 * just store values. Ending a drag also clears the floating-frame flag, and Reset returns result
 * and effect to None.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
	[PrivateUseOnly]
	public class PanelDragDropState : INotifyPropertyChanged
	{
		private PropertyChangedEventHandler propertyChanged;

		private DragDropResult mnDropResult;

		private DragDropEffects mnDropEffect;

		private bool mbIsDragging;

		private bool mbIsDraggingFloatingFrame;

		public event PropertyChangedEventHandler PropertyChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(this.propertyChanged, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(this.propertyChanged, value);
			}
		}

		[PrivateUseOnly]
		public bool IsDragging
		{
			get
			{
				return this.mbIsDragging;
			}
			set
			{
				// Setting the same value does nothing, so listeners only hear real transitions.
				if (this.mbIsDragging != value)
				{
					this.mbIsDragging = value;
					// Clearing IsDragging clears the floating-frame flag before notifying, so a
					// listener reacting to the drag's end sees both false; setting true leaves
					// that flag as it was.
					if (!value)
					{
						this.IsDraggingFloatingFrame = false;
					}
					this.NotifyPropertyChanged("IsDragging");
				}
			}
		}

		[PrivateUseOnly]
		public bool IsDraggingFloatingFrame
		{
			get
			{
				return this.mbIsDraggingFloatingFrame;
			}
			// Raises no notification.
			set
			{
				this.mbIsDraggingFloatingFrame = value;
			}
		}

		internal DragDropResult DropResult
		{
			get
			{
				return this.mnDropResult;
			}
			set
			{
				this.mnDropResult = value;
			}
		}

		[PrivateUseOnly]
		public DragDropEffects DropEffect
		{
			get
			{
				return this.mnDropEffect;
			}
			set
			{
				this.mnDropEffect = value;
			}
		}

		public PanelDragDropState()
		{
			this.Reset();
		}

		/// <summary>
		/// Leaves both drag flags untouched.
		/// </summary>
		public void Reset()
		{
			this.mnDropResult = DragDropResult.None;
			this.mnDropEffect = DragDropEffects.None;
		}

		protected internal void NotifyPropertyChanged(string propertyName)
		{
			// The local copy keeps a concurrent unsubscribe from making the delegate null between
			// the check and the call.
			PropertyChangedEventHandler handler = this.propertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
