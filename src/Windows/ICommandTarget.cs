using System.Windows.Input;

namespace Autodesk.Windows
{
    /// <summary>
    /// Implemented by the controls that InternalCommands.GenericCommand routes to: it gives the
    /// command handler of the control and lets the control see the parameter before execution.
    /// </summary>
    [InternalUseOnly]
    public interface ICommandTarget
    {
        /// <summary>
        /// The command handler that executes the commands raised in this control.
        /// </summary>
        ICommand CommandHandlerInternal { get; }

        /// <summary>
        /// Called with the command parameter before the command executes.
        /// </summary>
        void OnPreviewExecute(object param);
    }
}
