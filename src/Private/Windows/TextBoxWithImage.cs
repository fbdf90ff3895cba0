using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// The text box of a ribbon text box item (its DataContext); the template shows the item's
    /// image beside it. Enter, and losing focus when the item accepts text on lost focus, write the
    /// text to the item; Escape, and losing focus otherwise, bring the item's text back.
    /// </summary>
    internal class TextBoxWithImage : TextBox
    {
        /// <summary>
        /// Whether the item asks for its text to be selected when the box gets the focus.
        /// </summary>
        public bool SelectTextOnFocus
        {
            get
            {
                RibbonTextBox item = DataContext as RibbonTextBox;
                return item != null && item.SelectTextOnFocus;
            }
        }

        /// <summary>
        /// Writes the text to the item. Text the item rejects (or empty text where that is not
        /// valid) is replaced by the item's text and false is returned.
        /// </summary>
        protected virtual bool UpdateSourceValue()
        {
            RibbonTextBox item = DataContext as RibbonTextBox;
            if (item == null)
                return false;

            bool accepted = (item.IsEmptyTextValid || !string.IsNullOrEmpty(Text)) && item.SetValueFromText(Text);
            Text = item.TextValue;
            return accepted;
        }

        private void RestoreSourceValue()
        {
            RibbonTextBox item = DataContext as RibbonTextBox;
            if (item != null)
                Text = item.TextValue;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (SelectTextOnFocus)
                SelectAll();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            RibbonTextBox item = DataContext as RibbonTextBox;
            if (item != null && item.AcceptTextOnLostFocus)
                UpdateSourceValue();
            else
                RestoreSourceValue();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
            {
                RibbonTextBox item = DataContext as RibbonTextBox;
                if (UpdateSourceValue() && item != null && item.InvokesCommand)
                {
                    // The item's handler, else its command target's (the ribbon's, a toolbar's), else the application's.
                    ICommandTarget target = RibbonUtil.GetAncestor(this, typeof(ICommandTarget), true) as ICommandTarget;
                    ICommand handler = item.CommandHandler ?? (target != null ? target.CommandHandlerInternal : ComponentManager.CommandHandler);
                    ComponentManager.OnPreviewExecute(item);
                    if (handler != null && handler.CanExecute(item))
                        handler.Execute(item);
                }
            }
            else if (e.Key == Key.Escape)
            {
                RestoreSourceValue();
            }
        }
    }
}
