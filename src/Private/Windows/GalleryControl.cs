/*
 * Defines a ribbon gallery control whose state lives in dependency properties: the item sources,
 * the Current item, display mode and drop-down sizing, and the command handler that receives
 * picks. Clicks reach it as the routed GalleryCommand or GalleryMenuCommand, which the static
 * constructor binds once per class. Both lead to ExecuteGalleryCommand. For a grid item it first
 * makes the parameter Current, then passes the pick to the first command handler it can find. Any
 * change to Current, by a pick or by a binding, raises CurrentChanged; a templated list box
 * listens to that event to mark the item and scroll to it. When keyboard focus leaves the control,
 * an open drop-down closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Autodesk.Windows;
using Autodesk.Private.Windows;

namespace Autodesk.Private.Windows
{
	/// <summary>
	/// PropertyChanged is raised only through NotifyPropertyChanged. The dependency properties
	/// below notify through the property system and never call it.
	/// </summary>
	public class GalleryControl : Control, System.ComponentModel.INotifyPropertyChanged
	{
		#region DependencyProperties

		/// <summary>
		/// Changing the item source invalidates measure, because a different set of items can
		/// change the desired size of the wrapping grid.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty =
				DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(GalleryControl),
				new FrameworkPropertyMetadata(null,
					FrameworkPropertyMetadataOptions.AffectsMeasure
					));

		/// <summary>
		/// This option only re-arranges the control: a new menu source does not cause a new measure
		/// pass.
		/// </summary>
		public static readonly DependencyProperty MenuItemsSourceProperty =
				DependencyProperty.Register("MenuItemsSource", typeof(IEnumerable), typeof(GalleryControl),
				new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.AffectsArrange));

		/// <summary>
		/// Current has no coercion or validation, so any object can be stored, including one that
		/// is not in ItemsSource. The change callback is the only hook that raises CurrentChanged.
		/// </summary>
		public static readonly DependencyProperty CurrentProperty =
				DependencyProperty.Register("Current", typeof(object), typeof(GalleryControl),
				new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.AffectsRender,
				OnCurrentChanged));
		/// <summary>
		/// Changes to the mode and to the sizing properties below re-arrange both this control and
		/// its parent, since they change how much room the gallery takes in its container.
		/// </summary>
		public static readonly DependencyProperty DisplayModeProperty =
				DependencyProperty.Register("DisplayMode", typeof(GalleryDisplayMode), typeof(GalleryControl),
				new FrameworkPropertyMetadata(GalleryDisplayMode.Window,
				FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange));

		public static readonly DependencyProperty DropDownWidthProperty =
				DependencyProperty.Register("DropDownWidth", typeof(double), typeof(GalleryControl),
				new FrameworkPropertyMetadata(DefaultDropDownWidth,
				FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange));

		public static readonly DependencyProperty MaxDropDownHeightProperty =
				DependencyProperty.Register("MaxDropDownHeight", typeof(double), typeof(GalleryControl),
				new FrameworkPropertyMetadata(DefaultMaxDropDownHeight,
				FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange));

		/// <summary>
		/// No validate callback is registered, so zero or negative row counts are stored as given.
		/// </summary>
		public static readonly DependencyProperty RowsInWindowModeProperty =
				DependencyProperty.Register("RowsInWindowMode", typeof(int), typeof(GalleryControl),
				new FrameworkPropertyMetadata(1,
				FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange));

		/// <summary>
		/// OnIsKeyboardFocusWithinChanged clears this when focus leaves the control. The list box
		/// reads it to decide whether Right or Down moves focus into the items.
		/// </summary>
		public static readonly DependencyProperty IsDropDownOpenProperty =
				DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(GalleryControl),
				new FrameworkPropertyMetadata(false,
				FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange));

		/// <summary>
		/// This is an optional explicit handler. ExecuteGalleryCommand uses it only when the picked
		/// item has no handler of its own, and searches further when it is null.
		/// </summary>
		public static readonly DependencyProperty CommandHandlerProperty =
				DependencyProperty.Register("CommandHandler", typeof(ICommand), typeof(GalleryControl),
				new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentArrange));

		/// <summary>
		/// Text, Image and LargeImage are marked Inherits, so descendants that use these same
		/// properties read the value set on the control.
		/// </summary>
		public static readonly DependencyProperty TextProperty =
				DependencyProperty.Register("Text", typeof(string), typeof(GalleryControl),
				new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure
				| FrameworkPropertyMetadataOptions.Inherits));

		public static readonly DependencyProperty ImageProperty =
				DependencyProperty.Register("Image", typeof(ImageSource), typeof(GalleryControl),
				new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure
				| FrameworkPropertyMetadataOptions.Inherits));

		public static readonly DependencyProperty LargeImageProperty =
				DependencyProperty.Register("LargeImage", typeof(ImageSource), typeof(GalleryControl),
				new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure
				| FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// Changing this template re-measures this control and its parent, because the shown
		/// content can change size.
		/// </summary>
		public static readonly DependencyProperty SelectionBoxItemTemplateProperty =
				DependencyProperty.Register("SelectionBoxItemTemplate", typeof(DataTemplate), typeof(GalleryControl),
				new FrameworkPropertyMetadata(null,
				FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure));

		/// <summary>
		/// These tooltip switches default to true and register no layout options, so changing them
		/// never triggers measure or arrange.
		/// </summary>
		internal static readonly DependencyProperty IsToolTipEnabledProperty =
				DependencyProperty.Register("IsToolTipEnabled", typeof(bool), typeof(GalleryControl),
				new FrameworkPropertyMetadata(true));

		internal static readonly DependencyProperty ShowToolTipOnDisabledProperty =
				DependencyProperty.Register("ShowToolTipOnDisabled", typeof(bool), typeof(GalleryControl),
				new FrameworkPropertyMetadata(true));

		#endregion

		internal const double DefaultDropDownWidth = double.NaN;
		internal const double DefaultMaxDropDownHeight = 320;

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		public event EventHandler CurrentChanged;

		/// <summary>
		/// The Command property defines the command which is triggered when left mouse is pressed at any where in this control
		/// </summary>
		static RoutedCommand mGalleryCommand = new RoutedCommand("GalleryCommand", typeof (GalleryControl));
		/// <summary>
		/// Items in the main grid raise this command; its handler makes the parameter Current
		/// before dispatching it.
		/// </summary>
		public static RoutedCommand GalleryCommand
		{
			get { return mGalleryCommand; }
		}

		static RoutedCommand mGalleryMenuCommand = new RoutedCommand("GalleryMenuCommand", typeof (GalleryControl));
		/// <summary>
		/// Menu items raise this command; its handler dispatches the parameter and leaves Current
		/// unchanged.
		/// </summary>
		public static RoutedCommand GalleryMenuCommand
		{
			get { return mGalleryMenuCommand; }
		}

		/// <summary>
		/// ItemsSource property whose value will be bound to the items of the Combobox
		/// </summary>
		public IEnumerable ItemsSource
		{
			get { return (IEnumerable) GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public IEnumerable MenuItemsSource
		{
			get { return (IEnumerable) GetValue(MenuItemsSourceProperty); }
			set { SetValue(MenuItemsSourceProperty, value); }
		}

		public object Current
		{
			get { return GetValue(CurrentProperty); }
			set { SetValue(CurrentProperty, value); }
		}

		public GalleryDisplayMode DisplayMode
		{
			get { return (GalleryDisplayMode) GetValue(DisplayModeProperty); }
			set { SetValue(DisplayModeProperty, value); }
		}

		public double DropDownWidth
		{
			get { return (double) GetValue(DropDownWidthProperty); }
			set { SetValue(DropDownWidthProperty, value); }
		}

		public double MaxDropDownHeight
		{
			get { return (double) GetValue(MaxDropDownHeightProperty); }
			set { SetValue(MaxDropDownHeightProperty, value); }
		}

		public int RowsInWindowMode
		{
			get { return (int) GetValue(RowsInWindowModeProperty); }
			set { SetValue(RowsInWindowModeProperty, value); }
		}

		public bool IsDropDownOpen
		{
			get { return (bool) GetValue(IsDropDownOpenProperty); }
			set { SetValue(IsDropDownOpenProperty, value); }
		}

		public ICommand CommandHandler
		{
			get { return (ICommand) GetValue(CommandHandlerProperty); }
			set { SetValue(CommandHandlerProperty, value); }
		}

		public string Text
		{
			get { return (string) GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public ImageSource Image
		{
			get { return (ImageSource) GetValue(ImageProperty); }
			set { SetValue(ImageProperty, value); }
		}

		public ImageSource LargeImage
		{
			get { return (ImageSource) GetValue(LargeImageProperty); }
			set { SetValue(LargeImageProperty, value); }
		}

		public DataTemplate SelectionBoxItemTemplate
		{
			get { return (DataTemplate) GetValue(SelectionBoxItemTemplateProperty); }
			set { SetValue(SelectionBoxItemTemplateProperty, value); }
		}

		internal bool IsToolTipEnabled
		{
			get { return (bool) GetValue(IsToolTipEnabledProperty); }
			set { SetValue(IsToolTipEnabledProperty, value); }
		}

		internal bool ShowToolTipOnDisabled
		{
			get { return (bool) GetValue(ShowToolTipOnDisabledProperty); }
			set { SetValue(ShowToolTipOnDisabledProperty, value); }
		}

		/// <summary>
		/// Runs once per type. It points the default style key at this class so its theme template
		/// applies, and it binds both routed commands at class level so every instance handles them
		/// without a binding of its own.
		/// </summary>
		static GalleryControl()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
					typeof(GalleryControl), new FrameworkPropertyMetadata(typeof(GalleryControl)));
			
			CommandManager.RegisterClassCommandBinding(
					typeof(GalleryControl),
					new CommandBinding(GalleryCommand, OnExecuteGalleryCommand, CanExecuteGalleryCommand));

			CommandManager.RegisterClassCommandBinding(
					typeof(GalleryControl),
					new CommandBinding(GalleryMenuCommand, OnExecuteGalleryMenuCommand, CanExecuteGalleryMenuCommand));

		}

		private static void OnCurrentChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
		{
			GalleryControl control = element as GalleryControl;
			control.OnCurrentChanged(e);
		}

		/// <summary>
		/// The sender is the instance the class binding ran on. In release builds, any other sender
		/// is ignored after the debug assertion.
		/// </summary>
		private static void OnExecuteGalleryCommand(object sender, ExecutedRoutedEventArgs args)
		{
			GalleryControl sourceControl = sender as GalleryControl;
			Debug.Assert(sourceControl != null);

			if (sourceControl != null) {
				sourceControl.ExecuteGalleryCommand(args, false);
			}
		}

		/// <summary>
		/// Always executable, so the command never disables the elements bound to it.
		/// </summary>
		private static void CanExecuteGalleryCommand(object sender, CanExecuteRoutedEventArgs args)
		{
			args.CanExecute = true;
		}

		private static void OnExecuteGalleryMenuCommand(object sender, ExecutedRoutedEventArgs args)
		{
			GalleryControl sourceControl = sender as GalleryControl;
			Debug.Assert(sourceControl != null);

			if (sourceControl != null) {
				sourceControl.ExecuteGalleryCommand(args, true);
			}
		}

		private static void CanExecuteGalleryMenuCommand(object sender, CanExecuteRoutedEventArgs args)
		{
			args.CanExecute = true;
		}

		/// <summary>
		/// Raises CurrentChanged with empty arguments. Listeners read Current themselves rather
		/// than taking old or new values from the event.
		/// </summary>
		private void OnCurrentChanged(DependencyPropertyChangedEventArgs e)
		{
			if (CurrentChanged != null) {
				CurrentChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// menuCmd is true for GalleryMenuCommand; in that case Current is left as it was.
		/// </summary>
		private void ExecuteGalleryCommand(ExecutedRoutedEventArgs args, bool menuCmd)
		{
			if (!menuCmd) {
				// Current is set before dispatch, so CurrentChanged listeners such as the list box
				// update before the handler runs.
				Current = args.Parameter;
			}

			//
			// Notify the command target (if there is one)
			//
			ICommand cmd = null;

			// A RibbonCommandItem parameter that carries its own handler takes priority over every
			// other handler.
			RibbonCommandItem commandItem = args.Parameter as RibbonCommandItem;
			if (commandItem != null) {
				cmd = commandItem.CommandHandlerInternal;
			}

			//
			// Determine the command handler
			// 1) if supplied, use it
			// 2) otherwise, find the ribbon or ICommandHandler root of the ribbon item
			// 3) if still not found, use the default application command handler
			//
			ICommandTarget commandTarget = null;
			// commandTarget is set only on the search through the ribbon or the root visual. So if
			// that target exists but its handler is null, cmd falls back to
			// ComponentManager.CommandHandler and OnPreviewExecute still runs on that target.
			if (cmd == null) {
				cmd = CommandHandler;
				if (cmd == null) {
					RibbonControl ribbon = RibbonControl.GetParentRibbonControl(this);
					if (ribbon != null) {
						commandTarget = ribbon as ICommandTarget;
						if (commandTarget != null)
							cmd = commandTarget.CommandHandlerInternal;
					} else {
						// Outside a ribbon, the root visual of this control's presentation source
						// is asked instead.
						commandTarget = PresentationSource.FromVisual(this).RootVisual as ICommandTarget;
						if (commandTarget != null)
							cmd = commandTarget.CommandHandlerInternal;
					}
				}
				if (cmd == null) {
					cmd = ComponentManager.CommandHandler;
				}
			}
			// If no handler is found anywhere, the pick is dropped silently, although for a grid
			// item Current has already changed.
			if (cmd != null) {
				if (commandTarget != null)
					commandTarget.OnPreviewExecute(args.Parameter as RibbonItem);

				// The handler receives the source control and the Current property together with
				// the picked item.
				ItemsControlCommandParameter cmdParam = new ItemsControlCommandParameter(this, CurrentProperty, args.Parameter);
				cmd.Execute(cmdParam);
			}
		}

		protected internal void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null) {
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// This fires as focus enters or leaves the whole subtree. Checking IsKeyboardFocusWithin
		/// keeps the drop-down open while focus only moves between its own items.
		/// </summary>
		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnIsKeyboardFocusWithinChanged(e);

			// If the gallery control does not have a keyboard focus any more, close the drop-down
			if (IsDropDownOpen == true && IsKeyboardFocusWithin == false) {
				IsDropDownOpen = false;
			}
		}
	}
}
