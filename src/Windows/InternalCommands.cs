/*
 * Declares the ribbon's routed commands and connects them to class-level handlers through
 * CommandManager. The static constructor binds the spin command to every RepeatButton and the
 * stop-search and application-menu commands to every Button. Each control type that uses
 * GenericCommand must call RegisterGenericCommandTarget itself, and that first access also runs
 * the static constructor. The generic handler works out which command item and list button started
 * the event, then passes the item to the first handler it finds: the item's, then the list
 * button's, then the target's own. Its CanExecute counterpart follows the same order.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Autodesk.Internal.Windows;
using Autodesk.Private.Windows;
using Autodesk.Private.Windows.ToolBars;

namespace Autodesk.Windows
{
    /// <summary>
    /// Container class for the internal commands that are supported
    /// </summary>
    internal static class InternalCommands
    {
        /// <summary>
        /// Provides a run-time generic command implementation (generic for use in all ribbon controls).
        /// 
        /// To use: MenuItem.CommandTarget = "{x:Static ribbon:InternalCommands.GenericCommand}"
        /// </summary>
        public static RoutedCommand GenericCommand { get { return mGenericCommand; } }
        /// <summary>
        /// Static field initializers run before the static constructor body, so every command
        /// exists by the time it is bound.
        /// </summary>
        private static RoutedCommand mGenericCommand = new RoutedCommand("GenericCommand", typeof(InternalCommands));

        /// <summary>
        /// Provides a run-time spinning command implementation
        /// 
        /// To use: RepeatButton.CommandTarget = "{x:Static ribbon:InternalCommands.SpinCommand}"
        /// </summary>
        public static RoutedCommand SpinCommand { get { return mSpinCommand; } }
        private static RoutedCommand mSpinCommand = new RoutedCommand("SpinCommand", typeof(RepeatButton));

        /// <summary>
        /// Provides a run-time StopSearchCommand - this is specific to the command search textbox.
        /// 
        /// To use: Button.CommandTarget = "{x:Static ribbon:InternalCommands.StopSearchCommand}"
        /// </summary>
        public static RoutedCommand StopSearchCommand { get { return mStopSearchCommand; } }
        private static RoutedCommand mStopSearchCommand = new RoutedCommand("StopSearchCommand", typeof(RepeatButton));

        /// <summary>
        /// Excecutes when the application menu main menu item is clicked.  This makes the sub-menu popup.
        /// The main menu sub popup rendering depends on some text box size calculations, and the default
        /// for that from a command execution (occuring during the UI animation pass) has not yet occured.
        /// We need to avoid opening the sub menu until after layout has occured so the main item
        /// pull the correct populated textbox width.
        /// </summary>
        public static RoutedCommand ApplicationMenuMainMenuItemCommand { get { return mApplicationMenuMainMenuItemCommand; } }
        private static RoutedCommand mApplicationMenuMainMenuItemCommand = new RoutedCommand("ApplicationMenuMainMenuItemCommand", typeof(Button));

        /// <summary>
        /// Constructor for registration internal commands 
        /// </summary>
        static InternalCommands()
        {
            // Class bindings apply to every RepeatButton and Button in the application, and their
            // CanExecute handlers always report true.
            CommandManager.RegisterClassCommandBinding(typeof(RepeatButton), new CommandBinding(SpinCommand, OnSpinCommandExecute, CanExecuteSpinCommand));
            CommandManager.RegisterClassCommandBinding(typeof(Button), new CommandBinding(StopSearchCommand, OnExecuteStopSearchCommand, CanExecuteStopSearchCommand));
            CommandManager.RegisterClassCommandBinding(typeof(Button), new CommandBinding(ApplicationMenuMainMenuItemCommand, OnExecuteApplicationMenuMainMenuItemCommand, CanExecuteApplicationMenuMainMenuItemCommand));
        }

        /// <summary>
        /// This function registers the generic command binding for the given type
        /// </summary>
        /// <param name="type">Type to register the command binding for</param>
        internal static void RegisterGenericCommandTarget(Type type)
        {
            // Adds a class binding for the given type each time it is called.
            CommandManager.RegisterClassCommandBinding(type,
                new CommandBinding(GenericCommand,
                                   new ExecutedRoutedEventHandler(OnExecuteGenericCommand),
                                   new CanExecuteRoutedEventHandler(CanExecuteGenericCommand)));
        }

        /// <summary>
        /// This function executes the generic command
        /// </summary>
        /// <param name="sender">Command's source</param>
        /// <param name="args">Event arguments</param>
        private static void OnExecuteGenericCommand(object sender, ExecutedRoutedEventArgs args)
        {
            // Any type registered for GenericCommand must implement ICommandTarget, or executing
            // it throws.
            ICommandTarget commandTarget = sender as ICommandTarget;
            if (commandTarget == null)
            {
                throw new InvalidOperationException(string.Format("Type does not support ICommandTarget interface. Please implement this interface."));
            }

            // When the reposted call runs, the menu is already closed, so it passes this check and
            // carries on with the same sender and args. ApplicationIdle lets pending input and
            // layout work finish first.
            MenuControl menu = sender as MenuControl;
            if (menu != null && menu.Menu.IsOpen)
            {
                // For MenuItems, we want to delay executing commands until the menu is completely closed.
                // If we didn't do this, the command that it execute would run before the menu fully closed.
                // This would cause the focus to be set wrong and the menu to be closed when a new window pops up.
                // So, we close the menu first and post a delayed command back.
                menu.Menu.IsOpen = false;
                menu.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new OnExecuteGenericCommandDelegate(OnExecuteGenericCommand), sender, args);
                return;
            }
            else
            {
                // A toolbar's overflow popup is closed before the command runs, while a panel
                // preview returns without running anything.
                ToolBarControl toolBar = sender as ToolBarControl;
                if (toolBar != null)
                    toolBar.IsOverflowOpen = false;
                else
                {
                    RibbonPanelPreviewControl panelPreview = sender as RibbonPanelPreviewControl;
                    if (panelPreview != null)
                        return; //Nothing should ever happen on the panel preview
                }
            }

            // The item and list button are worked out from what raised the event. A list item
            // button or check box gives the list button through its ContainerItem. Any other
            // element gives it through its DataContext. In every case the command item is the
            // parameter, when it is a RibbonCommandItem.
            RibbonCommandItem commandItem = null;
            RibbonListButton listButton = args.Parameter as RibbonListButton;
            ListItemButton itemButton = args.OriginalSource as ListItemButton;
            if (itemButton != null)
            {
                listButton = itemButton.ContainerItem as RibbonListButton;
                commandItem = args.Parameter as RibbonCommandItem;
                // Only menu items inside a combo box close its drop-down; other items leave it
                // open.
                if (commandItem is RibbonMenuItem)
                {
                    //Inside menu flyouts, if new menu items are created, the menu that they get placed on doesn't get closed.
                    //The default for "Recent" is to quick a few checkboxes/menus in a sequence.  As
                    //such, they leave the menu open
                    ComboBox comboBox = RibbonUtil.GetAncestor(itemButton, typeof(ComboBox), true) as ComboBox;
                    if (comboBox != null)
                        comboBox.IsDropDownOpen = false;
                }
            }
            else if (args.OriginalSource is ListItemCheckBox)
            {
                ListItemCheckBox checkBox = args.OriginalSource as ListItemCheckBox;
                listButton = checkBox.ContainerItem as RibbonListButton;
                commandItem = args.Parameter as RibbonCommandItem;
            }
            else
            {
                FrameworkElement element = args.OriginalSource as FrameworkElement;
                if (element != null)
                    listButton = element.DataContext as RibbonListButton;
                commandItem = args.Parameter as RibbonCommandItem;
            }

            // Execute command
            if (commandItem != null)
                commandTarget.OnPreviewExecute(commandItem);

            // Order of precedence: the item's handler, then the list button's, then the target's.
            // All three receive commandItem, which may be null. OnPreviewExecute runs only when an
            // item was found.
            if (commandItem != null && commandItem.CommandHandlerInternal != null)
                commandItem.CommandHandlerInternal.Execute(commandItem);
            else if (listButton != null && listButton.CommandHandlerInternal != null)
                listButton.CommandHandlerInternal.Execute(commandItem);
            else if (commandTarget.CommandHandlerInternal != null)
                commandTarget.CommandHandlerInternal.Execute(commandItem);
        }

        /// <summary>
        /// Matches OnExecuteGenericCommand, so the call can be reposted through
        /// Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void OnExecuteGenericCommandDelegate(object sender, ExecutedRoutedEventArgs args);

        /// <summary>
        /// Uses the same lookup as the execute handler. When no handler is found, CanExecute stays
        /// at its default of false.
        /// </summary>
        private static void CanExecuteGenericCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            // Check command target type
            ICommandTarget commandTarget = sender as ICommandTarget;
            if (commandTarget == null)
            {
                throw new InvalidOperationException(string.Format("Type does not support ICommandTarget interface. Please implement this interface."));
            }

            // See if this is a preview control, if so we always return true - this allows us to hover over a panel-preview and see his help and hover-effects
            RibbonPanelPreviewControl panelPreview = sender as RibbonPanelPreviewControl;
            if (panelPreview != null)
            {
                args.CanExecute = true;
                return;
            }

            RibbonCommandItem commandItem = null;
            RibbonListButton listButton = args.Parameter as RibbonListButton;

            ListItemButton itemButton = args.OriginalSource as ListItemButton;
            if (itemButton != null)
            {
                listButton = itemButton.ContainerItem as RibbonListButton;
                commandItem = args.Parameter as RibbonCommandItem;
            }
            else if (args.OriginalSource is ListItemCheckBox)
            {
                ListItemCheckBox checkBox = args.OriginalSource as ListItemCheckBox;
                listButton = checkBox.ContainerItem as RibbonListButton;
                commandItem = args.Parameter as RibbonCommandItem;
            }
            else
            {
                FrameworkElement element = args.OriginalSource as FrameworkElement;
                if (element != null)
                    listButton = element.DataContext as RibbonListButton;
                commandItem = args.Parameter as RibbonCommandItem;
            }

            // The item's handler receives args.Parameter, which is the same object as commandItem
            // here.
            if (commandItem != null && commandItem.CommandHandlerInternal != null)
                args.CanExecute = commandItem.CommandHandlerInternal.CanExecute(args.Parameter);
            else if (listButton != null && listButton.CommandHandlerInternal != null)
                args.CanExecute = listButton.CommandHandlerInternal.CanExecute(commandItem);
            else if (commandTarget.CommandHandlerInternal != null)
                args.CanExecute = commandTarget.CommandHandlerInternal.CanExecute(commandItem);
        }

        /// <summary>
        /// The spinner is found through the DataContext of the element that raised the command. The
        /// parameter must be a numeric string: "1" spins with true, "0" with false. A non-string
        /// parameter throws InvalidCastException, and a non-numeric one throws FormatException.
        /// </summary>
        private static void OnSpinCommandExecute(object sender, ExecutedRoutedEventArgs args)
        {
            FrameworkElement element = args.OriginalSource as FrameworkElement;
            if (element == null)
                return;

            RibbonSpinner spinner = element.DataContext as RibbonSpinner;
            if (spinner != null)
            {
                if (args.Parameter == null)
                    throw new ArgumentNullException(@"args.CommandParameter");
                int direction = int.Parse((string)args.Parameter);
                spinner.Spin(direction != 0);
            }
        }

        private static void CanExecuteSpinCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
            // Marking the query handled stops it at the first binding that answers it.
            args.Handled = true;
        }

        private static void OnExecuteStopSearchCommand(object sender, ExecutedRoutedEventArgs args)
        {
            FrameworkElement element = args.OriginalSource as FrameworkElement;
            if (element == null)
                return;

            // Only an element created by a MenuControl's template, with that MenuControl as its
            // direct templated parent, stops the search.
            MenuControl menu = element.TemplatedParent as MenuControl;
            if (menu == null)
                return;

            menu.StopSearch(); //fires the stop search event
        }

        private static void CanExecuteStopSearchCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
            args.Handled = true;
        }

        private static void OnExecuteApplicationMenuMainMenuItemCommand(object sender, ExecutedRoutedEventArgs args)
        {
            FrameworkElement element = args.OriginalSource as FrameworkElement;
            if (element == null)
                return;

            // Opens the sub-menu of the nearest MenuListBoxItem ancestor, and does nothing when
            // there is none.
            MenuListBoxItem item = RibbonUtil.GetAncestor(element, typeof(MenuListBoxItem)) as MenuListBoxItem;
            if (item != null)
                item.IsSubMenuOpen = true;
        }

        private static void CanExecuteApplicationMenuMainMenuItemCommand(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
            args.Handled = true;
        }
    }
}
