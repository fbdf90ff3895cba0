namespace Autodesk.Private.Windows
{
	using System;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Automation;
	using System.Windows.Input;
	using Autodesk.Windows;
	
	

	

	internal class MenuWindow : Window
	{
		private bool mbClosing = false;
		private Rect mPlacementRect = new Rect();


		public MenuWindow() : base()
		{
			this.SizeToContent = SizeToContent.WidthAndHeight;
			this.WindowStyle = WindowStyle.None;
			this.ShowInTaskbar = false;
			this.ResizeMode = ResizeMode.NoResize;

			AutomationProperties.SetName(this, "ApplicationMenuWindow");
			AutomationProperties.SetAutomationId(this, "Id_ApplicationMenuWindow");

			this.Closing += new CancelEventHandler(this.MenuWindow_Closing);
			this.Deactivated += new EventHandler(this.MenuWindow_Deactivated);

		}


		internal Rect PlacementRectangle
		{
			get{return this.mPlacementRect;}
			set{this.mPlacementRect = value;}
		}


		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);

			// Can't let the menu hang off the screen so we
			// need to see if it does and then make sure it is
			// moved back inside the work area.
			Rect rWindRect = new Rect(this.mPlacementRect.Left,
				this.mPlacementRect.Bottom,
				this.ActualWidth,
				this.ActualHeight);


			Rect rScreen = NativeMethods.GetCurrentWorkArea(this.mPlacementRect);
			if (!rScreen.Contains(rWindRect))
			{
				if (rWindRect.Left < rScreen.Left)
				{
					rWindRect.Offset(rScreen.Left - rWindRect.Left, 0.0);
				}

				if (rWindRect.Right > rScreen.Right)
				{
					rWindRect.Offset(rScreen.Right - rWindRect.Right, 0.0);
				}

				double dDistFromBottom = rScreen.Bottom - this.mPlacementRect.Bottom;
				double dDistFromTop = this.mPlacementRect.Top - rScreen.Top;

				// First check to see if we can show below the
				// origin point.
				if (dDistFromBottom < this.ActualHeight)
				{
					// Check to see if there is enough room above
					// the origin.  If so, we can show the menu
					// above the origin.
					if (dDistFromTop >= this.ActualHeight)
					{
						rWindRect.Offset(0, -(this.ActualHeight + this.mPlacementRect.Height));
					}
					else
					{
						// Neither above nor below fits so we
						// will shift the window so it is beside
						// the origin instead of below it.
						double dHoriz = ((this.mPlacementRect.Right + this.ActualWidth > rScreen.Right) ?
							(this.mPlacementRect.Left - rWindRect.Right) : this.mPlacementRect.Width);
						double dVert = rScreen.Bottom - this.ActualHeight - this.mPlacementRect.Bottom;
						rWindRect.Offset(dHoriz, dVert);
					}
				}
			}

			this.Left = rWindRect.Left;
			this.Top = rWindRect.Top;

			MenuControl mc = this.Content as MenuControl;
			if (mc != null)
			{
				mc.InitializeMenu();
			}

		}


		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);

			// Alt + Space
			if (e.Key == Key.System && e.SystemKey == Key.Space)
			{
				e.Handled = true;
				this.Dismiss();
			}
		}


		private void MenuWindow_Closing(object sender, CancelEventArgs e)
		{
			this.mbClosing = true;
		}


		private void MenuWindow_Deactivated(object sender, EventArgs e)
		{
			this.Dismiss();
		}


		internal void Dismiss()
		{
			if (this.mbClosing)
			{
				return;
			}

			MenuControl mc = this.Content as MenuControl;
			if ((mc != null) && (mc.Menu != null))
			{
				mc.Menu.IsOpen = false;
			}
			else
			{
				this.Visibility = Visibility.Hidden;
			}
		}



	}
}
