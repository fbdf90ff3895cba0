/*
 * Defines the WPF control that hosts a ribbon item, exposing layout, keytip, help and tooltip
 * settings as dependency properties and wiring an optional height-resize grip. Size, IsTextVisible
 * and Orientation flow down the element tree, and a change to any of them makes both this control
 * and its parent measure again. The help properties are attached values read and written through
 * static accessors. When the template is applied, the item found in DataContext decides whether
 * the grip thumb is hooked up and whether IsEnabled is bound to the item.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.Windows;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
	/// <summary>Represents a control for RibbonItem.</summary>
	[PublicApi]
	public class RibbonItemControl : RibbonItemControlBase
	{
		/// <summary>
		/// Inherited by descendant elements, so an inner part can find the element a keytip should
		/// be placed over without it being set on each child.
		/// </summary>
		[InternalUseOnly]
		public static readonly DependencyProperty KeyTipPlacementTargetProperty =
				DependencyProperty.Register("KeyTipPlacementTarget",
											typeof(UIElement),
											typeof(RibbonItemControl),
											new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// Also inherited; the default null means no activation element has been set anywhere up
		/// the tree.
		/// </summary>
		[InternalUseOnly]
		public static readonly DependencyProperty KeyTipActivationTargetProperty =
				DependencyProperty.Register("KeyTipActivationTarget",
											typeof(UIElement),
											typeof(RibbonItemControl),
											new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// A new size changes how much room the item takes in the panel, so both this control and
		/// its parent measure again. It is inherited so nested parts see the same size. The default
		/// is Standard.
		/// </summary>
		[PrivateUseOnly]
		public static readonly DependencyProperty SizeProperty =
				DependencyProperty.Register("Size",
											typeof(RibbonItemSize),
											typeof(RibbonItemControl),
											new FrameworkPropertyMetadata(RibbonItemSize.Standard, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// Defaults to false, so text stays hidden unless this control or an ancestor sets it. Like
		/// Size, a change makes this control and its parent measure again.
		/// </summary>
		[PrivateUseOnly]
		public static readonly DependencyProperty IsTextVisibleProperty =
				DependencyProperty.Register("IsTextVisible",
											typeof(bool),
											typeof(RibbonItemControl),
											new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// Defaults to Horizontal. A change makes this control and its parent measure again, and
		/// children inherit the value.
		/// </summary>
		[PrivateUseOnly]
		public static readonly DependencyProperty OrientationProperty =
				DependencyProperty.Register("Orientation",
											typeof(Orientation),
											typeof(RibbonItemControl),
											new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// An attached, inherited help location read and written through GetHelpSource and
		/// SetHelpSource. Setting it on a container makes it visible from every descendant that has
		/// no value of its own.
		/// </summary>
		internal static readonly DependencyProperty HelpSourceProperty =
				DependencyProperty.Register("HelpSource",
											typeof(Uri),
											typeof(FrameworkElement),
											new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// Paired with HelpSource and inherited the same way; it is null when no ancestor sets it.
		/// </summary>
		internal static readonly DependencyProperty HelpTopicProperty =
				DependencyProperty.Register("HelpTopic",
											typeof(string),
											typeof(FrameworkElement),
											new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// An inherited double that defaults to 0.0 and is exposed through the MinRange wrapper
		/// below.
		/// </summary>
		internal static readonly DependencyProperty MinRangeProperty =
				DependencyProperty.Register("MinRange",
											typeof(double),
											typeof(FrameworkElement),
											new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.Inherits));

		/// <summary>
		/// Not inherited: each control keeps its own flag, which defaults to true.
		/// </summary>
		internal static readonly DependencyProperty IsToolTipEnabledProperty =
				DependencyProperty.Register("IsToolTipEnabled",
											typeof(bool),
											typeof(RibbonItemControl),
											new FrameworkPropertyMetadata(true));
		/// <summary>
		/// Defaults to true and is not inherited.
		/// </summary>
		internal static readonly DependencyProperty ShowToolTipOnDisabledProperty =
				DependencyProperty.Register("ShowToolTipOnDisabled",
											typeof(bool),
											typeof(RibbonItemControl),
											new FrameworkPropertyMetadata(true));

		/// <summary>
		/// The default is read from the shared tooltip settings once, when the type is first
		/// initialized. Later changes to those settings do not alter this default, so controls that
		/// never set the value keep the one read then.
		/// </summary>
		internal static readonly DependencyProperty ToolTipInitialShowDelayProperty =
				DependencyProperty.Register("ToolTipInitialShowDelay",
											typeof(int),
											typeof(RibbonItemControl),
											new FrameworkPropertyMetadata(ComponentManager.ToolTipSettings.InitialShowDelay));

		/// <summary>
		/// Like the show delay, the default is captured once from the shared settings when the type
		/// is initialized.
		/// </summary>
		internal static readonly DependencyProperty ToolTipShowDurationProperty =
				DependencyProperty.Register("ToolTipShowDuration",
											typeof(int),
											typeof(RibbonItemControl),
											new FrameworkPropertyMetadata(ComponentManager.ToolTipSettings.ShowDuration));

		/// <summary>
		/// These static accessors for the attached help values accept any FrameworkElement, not
		/// only ribbon controls.
		/// </summary>
		internal static Uri GetHelpSource(FrameworkElement elem)
		{
			return (Uri)elem.GetValue(HelpSourceProperty);
		}

		internal static void SetHelpSource(FrameworkElement elem, Uri value)
		{
			elem.SetValue(HelpSourceProperty, value);
		}

		internal static string GetHelpTopic(FrameworkElement elem)
		{
			return (string)elem.GetValue(HelpTopicProperty);
		}

		internal static void SetHelpTopic(FrameworkElement elem, string value)
		{
			elem.SetValue(HelpTopicProperty, value);
		}

		/// <summary>Gets or sets the UIElement that defines the location when a keytip appears over the control.</summary>
		[System.ComponentModel.DefaultValue(null)]
		[PublicApi]
		public UIElement KeyTipPlacementTarget
		{
			get { return (UIElement)GetValue(KeyTipPlacementTargetProperty); }
			set { SetValue(KeyTipPlacementTargetProperty, value); }
		}

		/// <summary>Gets or sets the UIElement that activates a keytip.</summary>
		[System.ComponentModel.DefaultValue(null)]
		[PublicApi]
		public UIElement KeyTipActivationTarget
		{
			get { return (UIElement)GetValue(KeyTipActivationTargetProperty); }
			set { SetValue(KeyTipActivationTargetProperty, value); }
		}

		/// <summary>
		/// Gets or sets size of RibbonItemControl
		/// </summary>
		[PrivateUseOnly]
		public RibbonItemSize Size
		{
			get { return (RibbonItemSize)GetValue(SizeProperty); }
			set { SetValue(SizeProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets whether text is visible
		/// </summary>
		[PrivateUseOnly]
		public bool IsTextVisible
		{
			get { return (bool)GetValue(IsTextVisibleProperty); }
			set { SetValue(IsTextVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets Orientation
		/// </summary>
		[PrivateUseOnly]
		public Orientation Orientation
		{
			get { return (Orientation) GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		[PrivateUseOnly]
		public double MinRange
		{
			get { return (double)GetValue(MinRangeProperty); }
			set { SetValue(MinRangeProperty, value); }
		}
		internal bool IsToolTipEnabled
		{
			get { return (bool)GetValue(IsToolTipEnabledProperty); }
			set { SetValue(IsToolTipEnabledProperty, value); }
		}
		internal bool ShowToolTipOnDisabled
		{
			get { return (bool)GetValue(ShowToolTipOnDisabledProperty); }
			set { SetValue(ShowToolTipOnDisabledProperty, value); }
		}
		internal int ToolTipInitialShowDelay
		{
			get { return (int)GetValue(ToolTipInitialShowDelayProperty); }
			set { SetValue(ToolTipInitialShowDelayProperty, value); }
		}
		internal int ToolTipShowDuration
		{
			get { return (int)GetValue(ToolTipShowDurationProperty); }
			set { SetValue(ToolTipShowDurationProperty, value); }
		}
		/// <seealso cref="System.Windows.FrameworkElement.OnApplyTemplate"/>
		[PrivateUseOnly]
		public override void OnApplyTemplate()
		{
			// The base call comes first so the template parts exist before they are looked up by
			// name.
			base.OnApplyTemplate();

			// Everything below depends on the data item present when the template is applied. A
			// DataContext set later does not hook up the grip or the IsEnabled binding.
			RibbonItem data = DataContext as RibbonItem;
			if (data != null)
			{
				if (data.CanResizeHeightWithGrip)
				{
					// The grip only works if the template contains a Thumb named PART_Thumb;
					// without one, resizing is not available.
					if (RibbonUtil.GetDescendantByName(this, "PART_Thumb") is Thumb thumb)
					{
						thumb.DragDelta += Thumb_DragDelta;
					}
				}

				// Lets the item's own binding drive IsEnabled in place of any local value.
				if (data.IsEnabledBinding != null)
				{
					SetBinding(IsEnabledProperty, data.IsEnabledBinding);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether this control is collapsed
		/// </summary>
		internal bool IsCollapsed
		{
			// Stored as an attached value of RibbonItemStyle on this element rather than in a
			// field here.
			get { return RibbonItemStyle.GetIsCollapsed(this); }
			set { RibbonItemStyle.SetIsCollapsed(this, value); }
		}

		static RibbonItemControl()
		{
			// Makes WPF look up the theme style keyed by this type instead of the base class
			// style.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonItemControl), new FrameworkPropertyMetadata(typeof(RibbonItemControl)));
		}

		/// <summary>
		/// Turns the vertical distance of a grip drag into an explicit Height.
		/// </summary>
		private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			// Starts from the rendered height rather than Height, because Height is NaN until it
			// is first set.
			var height = ActualHeight + e.VerticalChange;
			// Results that are zero or negative are ignored. With ActualHeight 40, a drag of -50
			// gives -10 and the height stays as it was; a drag of +15 sets Height to 55.
			if (height > 0)
			{
				Height = height;
			}
		}		
	}
}
