/*
 * A fallback ICommand that is always executable and, when run, shows an error task dialog over the
 * application window telling the host to set ComponentManager.CommandHandler, then raises
 * CanExecuteChanged.
 */
using Autodesk.Private.Windows;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Autodesk.Windows
{
	internal class DefaultCommandHandler : ICommand
	{
		/// <summary>
		/// Backs CanExecuteChanged; the Synchronized accessors lock on this instance, so concurrent
		/// subscribe and unsubscribe calls don't overwrite each other's combined delegate.
		/// </summary>
		private EventHandler canExecuteChanged;

		public event EventHandler CanExecuteChanged
		{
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
			// Never disables, so any bound button or menu item stays enabled.
			return true;
		}

		public void Execute(object parameter)
		{
			(new TaskDialog()
			{
				MainIcon = TaskDialogIcon.Error,
				WindowTitle = "Autodesk",
				MainInstruction = "Default Command Handler",
				ContentText = "This is the default handler for commands.\nSet your command handler in ComponentManager.CommandHandler to handle commands raised by Ribbon, Menu, Quick Access ToolBar, etc.",
				DefaultButton = 1,
				AllowDialogCancellation = true
			}).Show(ComponentManager.ApplicationWindow);
			// Runs after Show returns, prompting bound controls to query CanExecute again, which
			// still returns true.
			this.RaiseCanExecuteChanged();
		}

		private void RaiseCanExecuteChanged()
		{
			// With no subscribers the field is null and nothing is raised.
			if (this.canExecuteChanged != null)
			{
				this.canExecuteChanged(this, new EventArgs());
			}
		}
	}
}
