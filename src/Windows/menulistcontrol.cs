using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.Windows
{
    public class MenuListControl : GalleryListControl, ICommandSource
    {

        #region Constructors
        
        static MenuListControl()
        {
        }
    
        //----------------------------------------
        public MenuListControl()
        //----------------------------------------
        {
        }
        #endregion

        #region Event Handlers
    
        //----------------------------------------
        protected override void OnSelectionChanged(SelectionChangedEventArgs args)
        //----------------------------------------
        {
            base.OnSelectionChanged(args);
            // if an item got removed from the list, its just the previous selection getting deselected
            if (args.RemovedItems.Count > 0)
            {
                return;
            }

            if (Command != null)
            {
                RoutedCommand command = Command as RoutedCommand;
                if (command != null)
                {
                    command.Execute(CommandParameter, CommandTarget);
                }
                else
                {
                    Command.Execute(CommandParameter);
                }
            }
        }

        internal void InvalidateSelection()
        {
            // force it blank
            ListBoxItem selectedItem = GetContainerItem(SelectedItem as DependencyObject);


            if (selectedItem != null)
            {
                selectedItem.IsSelected = false;
            }

            SelectedItem = null;
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Command Dependency Propery
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command",
                    typeof(ICommand),
                    typeof(MenuListControl));

        /// <summary>
        /// Gets or sets  the Command property.  This dependency property 
        /// indicates
        /// the command to fire when the item has been selected
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// CommandParameter Dependency Propery
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter",
                    typeof(object), typeof(MenuListControl),
                    new FrameworkPropertyMetadata((object)null));

        /// <summary>
        /// Gets or sets  the CommandParameter property.  This dependency property 
        /// indicates
        /// the command parameter to use when firing the Command
        /// </summary>
        public object CommandParameter
        {
            get { return base.GetValue(CommandParameterProperty); }
            set { base.SetValue(CommandParameterProperty, value); }
        }
        
        /// <summary>
        /// CommandTarget Dependency Property
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget",
                        typeof(IInputElement), typeof(MenuListControl),
                        new FrameworkPropertyMetadata((IInputElement)null));

        /// <summary>
        /// Gets or sets the CommandTarget property.  This dependency property 
        /// indicates the element that should be used as a source of 
        /// command execution when firing the Command
        /// </summary>
        public IInputElement CommandTarget
        {
            get { return GetValue(CommandTargetProperty) as IInputElement; }
            set { SetValue(CommandTargetProperty, value); }
        }

        #endregion
    }

}
