/*
 * Keeps the quick access toolbar as three linked views: Items holds what the toolbar shows,
 * mStandardItems holds the ordered standard items that the customize menu can show or hide, and
 * mDefaultCommands caches the five built-in New, Open, Save, Undo and Redo buttons by
 * QuickAccessStandardCommands flag. The add, insert, remove and replace methods update Items and
 * mStandardItems in a fixed order. The OnCan* validators reject standard items with duplicate Ids
 * and direct removal of standard items. mbInCopyFrom turns the insert and clear checks off while
 * the base class rebuilds Items. Context menu picks and customize commands all use
 * QuickAccessToolBarCommandHandler, and CaptureState and ApplyState persist the included default
 * commands and the standard item list as cookies.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;
using Autodesk.Internal.Windows.ToolBars;
using System.Collections.Generic;
using Autodesk.Internal.Windows;
using Autodesk.Private.Windows.ToolBars;
using Autodesk.Private.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace Autodesk.Windows.ToolBars
{
    [PublicApi]
    public class QuickAccessToolBarSource : ToolBarSource, IPersistentObjectSource
    {
        #region constructor
        /// <summary>
        /// Construct a QuickAccessToolBarSource
        /// </summary>
        [PublicApi]
        public QuickAccessToolBarSource() : base()
        {
            // Create the default quick access items
            CreateDefaultStandardCommands();

            // add customize commands
            CreateCustomizeCommands();

            // add the default commands to the toolbar items
            
            foreach (RibbonItem item in mDefaultCommands.Values)
            {
                // All five default commands start on the toolbar because mIncludedDefaultCommands
                // starts as All. Each item goes into Items before mStandardItems, so
                // OnCanInsertItem's duplicate-Id scan of mStandardItems does not yet find the item
                // being added.
                Items.Add(item);
                mStandardItems.Add(item);
            }

            // Setup properties

            this.Id = "QuickAccessToolBar";
            this.Height = 24;
            this.CustomizeCaption = ComponentManager.Resources["QAT_CustomizeCaption"] as String;
            this.AreKeyTipsSupported = true;
            // The overflow button's ">" sits outside the digit-based tips that GenerateKeyTip
            // hands out, so it never collides with them.
            this.OverflowButton.KeyTip = ">";                   // overflow button has fixed key tip
            this.OverflowButton.Id = OverflowButtonId;
            this.Theme = ToolBarThemes.DarkQuickAccessToolBar;

            // The border starts with the above-ribbon value whatever the current location is. Only
            // a later QuickAccessToolBarLocation change switches it through
            // ComponentManager_PropertyChanged.
            this.BorderThickness = mDefaultBorderThickness;
            this.MarginThickness = new Thickness(5,1,0,1);

	        // ComponentManager raises this event for every property, so the handler filters by
	        // name. The subscription is the only link that keeps mShowAboveRibbonItem's caption
	        // and the border in step with the location.
	        SubscribeToComponentManager(this);

        }

		void ComponentManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Every other ComponentManager property change is ignored here.
			if (e.PropertyName == "QuickAccessToolBarLocation")
			{
				bool bIsAboveRibbon = (ComponentManager.QuickAccessToolBarLocation == QuickAccessToolBarLocation.AboveRibbon);
				// The caption names the opposite location, because the command moves the bar. For
				// example, when the bar is above the ribbon, the item reads as the below-ribbon
				// text.
				mShowAboveRibbonItem.Text = (bIsAboveRibbon) ? ComponentManager.Resources["QAT_ShowBelowRibbon"] as string : ComponentManager.Resources["QAT_ShowAboveRibbon"] as string;
			    // Above the ribbon the bar gets a 1-unit right border (Thickness is left, top,
			    // right, bottom). Below the ribbon it gets none.
			    this.BorderThickness = bIsAboveRibbon ? mDefaultBorderThickness : mDefaultBorderThicknessBelowRibbon;
			}
		}

		/// <summary>
		/// Subscribes the source to ComponentManager.PropertyChanged through a weak reference, so
		/// the static event does not keep the source alive. The handler detaches itself once the
		/// source has been collected.
		/// </summary>
		private static void SubscribeToComponentManager(QuickAccessToolBarSource source)
		{
			WeakReference weakSource = new WeakReference(source);
			EventHandler<PropertyChangedEventArgs> handler = null;
			handler = (sender, e) =>
			{
				QuickAccessToolBarSource target = weakSource.Target as QuickAccessToolBarSource;
				if (target == null)
				{
					ComponentManager.PropertyChanged -= handler;
					return;
				}
				target.ComponentManager_PropertyChanged(sender, e);
			};
			ComponentManager.PropertyChanged += handler;
		}
		
		/// <summary>
		/// OverflowButton's Id
		/// </summary>
		internal static string OverflowButtonId
		{
			get
			{
				return msOverflowButtonId;
			}
		}
		
        #endregion

        #region Props

        /// <summary>
        /// InternalUse Only
        /// MultipleUndo
        /// </summary>
        [DefaultValue(true)]
        [InternalUseOnly]
        public bool MultipleUndo
        {
            get
            {
                return mbMultipleUndo;
            }
            set
            {
                // The early return matters: without it, setting the same value would still build a
                // new button and swap out the existing undo item.
                if (mbMultipleUndo == value)
                    return;

                // create a new undo command and replace the undo command
                RibbonItem newItem = CreateUndoCommand(value);
                // CreateUndoCommand runs while the old item is still in mDefaultCommands, so
                // TransferDefaultCommandHandler copies the old CommandHandler onto the new button.
                // ReplaceStandardItem then puts it in the same positions with the same IsVisible.
                // The flag changes only after a successful replace, so if the replace throws, the
                // flag and the item still match.
                ReplaceStandardItem(QuickAccessStandardCommands.Undo, newItem);

                mbMultipleUndo = value;
                NotifyPropertyChanged("MultipleUndo");
            }
        }

        /// <summary>
        /// InternalUse Only
        /// MultipleRedo
        /// </summary>
        [DefaultValue(true)]
        [InternalUseOnly]
        public bool MultipleRedo
        {
            get
            {
                return mbMultipleRedo;
            }
            set
            {
                if (mbMultipleRedo == value)
                    return;

                // create a new redo command and replace the redo command
                RibbonItem newItem = CreateRedoCommand(value);
                // Mirrors MultipleUndo: the replacement Redo button keeps the old handler,
                // position and visibility.
                ReplaceStandardItem(QuickAccessStandardCommands.Redo, newItem);

                mbMultipleRedo = value;
                NotifyPropertyChanged("MultipleRedo");
            }
        }

        /// <summary>
        /// IsMenuBarVisible
        /// </summary>
        [PublicApi]
        [DefaultValue(false)]
        public bool IsMenuBarVisible
        {
            get
            {
                return mbIsMenuBarVisible;
            }
            set
            {
                if (mbIsMenuBarVisible != value)
                {
                    mbIsMenuBarVisible = value;
                    NotifyPropertyChanged("IsMenuBarVisible");
                }

                // The caption sync runs even when the value did not change, so assigning the
                // current value still refreshes the show/hide menu bar text. The text names the
                // action: hide while the bar is visible, show while it is hidden.
                RibbonCommandItem commandItem = CustomizeCommands.Find(ShowMenuBarCommandId) as RibbonCommandItem;
                if (commandItem != null)
                {
                    commandItem.Text = (IsMenuBarVisible) ? ComponentManager.Resources["QAT_HideMenuBar"] as string : ComponentManager.Resources["QAT_ShowMenuBar"] as string;
                }
            }
        }

        [InternalUseOnly]
        [DefaultValue(true)]
        public bool IsBelowRibbonCommandVisible
        {
            get
            {
                return mbIsBelowRibbonCommandVisible;
            }
            set
            {
                // This flag is read only by GetContextMenuContent to decide whether to offer the
                // position pick. It does not hide mShowAboveRibbonItem in CustomizeCommands.
                mbIsBelowRibbonCommandVisible = value;
            }
        }

        /// <summary>
        /// //Internal use only
        /// IsShowMenuBarCommandVisible
        /// </summary>
        [DefaultValue(true)]
        [InternalUseOnly]
        public bool IsShowMenuBarCommandVisible
        {
            get
            {
                return mbIsShowMenuBarCommandVisible;
            }
            set
            {
                if(mbIsShowMenuBarCommandVisible==value)
                {
                    return;
                }

                mbIsShowMenuBarCommandVisible=value;

                // Unlike IsMenuBarVisible, this setter returns early on an unchanged value. It
                // only shows or hides the command and leaves its caption as it is.
                RibbonCommandItem commandItem = CustomizeCommands.Find(ShowMenuBarCommandId) as RibbonCommandItem;
                if (commandItem != null)
                {
                    commandItem.IsVisible=value;
                }               
            }
        }

		/// <summary>
		/// Gets or sets the collection of QAT commands that are displayed in the quick access toolbar.
		/// </summary>
		[PublicApi]
		[DefaultValue(QuickAccessStandardCommands.All)]
		public QuickAccessStandardCommands DefaultCommands
		{
			get
			{
				return mIncludedDefaultCommands;
			}
			set
			{
				if (mIncludedDefaultCommands != value)
				{
					mIncludedDefaultCommands = value;
					// Rebuilding compares every flag, not only the ones that changed. For example,
					// going from All to New | Save removes Open, Undo and Redo from both
					// collections. Setting All again re-adds them at the end, so the toolbar order
					// can differ from the original.
					RebuildStandardCommands();
				}
			}
		}

		/// <summary>
		/// Gets the collection of items that are considered "Standard" items. Default commands are a type of standard items.
		/// </summary>
		[PublicApi]
        public IEnumerable<RibbonItem> StandardCommands
        {
            // Returns the live mStandardItems instance. ApplyState can replace that field with a
            // new collection, so a reference kept from before no longer reflects the toolbar.
            get { return mStandardItems; }
        }

        /// <summary>
        /// Gets the collection of items that are shown in the "Customize Quick Access Toolbar" context menu.
        /// Standard items are always added to this collection.
        /// </summary>
		[PublicApi]
        public override RibbonItemCollection CustomizeVisibilityItems
        {
            // The same collection as StandardCommands, so every standard item, default or custom,
            // can be shown or hidden from the customize menu.
            get { return mStandardItems; }
        }

        /// <summary>
        /// PositionQuickAccessToolBarCommandId
        /// </summary>
        internal static string PositionQuickAccessToolBarCommandId
        {
            get
            {
                return "ID_PositionQATCommand";
            }
        }

        /// <summary>
        /// Gets the show menu bar command Id.
        /// </summary>
		[PrivateUseOnly]
        public static string ShowMenuBarCommandId 
        { 
            get 
            { 
                return "ID_ShowMenuBarCommand"; 
            } 
        }

        /// <summary>
        /// RemoveFromQATMenuPickId
        /// </summary>
        internal static string RemoveFromQATMenuPickId
        { 
            get 
            {
                return "ID_RemoveFromQATMenuPick"; 
            } 
        }

        /// <summary>
        /// AddSeparatorMenuPickId
        /// </summary>
        internal static string AddSeparatorMenuPickId 
        { 
            get 
            {
                return "ID_AddSeparatorMenuPick"; 
            } 
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the command id used for the specified QuickAccessStandardCommands.
        /// </summary>
        /// <param name="commandId">The standard command id.</param>
        /// <returns>The command id string.</returns>
		[PublicApi]
        public static string StandardCommandId(QuickAccessStandardCommands commandId)
        {
            // Only single flags map to an Id. All, None or a combination such as New | Open fall
            // to the default case and throw.
            switch (commandId)
            {
                case QuickAccessStandardCommands.New:
                    return "ID_New";
                case QuickAccessStandardCommands.Open:
                    return "ID_Open";
                case QuickAccessStandardCommands.Save:
                    return "ID_Save";
                case QuickAccessStandardCommands.Redo:
                    return "ID_Redo";
                case QuickAccessStandardCommands.Undo:
                    return "ID_Undo";
                default:
                    throw new ArgumentException("command");
            }
        }

		/// <summary>
		/// Finds the default command item for the specified standard command id.
		/// </summary>
		/// <param name="commandId">The standard command id.</param>
		/// <returns>The ribbon item of the command, or null if not found.</returns>
		[PublicApi]
		public RibbonItem FindStandardCommand(QuickAccessStandardCommands commandId)
		{
			RibbonItem standardItem = null;
			// TryGetValue sets the out value to null on a miss, so combined flags, or a dictionary
			// emptied during construction, yield null rather than an exception.
			mDefaultCommands.TryGetValue(commandId, out standardItem);
			return standardItem;
		}

		/// <summary>
		/// Sets the command handler of the specified standard command.
		/// </summary>
		/// <param name="commandId">The standard command id.</param>
		/// <param name="command">The command handler to assign</param>
		[InternalUseOnly]
		public void SetStandardCommand(QuickAccessStandardCommands commandId, ICommand command)
		{
			//Get the existing command i.e. undo item
			RibbonCommandItem commandItem = FindStandardCommand(commandId) as RibbonCommandItem;

			// Throws both when the command is missing and when its item is not a
			// RibbonCommandItem, because the as-cast turns both cases into null.
			if (commandItem == null)
			{
				throw new ArgumentException("Standard command item cannot be found", "commandId");
			}

			commandItem.CommandHandler = command;
		}

		/// <summary>
		/// Find and replace an existing standard item.
		/// </summary>
		/// <param name="commandId">The standard command id</param>
		/// <param name="newItem">The new standard item. The Item.Id must match the commandId</param>
		/// <returns>Returns true if a replacement was found. returns false if item can not be replaced - standard item was not found.</returns>
		[InternalUseOnly]
		public bool ReplaceStandardItem(QuickAccessStandardCommands commandId, RibbonItem newItem)
		{
			bool replacedItem = false;
			RibbonItem standardItem = FindStandardCommand(commandId);

			if (standardItem != null)
			{
                // The Id check keeps GetCookieForObject, RebuildStandardCommand's Find by Id, and
                // the context-menu handling tied to the same Id after the swap.
                if (newItem.Id != standardItem.Id)
                {                    
                    throw new ArgumentException("command id of newItem does not match id of existing standard item");
                }

				replacedItem = true;
                // The new item inherits visibility, so a command the user hid through the
                // customize menu stays hidden after MultipleUndo or MultipleRedo changes.
                newItem.IsVisible = standardItem.IsVisible;

				// update the default command collection with the new item
				mDefaultCommands[commandId] = newItem;
				
				// update the Standard item with the new item
				ReplaceItem(mStandardItems, standardItem, newItem);

				// If DefaultCommands has excluded this command, it is in neither collection, so
				// ReplaceItem does nothing. The dictionary still holds the new item, and
				// RebuildStandardCommand adds it once the flag is included again.
				ReplaceItem(Items, standardItem, newItem);
			}
			return replacedItem;
		}

		/// <summary>
		/// Add a non standard item to the end of the Toolbar. Standard items are default commands 
		/// such as redo, undo that can be added or removed via the Customize command.
		/// </summary>
		/// <param name="item">The item to add.</param>
		[PublicApi]
		public void AddStandardItem(RibbonItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			// should not be allowed to add default command items as standard custom items... they should be added via the Customize command.
			foreach (RibbonItem defaultItem in mDefaultCommands.Values)
			{
				// The match is by reference only. Another instance with Id "ID_Undo" passes this
				// loop, but OnCanInsertItem rejects it while the default Undo is in
				// mStandardItems, because their Ids are equal.
				if (object.ReferenceEquals(defaultItem, item))
				{
					throw new ArgumentException("item cannot have be a default command for the quick access toolbar");
				}
			}

			Items.Add(item);
			mStandardItems.Add(item);
		}

		/// <summary>
		/// Insert a non standard item to the specified index of the Toolbar. Standard items are default commands 
		/// such as redo, undo that can be added or removed via the Customize command.
		/// </summary>
		/// <param name="index">The index of the item you wish to insert before.</param>
		/// <param name="item">The item to add.</param>
		[InternalUseOnly]
		public void InsertStandardItem(int index, RibbonItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			// index is a position in mStandardItems, not in Items. A value equal to Count means
			// append.
			if (index > mStandardItems.Count)
				throw new ArgumentOutOfRangeException("index");
		
			// should not be allowed to add default command items as standard custom items... they should be added via the Customize command.
			foreach (RibbonItem defaultItem in mDefaultCommands.Values)
			{
				if (object.ReferenceEquals(defaultItem, item))
				{
					throw new ArgumentException("item cannot have be a default command for the quick access toolbar");
				}
			}

			// We need to insert the new item into the items array in the same relative positions to the standard items within those items.
			int destInsertionIIndex = (index < mStandardItems.Count) ? Items.IndexOf(mStandardItems[index]) : Items.Count;
			// Keeps the item's position relative to the standard items. Example: with Items [New,
			// Separator, Open, Save] and mStandardItems [New, Open, Save], index 1 finds Open at
			// Items position 2. Items becomes [New, Separator, X, Open, Save] and mStandardItems
			// becomes [New, X, Open, Save].
			Items.Insert(destInsertionIIndex, item);
			mStandardItems.Insert(index, item);
		}

		/// <summary>
		/// Inserts a non standard item before the specified standard item. Standard items are default commands 
		/// such as redo, undo that can be added or removed via the Customize command.
		/// </summary>
		/// <param name="commandId">The standard command id</param>
		/// <param name="item">The item to insert.</param>
		[InternalUseOnly]
		public void InsertStandardItem(QuickAccessStandardCommands commandId, RibbonItem item)
		{
			RibbonItem standardItem = FindStandardCommand(commandId);

			if (standardItem == null)
			{
				throw new ArgumentException("Standard command item cannot be found", "commandId");
			}

            // The new item lands just before the given default command in both collections.
            int index = mStandardItems.IndexOf(standardItem);
			InsertStandardItem(index, item);
		}

		/// <summary>
		/// Remove the specified non standard item.
		/// </summary>
		/// <param name="item">The non standard item to remove.</param>
		[PublicApi]
		public void RemoveStandardItem(RibbonItem item)
		{
            if (item == null)
			{
				throw new ArgumentNullException("item");
			}

            // Default commands pass this check as well, so this can also remove New, Open, Save,
            // Undo or Redo. They stay in mDefaultCommands, so a later RebuildStandardCommand can
            // put them back.
            if (mStandardItems.IndexOf(item) == -1)
            {
                throw new ArgumentException("Cannot find item in the standard item collection!", "item");
            }

            // mStandardItems must lose the item first, because OnCanRemoveItem rejects removing
            // from Items any item that is still in mStandardItems.
            mStandardItems.Remove(item);
			Items.Remove(item);
		}

		/// <summary>
		/// Modify the current quick access toolbar from another QuickAccessToolBarSource.
		/// </summary>
		/// <param name="toolBarSource">The source from which to copy.</param>
		[PublicApi]
		public override void CopyFrom(ToolBarSource toolBarSource)
		{
			// mbInCopyFrom turns off the duplicate-Id and clear checks while the base class
			// rebuilds Items, because mStandardItems still holds items with the same Ids at that
			// point.
			mbInCopyFrom = true;
			base.CopyFrom(toolBarSource);
			mbInCopyFrom = false;

			// A plain ToolBarSource gets only the base copy; the QAT-specific settings and
			// collections stay as they are.
			QuickAccessToolBarSource sourceQAT = toolBarSource as QuickAccessToolBarSource;
			if (sourceQAT == null)
			{
				return;
			}

			// let us use property so that the notification will be done.
			this.MultipleRedo = sourceQAT.MultipleRedo;
			// The setters replace the Undo and Redo buttons and rebuild the default commands the
			// same way user changes would. The mStandardItems and mDefaultCommands copies below
			// then overwrite what those steps built.
			this.MultipleUndo = sourceQAT.MultipleUndo;
			this.DefaultCommands = sourceQAT.DefaultCommands;
			this.IsShowMenuBarCommandVisible = sourceQAT.IsShowMenuBarCommandVisible;
			this.IsMenuBarVisible = sourceQAT.IsMenuBarVisible;

			CopyCollection(mStandardItems, sourceQAT.mStandardItems);
			// The dictionary is cleared and refilled with the same RibbonItem objects the source
			// holds, so afterwards both toolbars point at shared default command instances.
			CopyCollection(mDefaultCommands, sourceQAT.mDefaultCommands);
		}

        /// <summary>
        /// Overriden from through the ToolBarSource class. Override to provide context menu.
        /// </summary>
        /// <param name="item">The item of the context menu requested.</param>
		/// <returns>The RibbonCommandItemCollection that is the context menu.</returns>
		[InternalUseOnly]
		public override RibbonCommandItemCollection GetContextMenuContent(RibbonItem item)
		{
			// show the menu pop to remove the item from the quick access toolbar
			RibbonCommandItemCollection coll = base.GetContextMenuContent(item);

            RibbonMenuItem menuItem;

			// A null item means the menu opened on empty toolbar space, which offers no
			// item-specific picks.
			if (item != null && !(item is ToolBarCustomizeButton))
			{
				menuItem = new RibbonMenuItem();
				menuItem.Text = ComponentManager.Resources["QAT_RemoveFromQAT_MenuPick"] as String;
				menuItem.Id = RemoveFromQATMenuPickId;
				// Each pick passes itself as CommandParameter, so the shared handler type can tell
				// the picks apart by Id.
				menuItem.CommandParameter = menuItem;
				menuItem.CommandHandler = new QuickAccessToolBarCommandHandler();
				coll.Add(menuItem);
			}
			
			// don't show Add Separator if the item is null, or is a customize button, or a separator
			if (item != null && !(item is ToolBarCustomizeButton) && !(item is RibbonSeparator))
			{
				menuItem = new RibbonMenuItem();
				menuItem.Text = ComponentManager.Resources["QAT_AddSeparator_MenuPick"] as String;
				menuItem.Id = AddSeparatorMenuPickId;
				menuItem.CommandParameter = menuItem;
				menuItem.CommandHandler = new QuickAccessToolBarCommandHandler();
				coll.Add(menuItem);
			}

			// always show Customize... menu pick (even if customize is not yet visible)
			// HasCustomizeCommand checks if the toolbar has a customize item, or has a custom customize command
			if (HasCustomizeCommand)
			{
				menuItem = new RibbonMenuItem();

				// Copying CustomizeCommand keeps a custom handler and Id; only the caption is
				// replaced, so every toolbar shows the same customize text.
				if (CustomizeCommand != null) 
				{
					menuItem.CopyFrom(CustomizeCommand);
				}
				else
				{
					menuItem.Id = ToolBarCustomizeMenu.CustomizeCommandId;
					menuItem.CommandHandler = ComponentManager.CommandHandler;
				}

				menuItem.Text = ComponentManager.Resources["QAT_CustomizeQAT_MenuPick"] as String;

				coll.Add(menuItem);
			}

			// The position pick needs a ribbon to be placed against. Its caption, like
			// mShowAboveRibbonItem's, names the location the bar will move to.
			if ((ComponentManager.Ribbon != null) && IsBelowRibbonCommandVisible)
			{
				menuItem = new RibbonMenuItem();
				menuItem.Text = ((ComponentManager.QuickAccessToolBarLocation == QuickAccessToolBarLocation.AboveRibbon) ? ComponentManager.Resources["QAT_ContextBelowRibbon_MenuPick"] as String : ComponentManager.Resources["QAT_ContextAboveRibbon_MenuPick"] as String);
				menuItem.Id = PositionQuickAccessToolBarCommandId;
				menuItem.CommandParameter = menuItem;
				menuItem.CommandHandler = new QuickAccessToolBarCommandHandler();
				coll.Add(menuItem);
			}
						
			return coll;
		}

		#endregion

        #region Internal Methods

		/// <summary>
		/// Show or collape the menu bar
		/// </summary>
		/// <param name="isVisible">If true, show the menu bar..otherwise, collape it</param>
		[PrivateUseOnly]
		public void ShowMenuBar(RibbonMenuItem menuItem, bool isVisible)
		{
			// The menu item is ignored; only isVisible matters, through the IsMenuBarVisible
			// setter and its caption sync.
			Autodesk.Private.Windows.RibbonUtil.UnreferencedParameter(menuItem);
			IsMenuBarVisible = isVisible;
		}
        
        /// <summary>
        /// //internal use only
        /// ApplyToolBarKeyTip
        /// </summary>
        /// <param name="toolBar"></param>
        /// <param name="isOverflowPanel"></param>
        internal override void ApplyToolBarKeyTip(Autodesk.Private.Windows.ToolBars.ToolBarControl toolBar, bool isOverflowPanel)
        {
            // index counts every visible non-separator item in Items order, whether it sits on the
            // main bar or in the overflow. Tips therefore continue across the two panels instead
            // of restarting.
            int index = 0;

            foreach (RibbonItem item in this.Items)
            {
                //NOTE: Separator doesn't participate in the key tip
                if (item.IsVisible && !(item is RibbonSeparator))
                {
                    if (toolBar != null)
                    {
                        // Only items on the panel being labelled get a tip; the others still use
                        // up an index. Example: with 12 visible items and the last 3 in overflow,
                        // the main bar gets 1 to 9 and the overflow call gets 09, 08 and 07.
                        if (isOverflowPanel == toolBar.OverflowItems.Contains(item))
                        {
                            item.OverrideKeyTip(GenerateKeyTip(index));
                        }
                    }
                    // Without a toolBar no tip is set at all. The counter still advances, which
                    // has no effect.
                    ++index;
                }
            }
        }

		#endregion

		#region Private Methods

		/// <summary>
		/// Toggles the quick access toolbar location.
		/// </summary>
		[PrivateUseOnly]
		internal static void ToggleQuickAccessToolBarLocation()
		{
			// Any value other than AboveRibbon is treated as below, so a toggle always ends at one
			// of the two locations. Setting the location raises the PropertyChanged event that
			// updates every toolbar's caption and border.
			if (ComponentManager.QuickAccessToolBarLocation == QuickAccessToolBarLocation.AboveRibbon)
			{
				ComponentManager.QuickAccessToolBarLocation = QuickAccessToolBarLocation.BelowRibbon;
			}
			else
			{
				ComponentManager.QuickAccessToolBarLocation = QuickAccessToolBarLocation.AboveRibbon;
			}
		}
		
		/// <summary>
		/// for internal use only
		/// ApplyState
		/// </summary>
		/// <param name="filer"></param>
		/// <param name="fromRibbonContext"></param>
		[PrivateUseOnly]
		internal override void ApplyState(XmlFiler filer, bool fromRibbonContext)
		{
            
			int quickAccessStandardCommands = (int)DefaultCommands;
			// The stored DefaultCommands goes through the property setter, so it takes effect
			// before the standard item list below overwrites what the rebuild added.
			if (filer.ReadInt("DefaultCommands", ref quickAccessStandardCommands))
			{
				DefaultCommands = (QuickAccessStandardCommands)quickAccessStandardCommands;
			}

			// The push and pop around this block return the filer to the toolbar's own node, where
			// base.ApplyState expects to start.
			filer.PushCurrentNode();

			if (filer.MoveToNode("StandardItems", null))
			{
				int count = 0;
				// The child list is read only when a Count value exists. The number itself is not
				// used to limit the loop.
				if (filer.ReadInt("Count", ref count))
				{
					filer.PushCurrentNode();

					if (filer.MoveToFirstChild())
					{
						ValidatingRibbonItemCollection items = new ValidatingRibbonItemCollection();
						do
						{
							string cookie = filer.CurrentNodeCookie;

							if (!string.IsNullOrEmpty(cookie))
							{
								// Cookies resolve through ComponentManager. Entries that no longer
								// resolve to a RibbonItem are skipped, so the restored list can be
								// shorter than the saved one.
								RibbonItem item = ComponentManager.GetObjectFromCookie(cookie) as RibbonItem;
								if (item != null)
								{
									items.Add(item);
								}
							}

						} while (filer.MoveToNextSibling());

						// The field is replaced with a new collection, but only when StandardItems
						// has at least one child; an empty node keeps the current list.
						mStandardItems = items;
					}

					filer.PopCurrentNode();

				}
			}
            
			filer.PopCurrentNode();
			// The base restore rebuilds Items, which would otherwise fail the duplicate-Id and
			// clear checks against the just-restored mStandardItems.
			mbInCopyFrom = true;
            
			base.ApplyState(filer, fromRibbonContext);

			mbInCopyFrom = false;
		}

		/// <summary>
		/// for internal use only
		/// CaptureState
		/// </summary>
		/// <param name="filer"></param>
		[PrivateUseOnly]
		internal override void CaptureState(XmlFiler filer)
		{
			// The base state is written first, and the QAT data follows under the same node in the
			// layout ApplyState reads back: DefaultCommands, then StandardItems with Count and one
			// child per item.
			base.CaptureState(filer);

			filer.PushCurrentNode();

			filer.WriteInt("DefaultCommands", (int)DefaultCommands);
			if (filer.MoveToNode("StandardItems", null))
			{
				// An existing StandardItems node is emptied rather than duplicated, so repeated
				// captures do not pile up stale children.
				filer.CurrentNode.RemoveAll();
			}
			else
			{
				filer.CreateNode("StandardItems", null);
			}

			filer.WriteInt("Count", mStandardItems.Count);

			// Each child records only a cookie from ComponentManager. On restore, ApplyState turns
			// it back into the live item through GetObjectFromCookie.
			foreach (RibbonItem item in StandardCommands)
			{
				CaptureStandardItemState(filer, item);
			}

			filer.PopCurrentNode();
		}

		/// <summary>
		/// enable InternalUseOnly
		/// OnCanInsertItem
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[InternalUseOnly]
		protected override void OnCanInsertItem(object sender, ValidateItemEventArgs e)
		{
			base.OnCanInsertItem(sender, e);
			e.ThrowException();

			// During CopyFrom and ApplyState the duplicate scan is skipped, because the base class
			// re-inserts items whose Ids are already in mStandardItems.
			if (e.IsValid && !mbInCopyFrom)
			{
				RibbonItem itemToInsert = e.Item as RibbonItem;
				foreach (RibbonItem existingItem in mStandardItems)
				{
					// The comparison is ordinal and case-sensitive, so "ID_Save" and "id_save" do
					// not count as duplicates.
					if (0 == string.CompareOrdinal(existingItem.Id, itemToInsert.Id))
					{
                        throw new ArgumentException(string.Format("A standard item with the Id [{0}] already exists in the collection!", itemToInsert.Id));
					}
				}
			}
		}

		/// <summary>
		/// Enable InternalUseOnly
		/// OnCanRemoveItem
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[InternalUseOnly]
		protected override void OnCanRemoveItem(object sender, ValidateItemEventArgs e)
		{
			base.OnCanRemoveItem(sender, e);
			e.ThrowException();

			if (e.IsValid)
			{
				RibbonItem itemToRemove = e.Item as RibbonItem;

				foreach (RibbonItem standardItem in mStandardItems)
				{
					// Standard items can leave Items only after they have been taken out of
					// mStandardItems, which is why RemoveStandardItem and RebuildStandardCommand
					// remove from mStandardItems first. The context menu hides them instead.
					if (object.ReferenceEquals(standardItem, itemToRemove))
					{
                        throw new ArgumentException(string.Format("Cannot remove standard command item [{0}] from the collection!", itemToRemove.Id));
					}
				}
			}
		}

		
		/// <summary>
		/// Enable  InternalUse Only
		/// OnCanClearItems
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		[InternalUseOnly]
		protected override void OnCanClearItems(object sender, ValidateItemEventArgs e)
		{
			base.OnCanClearItems(sender, e);
			e.ThrowException();

			if (e.IsValid && !mbInCopyFrom)
			{
                foreach (RibbonItem standardItem in mDefaultCommands.Values)
                {
                    // Clearing is refused while any cached default command is on the toolbar. Once
                    // all five are excluded through DefaultCommands, a clear is allowed.
                    if (Items.Contains(standardItem))
                    {
                        throw new System.InvalidOperationException(string.Format("Cannot remove default command {0}.", standardItem.Id));
                    }
                }
            }
		}
				
		#region Default commands

		/// <summary>
		/// create Default Standard commands
		/// </summary>
		private void CreateDefaultStandardCommands()
		{
			// Clearing first means TransferDefaultCommandHandler finds nothing during
			// construction, so all five new buttons start without a CommandHandler until
			// SetStandardCommand assigns one.
			mDefaultCommands.Clear();
			mDefaultCommands.Add(QuickAccessStandardCommands.New, CreateNewCommand());
			mDefaultCommands.Add(QuickAccessStandardCommands.Open, CreateOpenCommand());
			mDefaultCommands.Add(QuickAccessStandardCommands.Save, CreateSaveCommand());
			mDefaultCommands.Add(QuickAccessStandardCommands.Undo, CreateUndoCommand(MultipleUndo));
			mDefaultCommands.Add(QuickAccessStandardCommands.Redo, CreateRedoCommand(MultipleRedo));
		}

		/// <summary>
		/// create New command ribbon item
		/// </summary>
		/// <returns>the new command</returns>
		private RibbonItem CreateNewCommand()
		{
			RibbonButton newItem = new RibbonButton();
			newItem.Id = StandardCommandId(QuickAccessStandardCommands.New);
			newItem.Text = ComponentManager.Resources["QAT_New"] as String;
			newItem.Image = ComponentManager.Resources["QAT_NewDocumentImage"] as ImageSource;
			newItem.LargeImage = ComponentManager.Resources["QAT_NewDocumentImage32"] as ImageSource;
			// Copies the handler of any existing New item. Only replacements made after
			// construction find one.
			TransferDefaultCommandHandler(QuickAccessStandardCommands.New, newItem);

			return newItem;
		}

		/// <summary>
		/// create Open command ribbon item
		/// </summary>
		/// <returns>the Open command</returns>
		private RibbonItem CreateOpenCommand()
		{
			RibbonButton openItem = new RibbonButton();
			openItem.Id = StandardCommandId(QuickAccessStandardCommands.Open);
			openItem.Text = ComponentManager.Resources["MbOpen"] as String;
			openItem.Image = ComponentManager.Resources["QAT_OpenDocumentImage"] as ImageSource;
			openItem.LargeImage = ComponentManager.Resources["QAT_OpenDocumentImage32"] as ImageSource;
			TransferDefaultCommandHandler(QuickAccessStandardCommands.Open, openItem);

			return openItem;
		}

		/// <summary>
		/// create Save command ribbon item
		/// </summary>
		/// <returns>the Save command</returns>
		private RibbonItem CreateSaveCommand()
		{
			RibbonButton saveItem = new RibbonButton();
			saveItem.Id = StandardCommandId(QuickAccessStandardCommands.Save);
			saveItem.Text = ComponentManager.Resources["QAT_Save"] as String;
			saveItem.Image = ComponentManager.Resources["QAT_SaveDocumentImage"] as ImageSource;
			saveItem.LargeImage = ComponentManager.Resources["QAT_SaveDocumentImage32"] as ImageSource;
			TransferDefaultCommandHandler(QuickAccessStandardCommands.Save, saveItem);

			return saveItem;
		}

		/// <summary>
		/// create Undo command ribbon item
		/// </summary>
		/// <param name="bMultipleUndo">if true the Undo button will create multi-level undo buttons</param>
		/// <returns>the Undo command</returns>
		private RibbonItem CreateUndoCommand(bool bMultipleUndo)
		{
			RibbonButton undoItem;

			if (bMultipleUndo)
			{
				undoItem = new QuickAccessUndoButton();
				// The multi-level button starts disabled; the plain button keeps its default
				// IsEnabled.
				undoItem.IsEnabled = false;
			} 
			else
			{
				undoItem = new RibbonButton();
			}

			undoItem.Id = StandardCommandId(QuickAccessStandardCommands.Undo);
			undoItem.Text = ComponentManager.Resources["QAT_Undo"] as String;
			undoItem.Description = ComponentManager.Resources["QAT_UndoDescription"] as String;
			undoItem.Image = ComponentManager.Resources["QAT_UndoDocumentImage"] as ImageSource;
			undoItem.LargeImage = ComponentManager.Resources["QAT_UndoDocumentImage32"] as ImageSource;
			TransferDefaultCommandHandler(QuickAccessStandardCommands.Undo, undoItem);

			return undoItem;
		}

		/// <summary>
		/// create Redo command ribbon item
		/// </summary>
		/// <param name="bMultipleRedo">if true the Undo button will create multi-level redo buttons</param>
		/// <returns>the Redo command</returns>
		private RibbonItem CreateRedoCommand(bool bMultipleRedo)
		{
			RibbonButton redoItem;

			if (bMultipleRedo)
			{
				redoItem = new QuickAccessRedoButton();
				redoItem.IsEnabled = false;
			} 
			else
			{
				redoItem = new RibbonButton();
			}

			redoItem.Id = StandardCommandId(QuickAccessStandardCommands.Redo);
            redoItem.Text = ComponentManager.Resources["QAT_Redo"] as String;
            redoItem.Description = ComponentManager.Resources["QAT_RedoDescription"] as String;
			redoItem.Image = ComponentManager.Resources["QAT_RedoDocumentImage"] as ImageSource;
			redoItem.LargeImage = ComponentManager.Resources["QAT_RedoDocumentImage32"] as ImageSource;
			TransferDefaultCommandHandler(QuickAccessStandardCommands.Redo, redoItem);

			return redoItem;
		}

		/// <summary>
		/// Transfer the default command handler to the tool bar items in the target quick access toolbar
		/// </summary>
		/// <param name="command">The command to transfer</param>
		/// <param name="targetItem">The target item to transfer to</param>
		private void TransferDefaultCommandHandler(QuickAccessStandardCommands command, RibbonButton targetItem)
		{
			//Get the existing command i.e. undo item
			RibbonCommandItem commandItem = FindStandardCommand(command) as RibbonCommandItem;

			// When no current item exists or it is not a command item, the target keeps its own
			// handler.
			if (commandItem != null)
			{
				targetItem.CommandHandler = commandItem.CommandHandler;
			}
		}

		/// <summary>
		/// Rebuild the standard commands in the quick access toolbar
		/// </summary>
		private void RebuildStandardCommands()
		{
			RebuildStandardCommand(QuickAccessStandardCommands.New);
			RebuildStandardCommand(QuickAccessStandardCommands.Open);
			RebuildStandardCommand(QuickAccessStandardCommands.Save);
			RebuildStandardCommand(QuickAccessStandardCommands.Undo);
			RebuildStandardCommand(QuickAccessStandardCommands.Redo);
		}

		/// <summary>
		/// Rebuild the specific standard command in the quick access toolbar
		/// </summary>
		/// <param name="commandId">The command id of the standard item you wish to rebuild</param>
		private void RebuildStandardCommand(QuickAccessStandardCommands commandId)
		{
			RibbonItem standardCommand = FindStandardCommand(commandId);
			if (standardCommand == null)
				throw new ArgumentException("RibbonCommandItem cannot be null", "commandId");

			// Masking keeps only this command's bit. Example: with New | Save included, Save &
			// Save equals Save, so Save is kept; Open & (New | Save) is None, so Open is removed.
			QuickAccessStandardCommands quickAccessStandardCommand = mIncludedDefaultCommands & commandId;
			if (quickAccessStandardCommand == commandId)
			{
				// Lookup is by Id, so a re-included command goes to the end of both collections,
				// not back to its old place.
				if (mStandardItems.Find(standardCommand.Id) == null)
				{
					Items.Add(standardCommand);
					mStandardItems.Add(standardCommand);
				}
			}
			else
			{
				if (mStandardItems.Find(standardCommand.Id) != null)
				{
					// mStandardItems first, to get past OnCanRemoveItem's standard item check on
					// Items.
					mStandardItems.Remove(standardCommand);
					Items.Remove(standardCommand);
				}
			}
		}
		
		#endregion

		/// <summary>
		/// add separators ater target item
		/// </summary>
		internal void AddSeparatorAfterTargetItem()
		{
            if (MenuTargetRibbonItem == null)
            {
                return;
            }

			// Targets outside Items, such as items in a customize list, get no separator.
			if (Items.Contains(MenuTargetRibbonItem))
			{
				int insertionPosition = Items.IndexOf(MenuTargetRibbonItem);
				
                // The separator goes directly after the target. For a target at index 2 it is
                // added at index 3.
                AddSeparatorByItemIndex(insertionPosition + 1);
			}
		}

		/// <summary>
		/// remove target item from quick access toolbar
		/// </summary>
		internal void RemoveTargetItemFromQAT()
		{
            if (MenuTargetRibbonItem == null)
            {
                return;
            }

			if (Items.Contains(MenuTargetRibbonItem))
			{
				// Standard items are only hidden, because OnCanRemoveItem would reject removing
				// them from Items; they can come back through the customize menu. Other items are
				// removed for good.
				if (mStandardItems.Contains(MenuTargetRibbonItem))
				{
					MenuTargetRibbonItem.IsVisible = false;
				}
				else
				{
					Items.Remove(MenuTargetRibbonItem);
				}
			}
		}
		
        
        /// <summary>
        /// create commands of ribbion item
        /// </summary>
        private void CreateCustomizeCommands()
        {
            // The show menu bar command comes before the position command, which sets their order
            // in CustomizeCommands.
            CustomizeCommands.Add(CreateShowMenuBarCommand());
            CustomizeCommands.Add(CreateShowAboveRibbonCommand());
        }
		
		/// <summary>
		/// Returns a RibbonCommandItem for "Show above ribbon..."
		/// </summary>
		/// <returns>RibbonCommandItem</returns>
		private RibbonCommandItem CreateShowAboveRibbonCommand()
		{
			
			// mShowAboveRibbonItem is kept as a field so ComponentManager_PropertyChanged can
			// update its caption later. It starts with the below-ribbon caption whatever the
			// current location is.
			mShowAboveRibbonItem.Text = ComponentManager.Resources["QAT_ShowBelowRibbon"] as string;
			mShowAboveRibbonItem.Id = PositionQuickAccessToolBarCommandId;
			mShowAboveRibbonItem.CommandHandler = new QuickAccessToolBarCommandHandler();
			return mShowAboveRibbonItem;
		}


        /// <summary>
        /// Returns a RibbonCommandItem show menu bar.
        /// </summary>
        /// <returns></returns>
        private RibbonCommandItem CreateShowMenuBarCommand()
        {
            // A new item is created on each call. IsMenuBarVisible and IsShowMenuBarCommandVisible
            // later find it in CustomizeCommands by ShowMenuBarCommandId.
            return new RibbonCommandItem()
            {
                Text = ComponentManager.Resources["QAT_ShowMenuBar"] as String,
                Id = ShowMenuBarCommandId,
                CommandHandler = new QuickAccessToolBarCommandHandler()
            };
        }
        
		/// <summary>
		/// generate key tip for each item
		/// </summary>
		/// <param name="index">the index of the item</param>
		/// <returns></returns>
		private string GenerateKeyTip(int index)
		{
			// 1-9 0 10-18
			// 0 1 A-I
			if (index <= 8)
			{
				// Indexes 0 to 8 give "1" to "9"; for example, index 0 gives "1".
				int tempIndex = index + 1;
				return tempIndex.ToString(CultureInfo.InvariantCulture);
			}
			if (index <= 17)
			{
				// Indexes 9 to 17 count down: index 9 gives "09" and index 17 gives "01".
				return "0" + (18 - index).ToString(CultureInfo.InvariantCulture);
			}
			// From index 18 the tips use letters after "0", starting from character code 65 ('A'):
			// index 18 gives "0A" and index 19 gives "0B".
			return "0" + (Convert.ToChar(65 + index - 18)).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Replaces an oldItem in items with a newItem in items
		/// </summary>
		/// <param name="items"></param>
		/// <param name="oldItem"></param>
		/// <param name="newItem"></param>
		private void ReplaceItem(RibbonItemCollection items, RibbonItem oldItem, RibbonItem newItem)
		{
			// An item that is not in the collection leaves it unchanged. ReplaceStandardItem
			// relies on this when a default command has been excluded.
			int index = items.IndexOf(oldItem);
			if (index >= 0)
			{
				items[index] = newItem;
			}
		}

		#region ToolBarSource implementation

		/// <summary>
		/// For internal use only
		/// CaptureStandardItemState of the tool bar items
		/// </summary>
		/// <param name="filer"></param>
		/// <param name="item"></param>
		[PrivateUseOnly]
		internal virtual void CaptureStandardItemState(XmlFiler filer, RibbonItem item)
		{
			filer.PushCurrentNode();

			// The node is keyed by the item's ComponentManager cookie. ApplyState reads the same
			// value back as CurrentNodeCookie.
			filer.CreateNode("StandardItem", ComponentManager.GetCookieForObject(item));

			filer.PopCurrentNode();
		}

		/// <summary>
		/// GetObjectFromCookie
		/// </summary>
		/// <param name="cookie"></param>
		/// <returns></returns>
		[PrivateUseOnly]
		public object GetObjectFromCookie(string cookie)
		{
			// Null and empty cookies both throw ArgumentNullException.
			if (string.IsNullOrEmpty(cookie))
			{
				throw new ArgumentNullException("cookie");
			}

			// Standard items are searched first, then the cached defaults, so a default command
			// excluded from the toolbar can still be resolved.
			foreach (RibbonItem item in StandardCommands)
			{
				if (cookie == item.Cookie)
				{
                    return item;
				}
			}

			foreach (RibbonItem item in mDefaultCommands.Values)
			{
				if (cookie == item.Cookie)
				{
                    return item;
				}
			}

            return null;
		}

		/// <summary>
		/// GetCookieForObject
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		[PrivateUseOnly]
		public string GetCookieForObject(object obj)
		{
			// Anything that is not a RibbonItem, or a RibbonItem held by neither collection, gets
			// null.
			if (obj is RibbonItem)
			{
				foreach (RibbonItem item in StandardCommands)
				{
					if (object.ReferenceEquals(item, obj))
					{
						return item.Cookie;
					}

				}

				foreach (RibbonItem item in mDefaultCommands.Values)
				{
					if (object.ReferenceEquals(item, obj))
					{
						return item.Cookie;
					}
				}
			}

            return null;

		}
		
		#endregion

		/// <summary>
		/// Copies one collection to another
		/// </summary>
		/// <param name="target"></param>
		/// <param name="source"></param>
		private void CopyCollection(Dictionary<QuickAccessStandardCommands, RibbonItem> target, Dictionary<QuickAccessStandardCommands, RibbonItem> source)
		{
			target.Clear();

			foreach (QuickAccessStandardCommands command in source.Keys)
			{
				// The entries are added by reference, so target and source hold the same
				// RibbonItem objects afterwards.
				target.Add(command, source[command]);
			}
		}

		#endregion

		#region Data

		//overflow button's Id
		private const string msOverflowButtonId = "Id_QuickAccessToolBarOverflowButton";

		//
		//Note this is a unique object between the ribbon, toolbars, and the menu 
		//used to quickly access standard commands
		//
		//contains the standard items added to the quick access toolbar
		private ValidatingRibbonItemCollection mStandardItems = new ValidatingRibbonItemCollection();

		//contains default commands which are initialized and cached for faster displaying
		private Dictionary<QuickAccessStandardCommands, RibbonItem> mDefaultCommands = new Dictionary<QuickAccessStandardCommands, RibbonItem>();

		//The default commands to include in the quick access toolbar
		private QuickAccessStandardCommands mIncludedDefaultCommands = QuickAccessStandardCommands.All;

		/// <summary>
		/// True selects QuickAccessUndoButton, false a plain RibbonButton. The constructor reads it
		/// before building the default commands.
		/// </summary>
		private bool mbMultipleUndo = true;

		private bool mbMultipleRedo = true;

		private bool mbIsShowMenuBarCommandVisible = true;

        private bool mbIsBelowRibbonCommandVisible = true;
        
		private bool mbIsMenuBarVisible = false;
		
        /// <summary>
        /// Set only around base.CopyFrom and base.ApplyState. OnCanInsertItem and OnCanClearItems
        /// read it to skip their checks.
        /// </summary>
        private bool mbInCopyFrom = false;

		/// <summary>
		/// Built by the field initializer before the constructor runs, so
		/// CreateShowAboveRibbonCommand can fill it in.
		/// </summary>
		private RibbonCommandItem mShowAboveRibbonItem = new RibbonCommandItem();

		/// <summary>
		/// Static values shared by all instances; ComponentManager_PropertyChanged picks one of
		/// them by location.
		/// </summary>
		private static Thickness mDefaultBorderThickness = new Thickness(0, 0, 1, 0);
		private static Thickness mDefaultBorderThicknessBelowRibbon = new Thickness(0);
        #endregion
	}
}
