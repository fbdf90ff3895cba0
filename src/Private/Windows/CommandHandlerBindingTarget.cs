using System.Windows;
using System.Windows.Input;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// Target object for an item's CommandHandlerBinding: RibbonCommandItem binds the
    /// CommandHandler property and reads the resolved handler back.
    /// </summary>
    internal class CommandHandlerBindingTarget : DependencyObject
    {
        public static readonly DependencyProperty CommandHandlerProperty =
            DependencyProperty.Register("CommandHandler", typeof(ICommand), typeof(CommandHandlerBindingTarget));

        public ICommand CommandHandler
        {
            get { return (ICommand)GetValue(CommandHandlerProperty); }
        }
    }
}
