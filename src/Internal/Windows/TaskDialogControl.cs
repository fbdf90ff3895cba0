/*
 * Draws a task dialog inside WPF content: its title, main instruction, content and verification
 * text above a row of its custom and common buttons. The hidden-dialogs tree uses it as the preview
 * of a dialog that was loaded from XAML; in preview mode the buttons are shown disabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    internal class TaskDialogControl : ContentControl
    {
        public bool IsInPreviewMode { get; set; }

        public TaskDialog TaskDialog
        {
            get { return mTaskDialog; }
            set
            {
                mTaskDialog = value;
                Content = value != null ? CreateContent(value) : null;
            }
        }

        UIElement CreateContent(TaskDialog dialog)
        {
            StackPanel panel = new StackPanel();
            string[] texts = { dialog.WindowTitle, dialog.MainInstruction, dialog.ContentText, dialog.VerificationText };
            for (int i = 0; i < texts.Length; i++)
            {
                if (!string.IsNullOrEmpty(texts[i]))
                {
                    panel.Children.Add(new TextBlock { Text = texts[i], TextWrapping = TextWrapping.Wrap, Margin = new Thickness(4),
                        FontWeight = i == 1 ? FontWeights.Bold : FontWeights.Normal });
                }
            }

            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (TaskDialogButton button in dialog.Buttons)
            {
                buttons.Children.Add(CreateButton(button.ButtonText));
            }
            foreach (TaskDialogCommonButtons common in Enum.GetValues(typeof(TaskDialogCommonButtons)))
            {
                if (common != TaskDialogCommonButtons.None && (dialog.CommonButtons & common) == common)
                {
                    buttons.Children.Add(CreateButton(common.ToString()));
                }
            }
            panel.Children.Add(buttons);
            return panel;
        }

        Button CreateButton(string text)
        {
            return new Button { Content = text, IsEnabled = !IsInPreviewMode, MinWidth = 75, Margin = new Thickness(4) };
        }

        TaskDialog mTaskDialog;
    }
}
