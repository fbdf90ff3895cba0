/*
 * A borderless pop-up window turns search result collections into a three-level tree inside
 * mContentStackPanel: group Expanders, then CategoryExpanders, then LinkItemControls. The tree
 * mirrors the PanelNode model held in mPanelNode. AddResultItemCollection merges new results into
 * the model, then walks the whole model, reusing expanders whose titles match case-insensitively
 * and creating the missing ones. Groups and categories can be reordered by drag and drop; the
 * handlers share m_OriginalElement, mOriginalParent and format, which eMouseMove sets before the
 * drag begins. SaveToRegistry snapshots the on-screen order, and Show and ClosePalette run
 * storyboards whose completion handlers finish the job.
 */
namespace Autodesk.Private.InfoCenter
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	using Autodesk.Internal.InfoCenter;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Interop;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using System.Windows.Media.Imaging;
	using System.Windows.Resources;

	/// <summary>
	/// Interaction logic for InfoPalette.xaml
	/// </summary>
	public partial class InfoPalette : Window
	{
		private double m_OriginalLeft;
		private double m_OriginalTop;
		/// <summary>
		/// The group Expander or CategoryExpander being dragged. It is set in eMouseMove and read
		/// by every drag and drop handler to decide which kind of move is under way.
		/// </summary>
		private UIElement m_OriginalElement;
		/// <summary>
		/// The panel holding the dragged element. Drops only reorder this panel's Children, so
		/// elements never move between panels.
		/// </summary>
		private StackPanel mOriginalParent;
		private System.Timers.Timer mTimer;
		/// <summary>
		/// Where the left button was pressed, relative to the pressed element. isDragging compares
		/// the current pointer position against it.
		/// </summary>
		private Point dragStart;
		/// <summary>
		/// Data format named after the header of the group involved in the current drag.
		/// MainCanvasDragOver offers Move only when the dragged data carries this name.
		/// </summary>
		private System.Windows.DataFormat format;

		/// <summary>
		/// Static, so it is shared by every palette. It is true while a spelling-suggestion row is
		/// expected at index 0 of mContentStackPanel.
		/// </summary>
		private static bool mDYMAdded = false;
		private ICColorManager mICColorManager;
		/// <summary>
		/// Profile key remembered by LoadFromRegistry. SaveToRegistry does nothing while it is null
		/// or empty.
		/// </summary>
		private String mRootKey = null;
		/// <summary>
		/// Model of groups, categories and link items that the visual tree is built from. It also
		/// carries favourite flags and page capacities.
		/// </summary>
		internal PanelNode mPanelNode;
		private bool mAnimate = true;
		private PaletteType mType;
		private bool mUpdateNeeded = false;
		/// <summary>
		/// Set by the pin button. While true, losing activation leaves the palette open.
		/// </summary>
		private bool mStayOpen = false;
		private LinkItemTailClickedEventHandler mFavoriteIconCllicked;
		private String mSpellingSuggestion;
		/// <summary>
		/// Makes OnHideWindowCompleted open the settings dialog only after the hide storyboard has
		/// finished.
		/// </summary>
		private bool mShowSettingsDialogAfterHide;
		/// <summary>
		/// Kept from OnPaletteLoaded so the message hook can invalidate this window's handle.
		/// </summary>
		private HwndSource mHwndSource;

		/// <summary>
		/// Win32 repaint request used by HwndMessageFilter. A zero rectangle pointer means the
		/// whole client area, and 0 for bErase means the background is not erased first.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("User32", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
		internal static extern bool InvalidateRect(IntPtr hwnd, IntPtr lprect, int bErase);

		/// <summary>
		/// Adds drag and drop support to UIElement with name 'exp'.
		/// </summary>
		/// <param name="exp">UIElement to add support to.</param>
		private void WireDragSupport(UIElement exp)
		{
			// Callers pass either a group Expander or a CategoryExpander. For a CategoryExpander
			// the click handlers go on its inner mExpander rather than on the outer control.
			if (exp is Expander)
				(exp as Expander).MouseDoubleClick += new MouseButtonEventHandler(eMouseDoubleClick);
			else
				(exp as CategoryExpander).mExpander.MouseDoubleClick += new MouseButtonEventHandler(eMouseDoubleClick);

			// Preview (tunnelling) events reach the expander before its child controls handle the
			// drag, so each group or category acts as a drop target even when the pointer is over
			// a link inside it.
			exp.PreviewDragEnter += new DragEventHandler(MainCanvasDragEnter);
			exp.PreviewDragLeave += new DragEventHandler(MainCanvasDragLeave);
			exp.PreviewDragOver += new DragEventHandler(MainCanvasDragOver);
			exp.PreviewDrop += new DragEventHandler(MainCanvasDrop);
			exp.PreviewGiveFeedback += new GiveFeedbackEventHandler(eGiveFeedback);
			exp.PreviewMouseMove += new MouseEventHandler(eMouseMove);
			if (exp is Expander)
				(exp as Expander).MouseLeftButtonUp += new MouseButtonEventHandler(eMouseLeftUp);
			else
				if (exp is CategoryExpander)
				(exp as CategoryExpander).mExpander.MouseLeftButtonUp += new MouseButtonEventHandler(eMouseLeftUp);

			// The press records dragStart, which lets eMouseMove tell a click from a drag.
			exp.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(eMouseLeftButtonDown);
		}

		//fades the UIElement while being dragged over different main exapanders
		private void eGiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			// GiveFeedback is raised on the drag source, so the dragged expander dims to half
			// opacity while a move is offered and returns to full opacity otherwise.
			UIElement control = (UIElement)e.Source;

			if ((e.Effects & DragDropEffects.Move) == DragDropEffects.Move)
			{
				control.Opacity = 0.5;
			}
			else
			{
				control.Opacity = 1;
			}
		}

		//Match the mouse location to the UIElement location
		private void eMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			UIElement eSource = (UIElement)e.Source;
			// The position is taken relative to the pressed element. eMouseMove measures against
			// e.Source in the same way, so the two points are comparable.
			dragStart = e.GetPosition(eSource);
			if (mTimer != null)
				mTimer.Dispose();
			mTimer = new System.Timers.Timer();
			mTimer.Start();
		}

		private bool isDragging(Point current)
		{
			// A drag starts once either axis moves more than 3 units. For example, dragStart
			// (10,10) and current (12,14) give a Y difference of 4, so this returns true.
			if (Math.Abs(dragStart.X - current.X) > 3 || Math.Abs(dragStart.Y - current.Y) > 3)
				return true;
			return false;
		}

		private void eMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
		}

		//Expands and collapses the expanders when clicked 
		private void eMouseLeftUp(object sender, MouseButtonEventArgs e)
		{
			// Each release flips IsExpanded, so one click opens or closes a group. UpdateLayout
			// re-measures the window, which sizes its height to content, so the palette grows or
			// shrinks with it.
			if (sender is Expander)
			{
				if ((sender as Expander).IsExpanded)
					(sender as Expander).IsExpanded = false;
				else
					(sender as Expander).IsExpanded = true;

				this.UpdateLayout();
			}
		}

		/// <summary>
		/// Starts the drag. It picks the data format from the group header, records the element and
		/// its parent panel for the drop handlers, then blocks inside DoDragDrop until the drop or
		/// cancel.
		/// </summary>
		private void eMouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				UIElement ele = (UIElement)e.Source;
				CategoryExpander expander = null;
				Point current = e.GetPosition(e.Source as UIElement);
				//if mouse is pressed and mouse is dragging
				if (e.LeftButton == MouseButtonState.Pressed && isDragging(current))
				{
					String name;

					// Only groups and categories are draggable. Movement over any other element
					// returns before the drag state changes.
					if (ele is CategoryExpander || ele is Expander)
					{
						if (ele is CategoryExpander)
						{
							expander = ele as CategoryExpander;
							// A category's format is named after its owning group: _Parent is the
							// group's content panel, and that panel's Parent is the group
							// Expander.
							name = (expander._Parent.Parent as Expander).Header.ToString();
							format = DataFormats.GetDataFormat(name);
						}
						if (ele is Expander)
						{
							format = DataFormats.GetDataFormat((ele as Expander).Header.ToString());
						}
					}
					else
						return;
					DataObject obj = new DataObject();

					//set dragged UIElement ele as the clicked control 
					m_OriginalElement = ele;

					// A category reorders inside its group's content panel. A group reorders
					// inside mContentStackPanel, the panel holding all groups.
					if (expander != null)
						mOriginalParent = (m_OriginalElement as CategoryExpander)._Parent;
					else
						mOriginalParent = (m_OriginalElement as Expander).Parent as StackPanel;

					//"ICDATA" is the value necessary to add the description, category to the item when 
					//dropped in ResultsCanvas
					obj.SetData(format.Name, "ICDATA");

					// Start dragging
					DragDrop.DoDragDrop(
						ele,
						obj,
						DragDropEffects.Copy | DragDropEffects.Move);
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and not rethrown, so a failed drag does not escape the mouse
				// handler.
				InfoLog.AppendMessage(ex.ToString());
			}
			finally
			{
				// Runs after every mouse move, including after DoDragDrop returns. It clears the
				// insert gap and dimming on the last dragged element whether the drop succeeded,
				// was cancelled or threw.
				if (m_OriginalElement is CategoryExpander)
				{
					(m_OriginalElement as CategoryExpander).Margin = new Thickness(0, 0, 0, 0);
					(m_OriginalElement as CategoryExpander).Opacity = 1;
				}
				if (m_OriginalElement is Expander)
				{
					(m_OriginalElement as Expander).Margin = new Thickness(0, 0, 0, 0);
					(m_OriginalElement as Expander).Opacity = 1;
				}
			}
		}

		/// <summary>
		/// Gets called when drag thresh hold is reached
		/// </summary>
		private void DragStarted()
		{
			// Load original location of element
			m_OriginalLeft = Canvas.GetLeft(m_OriginalElement);
			m_OriginalTop = Canvas.GetTop(m_OriginalElement);
		}

		#region Simple Drop Event Handlers - animate the "insert line" showing where the drop will happen

		/// <summary>
		/// Undoes the 5-unit top margin that MainCanvasDragEnter adds as the insert line. It uses
		/// the same cases, so every target highlighted on entry is restored on exit.
		/// </summary>
		private void MainCanvasDragLeave(object sender, DragEventArgs e)
		{
			if (e.Source is CategoryExpander && m_OriginalElement is Expander
				&& (e.Source as CategoryExpander).getGroupExpander() != m_OriginalElement)
				(e.Source as CategoryExpander).getGroupExpander().Margin = new Thickness(0, 0, 0, 0);
			if (e.Source is Expander && m_OriginalElement is Expander)
				(e.Source as Expander).Margin = new Thickness(0, 0, 0, 0);

			// Category highlights apply only inside the dragged category's own group, matched by
			// header text.
			if (e.Source is CategoryExpander && m_OriginalElement is CategoryExpander)
			{
				CategoryExpander cat = e.Source as CategoryExpander;
				if (cat.getGroupExpander().Header.ToString() == (m_OriginalElement as CategoryExpander).getGroupExpander().Header.ToString())
					cat.Margin = new Thickness(0, 0, 0, 0);
			}
		}

		//inserts a line showing at what index the dragged item will be placed
		private void MainCanvasDragEnter(object sender, DragEventArgs e)
		{
			// A 5-unit top margin opens a gap above the target that acts as the insert line. When
			// a group is dragged over a category, the gap goes on that category's group, because
			// groups are only placed before other groups.
			if (e.Source is CategoryExpander && m_OriginalElement is Expander
				&& (e.Source as CategoryExpander).getGroupExpander() != m_OriginalElement)
				(e.Source as CategoryExpander).getGroupExpander().Margin = new Thickness(0, 5, 0, 0);
			if (e.Source is Expander && m_OriginalElement is Expander)
				(e.Source as Expander).Margin = new Thickness(0, 5, 0, 0);

			if (e.Source is CategoryExpander && m_OriginalElement is CategoryExpander)
			{
				CategoryExpander cat = e.Source as CategoryExpander;

				// A category dragged over a category of a different group gets no gap and its
				// dimming is cleared, since MainCanvasDrop only reorders categories within one
				// group.
				if (cat.getGroupExpander().Header.ToString() == (m_OriginalElement as CategoryExpander).getGroupExpander().Header.ToString())
					cat.Margin = new Thickness(0, 5, 0, 0);
				else
					m_OriginalElement.Opacity = 1;
			}

			// A category held over a group shows the no-drop effect.
			if (e.Source is Expander && m_OriginalElement is CategoryExpander)
				e.Effects = DragDropEffects.None;
		}

		//Drops item in between the 2 Expanders, index selection is calculated in MainCanvasDrop
		private void MainCanvasDrop(object sender, DragEventArgs e)
		{
			// Moves the dragged element to sit directly before the target. The element is removed
			// first, so the target's index is read after the removal. Example: with Children
			// [A,B,C], dropping C on A removes C to give [A,B]; A is at 0; inserting at 0 gives
			// [C,A,B]; index + 1 is A, whose gap is then cleared.
			try
			{
				if (!(e.Source is CategoryExpander) && !(e.Source is Expander))
					return;
				// Dropping an element on itself only clears its own highlight.
				if (e.Source == m_OriginalElement)
				{
					if (m_OriginalElement is CategoryExpander)
						(m_OriginalElement as CategoryExpander).Margin = new Thickness(0, 0, 0, 0);
					if (m_OriginalElement is Expander)
						(m_OriginalElement as Expander).Margin = new Thickness(0, 0, 0, 0);
					m_OriginalElement.Opacity = 1;
					return;
				}

				//CategoryExpander being dragged onto a group
				if (e.Source is CategoryExpander && m_OriginalElement is Expander)
				{
					// A group dropped on a category moves before that category's group. Dropping
					// it on one of its own categories changes nothing.
					CategoryExpander source = e.Source as CategoryExpander;
					if (source.getGroupExpander() == m_OriginalElement)
					{
						(m_OriginalElement as Expander).Margin = new Thickness(0, 0, 0, 0);
						m_OriginalElement.Opacity = 1;
						return;
					}

					mOriginalParent.Children.Remove(m_OriginalElement);
					// The target group is looked up in mOriginalParent, which for a dragged group
					// is the panel holding all groups.
					int index = mOriginalParent.Children.IndexOf(source.getGroupExpander());

					mOriginalParent.Children.Insert(index, m_OriginalElement);
					(mOriginalParent.Children[index + 1] as Expander).Margin = new Thickness(0, 0, 0, 0);
					m_OriginalElement.Opacity = 1;
				}

				//Group being dragged onto another group
				if (e.Source is Expander && m_OriginalElement is Expander)
				{
					// Same reorder as above, with the target Expander itself as the anchor.
					mOriginalParent.Children.Remove(m_OriginalElement);
					int index = mOriginalParent.Children.IndexOf(e.Source as Expander);
					mOriginalParent.Children.Insert(index, m_OriginalElement);
					(mOriginalParent.Children[index + 1] as Expander).Margin = new Thickness(0, 0, 0, 0);
					m_OriginalElement.Opacity = 1;
				}

				//Group being dragged onto a CategoryExpander
				if (e.Source is Expander && m_OriginalElement is CategoryExpander)
				{
					// When the dragged element is a category and the target is a group, nothing
					// moves; only the dimming is undone.
					m_OriginalElement.Opacity = 1;
					return;
				}

				//CategoryExpander being dragged onto another CategoryExpander
				if (e.Source is CategoryExpander && m_OriginalElement is CategoryExpander)
				{
					CategoryExpander source = e.Source as CategoryExpander;
					// Categories reorder only when both belong to groups with the same header
					// text. Across groups the drop moves nothing.
					if (source.getGroupExpander().Header.ToString() == (m_OriginalElement as CategoryExpander).getGroupExpander().Header.ToString())
					{
						mOriginalParent.Children.Remove(m_OriginalElement);
						int index = mOriginalParent.Children.IndexOf(e.Source as CategoryExpander);
						mOriginalParent.Children.Insert(index, m_OriginalElement);
						(mOriginalParent.Children[index + 1] as CategoryExpander).Margin = new Thickness(0, 0, 0, 0);
						m_OriginalElement.Opacity = 1;
					}
				}

				// This final reset covers every path that did not return early, including the
				// cross-group case that moved nothing.
				if (m_OriginalElement is CategoryExpander)
				{
					(m_OriginalElement as CategoryExpander).Margin = new Thickness(0, 0, 0, 0);
					(m_OriginalElement as CategoryExpander).Opacity = 1;
				}

				if (m_OriginalElement is Expander)
				{
					(m_OriginalElement as Expander).Margin = new Thickness(0, 0, 0, 0);
					(m_OriginalElement as Expander).Opacity = 1;
				}
			}
			catch (Exception ex)
			{
				InfoLog.AppendMessage(ex.ToString());
			}
		}
		#endregion Simple Drop Event Handlers - animate the "insert line" showing where the drop will happen

		/// <summary>
		/// Runs repeatedly while the pointer moves over a target. It keeps the element under the
		/// pointer at full opacity and allows Move only when the data carries the format chosen in
		/// eMouseMove.
		/// </summary>
		private void MainCanvasDragOver(object sender, DragEventArgs e)
		{
			(e.Source as UIElement).Opacity = 1;
			if (format != null && e.Data.GetDataPresent(format.Name))
				e.Effects = DragDropEffects.Move;
			else
				e.Effects = DragDropEffects.None;
		}

		/// <summary>
		/// Rebuilds p from the visual tree rather than from the model, so the saved order of
		/// groups, categories and links is the one the user arranged. Only links inside
		/// CategoryExpanders are recorded. The spelling row and links placed directly in a group
		/// panel are skipped. Each saved ResultItem keeps only its category, title and favourite
		/// flag.
		/// </summary>
		private void UpdatePanelNodeForSave(ref PanelNode p)
		{
			// Clearing first leaves p holding only what is on screen.
			p.SubInfoTree.Clear();

			Expander exp;
			CategoryExpander cExp;
			LinkItemControl li;

			foreach (UIElement exp1 in mContentStackPanel.Children)
			{
				//Adds groups to p
				if (exp1 is Expander)
				{
					exp = exp1 as Expander;
					p.AddGroup(exp.Header.ToString());

					foreach (UIElement exp2 in (exp.Content as StackPanel).Children)
					{
						//Adding categories to p
						if (exp2 is CategoryExpander)
						{
							cExp = exp2 as CategoryExpander;
							CategoryNode cn = p.AddCategory(exp.Header.ToString(), cExp.categoryHeader.Text.ToString());

							//Adding links to p
							foreach (UIElement exp3 in cExp.contentStack.Children)
							{
								if (exp3 is LinkItemControl)
								{
									li = exp3 as LinkItemControl;
									Autodesk.Internal.InfoCenter.ResultItem ri = new Autodesk.Internal.InfoCenter.ResultItem();
									ri.Category = cExp.categoryHeader.Text.ToString();
									ri.IsFavorite = li.LinkItem.IsFavorite;
									ri.Title = li.Title.ToString();
									cn.AddResultItem(ri);
								}
							}
						}
					}
				}
			}
			int total = mContentStackPanel.Children.Count;
		}

		public InfoPalette()
		{
			// This constructor builds only the model root. It does not hook Loaded, set colours or
			// set tooltips.
			InitializeComponent();

            //Create the root node of the hierarchy.
            mPanelNode = new PanelNode("InfoCenter");
		}

		internal InfoPalette(string name, PaletteType type)
		{
			InitializeComponent();
            // The message hook needs a window handle, which exists only after loading, so it is
            // attached in OnPaletteLoaded.
            this.Loaded += new RoutedEventHandler(OnPaletteLoaded);

			this.Title = name;
			Label.Content = name;
			this.mType = type;
			
			//Create the root node of the hierarchy.
			mPanelNode = new PanelNode("InfoCenter");
			//initialize palette colors
			initPaletteColors();
            // AllowDrop on the root panel lets drops reach the expanders inside it.
            this.mContentStackPanel.AllowDrop = true;
            this.mCloseButton.ToolTip = Autodesk.InfoCenter.LocalResources.GetString("STR_IC_CLOSE");
            this.mSettingsButton.ToolTip = Autodesk.InfoCenter.LocalResources.GetString("STR_IC_SETTINGS");			
		}

		private void initPaletteColors()
		{
			mICColorManager = new ICcolorManagerImplementation();
			mICColorManager.SetICColors();
			this.UpdateLayout();
		}

		private void SpellingSuggestion(string didYouMeanString)
		{
			// Keeps at most one suggestion row at index 0. An empty suggestion removes the current
			// row. A non-empty one adds a row only when none is present, so a new suggestion
			// arriving while a row exists leaves the old text and row in place.
			if (mDYMAdded == true && string.IsNullOrEmpty(didYouMeanString))
			{
				mSpellingSuggestion = string.Empty;
				// Removal relies on the row still being the first child of the panel.
				mContentStackPanel.Children.RemoveAt(0);
			}

			if (mDYMAdded == false && !string.IsNullOrEmpty(didYouMeanString))
			{
				StackPanel didYouMeanStack = new StackPanel();

				didYouMeanStack.Orientation = Orientation.Horizontal;
                didYouMeanStack.Background = Brushes.White;
                didYouMeanStack.Margin = new Thickness(5, 3, 2, 5);

				Image icon = new Image();
				icon.Height = 16;
				icon.Width = 16;
				icon.Source = Resources["DidYouMean"] as BitmapImage;

				didYouMeanStack.Children.Add(icon);

				TextBlock didYouMeanLink = new TextBlock();
                Bold didYouMeanBold = new System.Windows.Documents.Bold(new System.Windows.Documents.Run(Autodesk.InfoCenter.LocalResources.GetString("STR_DID_YOU_MEAN")));
				Run didYouMeanItalics = new Run(didYouMeanString);

				// Clicking the text reruns the search with the stored suggestion.
				didYouMeanLink.MouseLeftButtonUp += new MouseButtonEventHandler(OnClickSpellingSuggestion);

                didYouMeanLink.Inlines.Add(didYouMeanBold);
				didYouMeanLink.Inlines.Add(didYouMeanItalics);

				didYouMeanStack.Children.Add(didYouMeanLink);

				didYouMeanLink.Margin = new Thickness(4, 6, 1, 8);

				// Inserted first so it appears above all groups.
				mContentStackPanel.Children.Insert(0, didYouMeanStack);

				mSpellingSuggestion = didYouMeanString;

				mDYMAdded = true;
			}
		}

		private void OnClickSpellingSuggestion(object sender, MouseButtonEventArgs e)
		{
			// Hands the stored suggestion to the manager's toolbar to start a new search.
			PaletteMgr.mManager.GetToolBar.triggerSuggestedSearch(mSpellingSuggestion);
		}

		/// <summary>
		/// Clear the palette.
		/// </summary>
		public virtual void Clear()
		{
			// Clears each group's content panel, then the root panel, and resets the suggestion
			// flag. The model then drops leaf nodes, then empty categories, then empty groups; the
			// order matters because a level can only be judged empty after the level below it has
			// been removed.
			if (mContentStackPanel == null || mContentStackPanel.Children == null || mPanelNode == null)
				return;

			foreach (UIElement exp in mContentStackPanel.Children)
				if (exp is Expander)
				{
					StackPanel content = (exp as Expander).Content as StackPanel;
					if (content != null)
						content.Children.Clear();
				}

			mContentStackPanel.Children.Clear();
			mDYMAdded = false;
			mPanelNode.RemoveAllLeafNode();
			mPanelNode.RemoveEmptyCategory();
			mPanelNode.RemoveEmptyGroup();
			
		}

		protected override void OnDeactivated(EventArgs e)
		{
			// Losing focus hides the palette unless it is pinned. ClosePalette returns at once if
			// the palette is already hidden.
			if (mStayOpen)
				return;

            this.ClosePalette();

			base.OnDeactivated(e);
		}

	    public void AddResultItemCollection(ResultItemCollection ric)
        {
            // The public overload always forces a layout pass after merging.
            this.AddResultItemCollection(ric, true);
        }

		public void RemoveResultItemCollection(ResultItemCollection ric)
		{
			// Removes items from the model only. Expanders already on screen are not touched here.
			if (ric != null)
				mPanelNode.RemoveResultItemCollection(ric);
		}

		/// <summary>
		/// Adds a collection of result items to the palette.
		/// </summary>
		internal void AddResultItemCollection(ResultItemCollection ric, bool refresh)
		{
			if (ric == null)
				return;

			// Spelling suggestions are taken only on result palettes, and never from a collection
			// whose group name contains "Online".
			if (mType == PaletteType.Search && !ric.Group.Contains("Online") && !string.IsNullOrEmpty(ric.DidYouMeanStr))
				SpellingSuggestion(ric.DidYouMeanStr);

			// Reloads the stored settings from mRootKey before merging, so saved groups and
			// capacities are in the model first. Until a key is known, this call does nothing.
			LoadFromRegistry(mRootKey, false);

			mPanelNode.AddResultItems(ric);

			if (mContentStackPanel == null)
				return;

			// Walks the whole model, not just the new collection. Groups and categories already
			// shown are matched, and only missing ones are created.
			foreach (GroupNode gn in mPanelNode.SubInfoTree)
			{
				bool addExpToStackPanel = false;
				Expander exp = null;
				StackPanel stck = null;

				//Check if expander already exists
				foreach (UIElement ue in mContentStackPanel.Children)
				{
					if (ue is Expander)
					{
						Expander inExp = ue as Expander;

						// Matching ignores case, so a model group "Help" reuses an existing
						// expander headed "help".
						if (string.Compare((string)inExp.Header, gn.Title, true) == 0)
						{
							exp = inExp;
							stck = (StackPanel)exp.Content;
							break;
						}
					}
				}

				//If group doesn't exist, create new Expander to add to mContentStackPanel and a content stackpanel for it to hold
				if (exp == null)
				{
					exp = new Expander();
					exp.Header = gn.Title;
					exp.Style = (Style)TryFindResource("InfoCenterGroupExpanderStyle");
					exp.IsExpanded = true;
					// The Tag marks the expander as a group. The expander is wired for dragging
					// before it is attached.
					exp.Tag = "ICGroup";
					WireDragSupport(exp);

					stck = new StackPanel();
					stck.Style = (Style)TryFindResource("InfoCenterStackPanelStyle");
					stck.AllowDrop = true;

					addExpToStackPanel = true;
				}

				//Add CategoryExpanders to the content stackpanel
				foreach (CategoryNode cn in gn.SubInfoTree)
				{
					bool categoryExists = false;
					bool noCategoryExists = false;

					// An empty category title means the links go straight into the group panel
					// instead of into a CategoryExpander.
					if (string.IsNullOrEmpty(cn.Title))
						noCategoryExists = true;

					//Check if the category already exists
					if (stck.Children.Count > 0)
						foreach (UIElement ue in stck.Children)
						{
							CategoryExpander catExp = ue as CategoryExpander;
							// A category already on screen is left as it is; links for it are not
							// added on this pass.
							if (catExp != null && string.Compare(cn.Title, catExp.categoryHeader.Text, true) == 0)
							{
								categoryExists = true;
							}
						}

					//If the category doesnt exist, create a new CategoryExpander and add to the stackpanel
					if (categoryExists == false && noCategoryExists == false)
					{
						CategoryExpander catExp = new CategoryExpander(stck);
						catExp.categoryHeader.Text = cn.Title;

						// For the group whose title equals the localized STR_JALRANIX_ONLINE string,
						// the page size comes from the group node. Every other category uses its
						// own capacity.
						if (gn.Title == Autodesk.InfoCenter.LocalResources.GetString("STR_JALRANIX_ONLINE"))
							catExp.ItemsPerPage = gn.PageCapacity;
						else
							catExp.ItemsPerPage = cn.PageCapacity;

						catExp.Tag = "ICCategory";
						//Add CategoryItems within each category
                        int count = 0;
						foreach (LinkItemNode ln in cn.SubInfoTree)
						{
							LinkItemControl lic = new LinkItemControl(this);
                            // Tag numbers the links 0, 1, 2 and so on, in model order within the
                            // category.
                            lic.Tag = count++;
                            lic.LinkItem = ln;
							lic.setLabel();
							if (!catExp.contentStack.Children.Contains(lic))
								catExp.contentStack.Children.Add(lic);
						}

						//Only add if there is content
						if (catExp.contentStack.Children.Count > 0)
						{
							catExp.Visibility = Visibility.Visible;
							stck.Children.Add(catExp);
						}
						catExp.initView();
					}
                    else if (noCategoryExists) //We want to add the link items at the top level
                    {
                        foreach (LinkItemNode ln in cn.SubInfoTree)
                        {
                            LinkItemControl lic = new LinkItemControl(this);
                            lic.LinkItem = ln;
                            lic.setLabel();
                            // Top-level links are deduplicated by ResultItem equality, because a
                            // freshly built control never matches an existing one by reference.
                            if (!CheckElementContained(stck.Children, lic))
                                stck.Children.Add(lic);
                        }
                    }
				}

				//If the stackpanel has content, add to the Expander and then add to mContentStackPanel
				if (stck.Children.Count > 0)
				{
					// A new group is attached only if it ended up with content. An existing group
					// is already in the tree, so children added to its panel show up directly.
					if (addExpToStackPanel)
					{
						exp.Content = stck;
						mContentStackPanel.Children.Add(exp);
					}
				}
			}

			// Layout is forced when the caller asks for it or the palette is visible. A hidden
			// palette is measured later, when it is shown.
			if (refresh || this.Visibility == Visibility.Visible)
				this.UpdateLayout();
		}

		/// <summary>
		/// Checks if the given uielement is contained in a collection of uielements. We do not allow duplicates of LinkItemControl.
		/// </summary>
		private bool CheckElementContained(UIElementCollection uIElementCollection, UIElement uc)
		{
			// Not a LinkItemControl so we don't care check as usual.
			if (!(uc is LinkItemControl))
				return uIElementCollection.Contains(uc);
			
			// Only stray LinkItemControls appear in the first level of children or the search screen, so we don't allow
			// dulicates to appear at ALL cost.
			LinkItemControl uli = (LinkItemControl)uc;
			// Two controls for the same result count as one: the candidate's ResultItem is
			// compared with each LinkItemControl already present.
			foreach (UIElement childUc in uIElementCollection)
			{
				if (childUc is LinkItemControl)
				{
					LinkItemControl childUli = (LinkItemControl)childUc;
					if (uli.ResultItem.Equals(childUli.ResultItem))
						return true;
				}
			}

			return false;
		}

		internal void AddResultItem(Autodesk.Internal.InfoCenter.ResultItem ri, bool refresh)
		{
			if (ri == null)
				return;

			// Adds the item to the model only. No controls are created here.
			mPanelNode.AddResultItem(ri);
		}

		internal void LoadFromRegistry(string mRootProfileKey, bool p)
		{
			if (mRootProfileKey == null || mPanelNode == null)
				return;

			// Remembered so SaveToRegistry can write back to the same profile.
			mRootKey = mRootProfileKey;
			//Create the InfoCenter profile node if needed
			ConfigManager m = new ConfigManager(mRootProfileKey, false);
			// The palette's settings live in a subkey named from the window title. For example,
			// with palette name Search the model loads from the profile key plus \Palette_Search.
			mRootProfileKey += "\\Palette_" + this.PaletteName;
			//Create the palette sub key if needed
			ConfigManager n = new ConfigManager(mRootProfileKey, false);
			mPanelNode.LoadFromRegistry(mRootProfileKey);
		}

		internal void SaveToRegistry()
		{
			if (mPanelNode == null || string.IsNullOrEmpty(mRootKey))
				return;

			// SaveToRegistry requires LoadFromRegistry to have run first, since that is what sets
			// mRootKey.
			string key = mRootKey;
			//Create the InfoCenter profile node if needed
			ConfigManager m = new ConfigManager(key, false, true);

			key += "\\Palette_" + this.PaletteName;
			//Create the palette sub key if needed
			ConfigManager n = new ConfigManager(key, false, true);

			// A fresh node receives the snapshot because UpdatePanelNodeForSave clears its
			// argument, and clearing mPanelNode would wipe the live model.
			PanelNode myPanelNode = new PanelNode(mPanelNode.Title);
			UpdatePanelNodeForSave(ref myPanelNode);
			myPanelNode.SaveToRegistry(key);
		}

		private void OnHideWindowCompleted(object sender, EventArgs e)
		{
			// The window collapses only once the hide storyboard ends, so the fade completes
			// first. Settings then open if they were requested.
			Visibility = Visibility.Collapsed;
			if (mShowSettingsDialogAfterHide)
				ShowSettingsDialog();
		}

		/// <summary>
		/// Displays the palette.
		/// </summary>
		public void Show()
		{
			mDYMAdded = mContentStackPanel.Children.Count > 0 && mContentStackPanel.Children[0] is StackPanel;
			if (Visibility != Visibility.Visible)
			{
				Visibility = Visibility.Visible;
				// This strange little bit of code is in place to make sure that the UI gets updated with the
				// new palette contents BEFORE it is displayed, to avoid flicker.
				this.Height = this.ActualHeight;
				this.Height = double.NaN;
			}

			// From the window resources: the animated show fades opacity from 0 to 1 over 0.2
			// seconds, and the plain one sets 1 at once. Both finish in OnShowWindowCompleted.
			Storyboard dispStoryBoard;
			if (mAnimate)
			{
				dispStoryBoard = (Storyboard)TryFindResource("ShowWindowAnimated");
			}
			else
			{
				dispStoryBoard = (Storyboard)TryFindResource("ShowWindow");
			}

			// If the storyboard resource is missing, opacity stays at whatever value it already
			// had.
			if (dispStoryBoard != null)
				dispStoryBoard.Begin(this);
		}

		private void onClickClose(object sender, RoutedEventArgs e)
		{
			ClosePalette();
		}

		private void OnShowWindowCompleted(object sender, EventArgs e)
		{
			this.UpdateLayout();
		}

		private void onClickPinButton(object sender, EventArgs e)
		{
			// Pin state lives both in mStayOpen and in the button's IsChecked. The icon shows the
			// unpin image while the palette is pinned.
			if (sender is System.Windows.Controls.Primitives.ToggleButton)
			{
				System.Windows.Controls.Primitives.ToggleButton tb = sender as System.Windows.Controls.Primitives.ToggleButton;
				if (tb.IsChecked == true)
				{
					mPinButtonActualImage.Source = Resources["UnpinIcon"] as BitmapImage;
					mStayOpen = true;
				}
				else
				{
					mPinButtonActualImage.Source = Resources["PinIcon"] as BitmapImage;
					mStayOpen = false;
				}
				tb.UpdateLayout();
			}
			// PinStateToggled fires on every call, whatever the sender is.
			if (PinStateToggled != null)
				PinStateToggled(this, e);
		}

		public LinkItemTailClickedEventHandler FavoriteIconCllicked
		{
			get { return mFavoriteIconCllicked; }
			set { mFavoriteIconCllicked = value; }
		}

		/// <summary>
		/// Gets or sets the name of the palette.
		/// </summary>
		public string PaletteName
		{
			get { return Title; }
			set { Title = value; }
		}

		/// <summary>
		/// Set whether the palette should animate when it appears.
		/// </summary>
		public bool Animate
		{
			set { mAnimate = value; }
			get { return mAnimate; }
		}

		/// <summary>
		/// Gets or sets the top left corner location of the palette.
		/// </summary>
		public Point Location
		{
			set
			{
				this.Top = value.Y;
				this.Left = value.X;
			}
			// Reading the location truncates to whole numbers. For example, Left 12.7 gives X 12.
			get { return new Point((int)this.Left, (int)this.Top); }
		}

		internal PaletteType Type
		{
			get { return mType; }
			set { mType = value; }
		}

		/// <summary>
		/// Gets or sets whether an update is needed. Setting this to true will cause the engine to update
		/// the contents of this palette next time it makes a search.
		/// </summary>
		public bool UpdateNeeded
		{
			get { return mUpdateNeeded; }
			set { mUpdateNeeded = value; }
		}

		internal bool SetCategoryPageCapacity(string group, string category, int newPageCapacity, bool refresh)
		{
			if (mPanelNode == null)
				return false;

			CollectionNode cn;
			// The target node depends on which names are given: no group means the whole panel, a
			// group alone means that group, and both mean one category. Missing groups and
			// categories are created.
			if (string.IsNullOrEmpty(group))
				cn = (CollectionNode)mPanelNode;
			else if (string.IsNullOrEmpty(category))
			{
				cn = mPanelNode.GetGroup(group);
				if (cn == null)
					cn = mPanelNode.AddGroup(group);
			}
			else
			{
				cn = mPanelNode.GetCategory(group, category);
				if (cn == null)
					cn = mPanelNode.AddCategory(group, category);
			}

			// The layout is refreshed only if the caller asked and SetPageCapacity reports a
			// change. The method returns true whenever the model exists.
			refresh = SetPageCapacity(cn, newPageCapacity) ? refresh : false;

			if (refresh)
				this.UpdateLayout();

			return true;
		}

        internal bool SetPageCapacity(CollectionNode node, int pageCapacity)
        {
            if (node == null)
                return false;

            // Sets the node's capacity, then recurses into each tangible sub node. The result is
            // the last sub node's answer, or this node's own change when it has no sub nodes.
            bool refresh = node.PageCapacity != pageCapacity;
            node.PageCapacity = pageCapacity;

            for (int i = 0; i < node.GetTangibleSubNodeCount(); ++i)
            {
                CollectionNode subNode = node.GetTangibleSubNodeAt(i);
                if (subNode != null)
                    refresh = SetPageCapacity(subNode, pageCapacity);
            }

            return refresh;
        }
		
		internal void UpdatePalette()
		{
			// Locking on a string literal serialises every caller that locks the same interned
			// string.
			lock ("InfoPaletteOneAtATime")
			{
				// Copies page capacities from the model onto CategoryExpanders already on screen,
				// matched case-insensitively by group and category title. It creates nothing and
				// skips groups that are not shown.
				if (mContentStackPanel.Children == null || mPanelNode == null)
					return;

				//Category Level
				foreach (GroupNode gn in mPanelNode.SubInfoTree)
				{
					Expander group = null;
					StackPanel stck = null;

					if (!string.IsNullOrEmpty(gn.Title))
					{
						//Check if expander already exists
						foreach (UIElement ue in mContentStackPanel.Children)
						{
							if (ue is Expander)
							{
								Expander inExp = ue as Expander;

								if (string.Compare((string)inExp.Header, gn.Title, true) == 0)
								{
									group = inExp;
									stck = (StackPanel)group.Content;
									break;
								}
							}
						}
						//Category Level
						foreach (CategoryNode cn in gn.SubInfoTree)
						{
							if (stck != null && stck.Children.Count > 0 && !string.IsNullOrEmpty(cn.Title))
							{
								foreach (UIElement ue in stck.Children)
								{
									CategoryExpander catExp = ue as CategoryExpander;
									if (catExp != null && string.Compare(cn.Title, catExp.categoryHeader.Text, true) == 0)
									{
										if (cn.ParentNode.Title == Autodesk.InfoCenter.LocalResources.GetString("STR_JALRANIX_ONLINE"))
											catExp.ItemsPerPage = cn.ParentNode.PageCapacity;
										else
											catExp.ItemsPerPage = cn.PageCapacity;
									}
								}
							}
						}
					}
				}
				this.UpdateLayout();
			}
		}

		internal CategoryNode AddCategory(string group, string category, bool refresh)
		{
			// Returns the existing category or creates it, so repeated calls give the same node.
			CategoryNode cn = mPanelNode.GetCategory(group, category);
			if (cn == null)
				cn = mPanelNode.AddCategory(group, category);

			if (refresh)
				this.UpdateLayout();

			return cn;
		}

		internal void RemoveCategory(string group, string category, bool refresh)
		{
			// The category is removed from the model. With refresh, UpdatePalette reapplies page
			// sizes to what remains on screen.
			mPanelNode.RemoveCategory(group, category);

			if (refresh)
				UpdatePalette();
		}

		internal void SetFavorite(LinkItemControl cli, bool bAddToFavorite)
		{
			// The model node matching the control's link item is updated. If there is no match,
			// nothing changes, and the icon is not touched here.
			LinkItemNode favLinkItem = mPanelNode.GetLinkItem(cli.LinkItem);
			if (favLinkItem == null)
				return;

			favLinkItem.IsFavorite = bAddToFavorite;
		}

		internal void ResetFavoriteIcon()
		{
			// Favourite palettes are skipped. Elsewhere, links inside categories that are no
			// longer favourites get the blank icon, and top-level links are left alone.
			if (mType == PaletteType.Favorite)
				return;

			foreach (UIElement uiEle in this.mContentStackPanel.Children)
			{
				if (uiEle != null && uiEle is Expander)
				{
					Expander exp = uiEle as Expander;
					if (exp.Content is StackPanel)
					{
						StackPanel stp = exp.Content as StackPanel;
						foreach (UIElement uiStp in stp.Children)
						{
							if (uiStp != null && uiStp is CategoryExpander)
							{
								CategoryExpander catExp = uiStp as CategoryExpander;

								foreach (UIElement uiCat in catExp.contentStack.Children)
								{
									if (uiCat != null && uiCat is LinkItemControl)
									{
										LinkItemControl lic = uiCat as LinkItemControl;
										if (!lic.LinkItem.IsFavorite)
										{
											lic.FavIcon.Source = lic.BlankFav;
											lic.UpdateLayout();
										}
									}
								}
							}
						}
					}
				}
			}
		}

		private void openSettingsDialog(object sender, RoutedEventArgs e)
		{
			// The flag makes settings open only after the hide finishes. If the palette is already
			// hidden, ClosePalette returns early and the flag waits until the next hide.
			mShowSettingsDialogAfterHide = true;
			ClosePalette();
		}

		private void onKeyUp(object sender, KeyEventArgs e)
		{
			// On key release anywhere in the window, C closes the palette and S takes the same
			// path as the settings button.
			if (e.Key == Key.C)
			{
				ClosePalette();
			}
			if (e.Key == Key.S) // Alt + s
			{
				openSettingsDialog(sender, e);
			}
		}

		private void ShowSettingsDialog()
		{
			// The flag is cleared first so a later hide does not reopen the dialog.
			mShowSettingsDialogAfterHide = false;
			PaletteMgr.ShowSettingsDlg(this, new EventArgs());
		}

		internal event EventHandler PaletteClosed;
		internal event EventHandler PinStateToggled;		

		internal void ClosePalette()
		{
			// Hiding happens in two phases: the storyboard fades the opacity, then
			// OnHideWindowCompleted collapses the window. PaletteClosed fires as soon as the
			// storyboard starts, before the fade ends.
			if (Visibility != Visibility.Visible)
				return;

			Storyboard dispStoryBoard;
			if (mAnimate)
			{
				dispStoryBoard = (Storyboard)TryFindResource("HideWindowAnimated");
			}
			else
			{
				dispStoryBoard = (Storyboard)TryFindResource("HideWindow");
			}

			if (dispStoryBoard != null)
				dispStoryBoard.Begin(this);

			if (PaletteClosed != null)
                PaletteClosed(this, null);
		}

        public void SearchCompleted(object sender, SearchCompletedEventArgs e)
        {
            this.OnSearchCompleted(sender, e);
        }

        internal void OnSearchCompleted(object sender, SearchCompletedEventArgs e)
        {
            // Merges the results with a forced layout pass, then sets IsNeedToStopThread on the
            // event arguments.
            AddResultItemCollection(e.ResultItemCollection, true);
            e.IsNeedToStopThread = true;
        }

		internal void TogglePinState()
		{
			// Setting IsChecked in code raises no Click, so the click handler is called directly.
			// If the window is not active after unpinning, OnDeactivated closes it at once.
			mPinButton.IsChecked = !mPinButton.IsChecked;
			onClickPinButton(mPinButton, new EventArgs());

			if (!IsActive)
				OnDeactivated(null);
		}

		protected virtual void OnHyperlinkClicked(object sender, RoutedEventArgs e)
		{
		}

        private void OnPaletteLoaded(object sender, RoutedEventArgs e)
        {
            // The window's HwndSource exists only after loading. The hook sees every Win32 message
            // sent to this window.
            mHwndSource = (HwndSource)PresentationSource.FromVisual(this);
            this.mHwndSource.AddHook(HwndMessageFilter);
        }

		private IntPtr HwndMessageFilter(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
            switch (msg)
            {
                case 0x0006:    // WM_ACTIVATE
                    // Activation changes invalidate the whole client area so the window repaints.
                    InvalidateRect(mHwndSource.Handle, IntPtr.Zero, 0);
                    handled = false;
                    break;

                default:
                    // handled stays false for every message, so WPF still processes them all.
                    handled = false;
                    break;
            }

			return IntPtr.Zero;
		}
	}
}
