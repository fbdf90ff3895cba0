/*
 * An always-enabled ICommand that passes its parameter unchanged to ComponentManager.InvokeHelp
 * and then raises CanExecuteChanged to any subscribers.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Autodesk.Windows
{
	internal class HelpButtonCommandHandler : ICommand
	{
		private EventHandler canExecuteChanged;

		public event EventHandler CanExecuteChanged
		{
			// Synchronized makes add and remove lock on this instance, so concurrent subscribers
			// don't lose each other.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.canExecuteChanged = (EventHandler)Delegate.Combine(this.canExecuteChanged, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.canExecuteChanged = (EventHandler)Delegate.Remove(this.canExecuteChanged, value);
			}
		}

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			ComponentManager.InvokeHelp(parameter);
			// Listeners that requery after this get the same answer, because CanExecute always
			// returns true.
			this.RaiseCanExecuteChanged();
		}

		private void RaiseCanExecuteChanged()
		{
			if (this.canExecuteChanged != null)
			{
				this.canExecuteChanged(this, new EventArgs());
			}
		}
	}
}
