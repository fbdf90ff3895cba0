/*
 * Turns Alt, F10 and typed characters into KeyTip navigation for the ribbon. Window messages
 * caught by a call-window-proc hook reach ProcessKey(CWPSTRUCT), which toggles the active and
 * visible flags or passes characters on to ProcessKey(char). That method compares the typed prefix
 * with the KeyTipPresenters registered through AddActiveKeyTip, then either activates the target
 * and closes everything or steps the KeyTipLevel state machine down. Every change of activity or
 * level clears the registered tips and the prefix, so the presenters for the new level must
 * register again afterwards. Both hooks live only while tips are active; a mouse click, Escape at
 * Tab level or losing activation closes them.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Holds KeyTip state for the application; the static hook handler reaches the instance through
    /// ComponentManager.Settings.KeyTipManager, not through this.
    /// </summary>
    [PrivateUseOnly]
    public class KeyTipManager : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Declared locally because the static hook handler switches on it alongside the
        /// NativeMethods constants.
        /// </summary>
        private const int WM_ACTIVATEAPP = 0x001C;

        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Presenters registered for the current level; ProcessKey(char) matches typed keys only
        /// against these, and ResetKeyTips empties it on every activity or level change.
        /// </summary>
        private Collection<KeyTipPresenter> mActiveKeyTips = new Collection<KeyTipPresenter>();

        private bool mbAreKeyTipsActive;
        private bool mbAreKeyTipsVisible;
        /// <summary>
        /// Set when a held Alt auto-repeats and turns tips on, so the Alt key-up that follows does
        /// not toggle them straight off again.
        /// </summary>
        private bool mbIgnoreSysKeyUp;
        /// <summary>
        /// Navigation depth, changed only through MoveKeyTipLevelDown, MoveKeyTipLevelUp and the
        /// reset to Tab on deactivation.
        /// </summary>
        private KeyTipLevel mnKeyTipLevel;
        /// <summary>
        /// Extra popup depth counted while already at ApplicationMenuPopup level, since that level
        /// has no deeper enum value; Escape unwinds this count before leaving the level.
        /// </summary>
        private int mnApplicationMenuPopupLevel;

        /// <summary>
        /// Characters typed so far that partly match a longer KeyTip; null or empty means no
        /// prefix, and ResetKeyTips sets it to null.
        /// </summary>
        private string msMatchedKey;

        /// <summary>
        /// Created once and kept after release, so later activations reinstall the same hook
        /// object.
        /// </summary>
        private CallWindowProcHook mWinProcHook;
        /// <summary>
        /// Unlike the window hook, this one is discarded on release and recreated on the next
        /// activation.
        /// </summary>
        private MouseProcHook mMouseProcHook;
        #endregion

        #region Events

        /// <summary>
        /// Explicit accessors over a private delegate field that NotifyPropertyChanged invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether KeyTips are active. Deactivating hides the KeyTips
        /// and resets the KeyTip level back to Tab.
        /// </summary>
        public bool AreKeyTipsActive
        {
            get { return mbAreKeyTipsActive; }
            set
            {
                // Setting the same value does nothing, so the hooks are never installed twice in a
                // row from here.
                if (mbAreKeyTipsActive != value)
                {
                    // The host hears of the opening before any presenter registers, so it can
                    // still set key tips.
                    if (value)
                        ComponentManager.FireKeyTipsOpening();

                    //make sure the toes are gone
                    if (value == false && AreKeyTipsVisible)
                        AreKeyTipsVisible = false;

                    // Tips from the previous state are dropped; presenters must register again for
                    // the new state.
                    ResetKeyTips();

                    mbAreKeyTipsActive = value;
                    // Hooks follow activity rather than visibility, so keys are intercepted even
                    // while tips are active but hidden.
                    UpdateHookProcs(mbAreKeyTipsActive);

                    // Runs after the field is stored because the popup's open state reads
                    // AreKeyTipsActive.
                    UpdateApplicationButtonKeyTipActiveStatus();
                    NotifyPropertyChanged("AreKeyTipsActive");

                    if (value == false)
                        KeyTipLevel = KeyTipLevel.Tab; // reset the KeyTip level when alt gets released
                }
            }
        }

        /// <summary>
        /// Gets or sets whether KeyTips are visible. Changing it also sets AreKeyTipsActive to the same value.
        /// </summary>
        public bool AreKeyTipsVisible
        {
            get
            {
                return mbAreKeyTipsVisible;
            }

            set
            {
                // The two setters call each other: showing tips also activates them, and
                // deactivating hides them first, so either property can be used to switch KeyTips
                // on or off.
                if (mbAreKeyTipsVisible != value)
                {
                    mbAreKeyTipsVisible = value;

                    if (AreKeyTipsActive != value)
                    {
                        AreKeyTipsActive = value;
                    }

                    NotifyPropertyChanged("AreKeyTipsVisible");
                }
            }
        }

        public KeyTipLevel KeyTipLevel
        {
            get { return mnKeyTipLevel; }

            set
            {
                // Any real level change discards the presenters and prefix of the old level, so
                // the level must change before the new level's KeyTips register.
                if (mnKeyTipLevel != value)
                {
                    ResetKeyTips();

                    mnKeyTipLevel = value;

                    // The application button KeyTip shows only at Tab level, so every level change
                    // must recompute it.
                    UpdateApplicationButtonKeyTipActiveStatus();
                    NotifyPropertyChanged("KeyTipLevel");
                }
            }
        }

        public Popup ApplicationButtonKeyTipPopup
        {
            // Looked up on every access; yields null when the resource is missing or is not a
            // Popup.
            get { return ComponentManager.GetGenericResourceStrict("PART_ApplicationButtonKeyTipPopup") as Popup; }
        }

        #endregion

        #region Non-public methods
        /// <summary>
        /// Null presenters are ignored; duplicates are not checked, so a presenter added twice is
        /// matched twice.
        /// </summary>
        internal void AddActiveKeyTip(KeyTipPresenter keytip)
        {
            if (keytip != null)
                this.mActiveKeyTips.Add(keytip);
        }

        internal void RemoveActiveKeyTip(KeyTipPresenter keytip)
        {
            this.mActiveKeyTips.Remove(keytip);

            // Once the last presenter leaves, the typed prefix is cleared so the next key starts a
            // new match.
            if (mActiveKeyTips.Count == 0)
                msMatchedKey = "";
        }

        /// <summary>
        /// When we get the Ribbon Activeated or the ApplicationButton visibility changed
        /// the status AreKeyTipsActive and the ApplicationButton type might need to be changed
        /// </summary>
        private void UpdateApplicationButtonKeyTipActiveStatus()
        {
            // Nothing happens when the resource is missing or is not this popup type.
            ApplicationButtonKeyTipPopup applicationButtonKeyTipPopup = ApplicationButtonKeyTipPopup as ApplicationButtonKeyTipPopup;
            if (applicationButtonKeyTipPopup != null)
            {
                // Open only at Tab level, while tips are active and the application button is
                // shown; for example, stepping from Tab to PanelBar closes it.
                applicationButtonKeyTipPopup.IsOpen = (KeyTipLevel == KeyTipLevel.Tab) && AreKeyTipsActive && (ComponentManager.IsApplicationButtonVisible);
                if (applicationButtonKeyTipPopup.IsOpen)
                {
                    // Enabled state is refreshed only while the popup is open.
                    applicationButtonKeyTipPopup.IsEnabled = ComponentManager.IsApplicationButtonEnabled && ComponentManager.IsApplicationFrameEnabled;
                    object d = applicationButtonKeyTipPopup.DataContext;
                }
            }
        }

        /// <summary>
        /// Determines if a CallWindowProc hook event is a key that the KeyTip Manager
        /// is interested in and handles it.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        internal bool ProcessKey(NativeMethods.CWPSTRUCT args)
        {
            // Handles raw messages from the window hook; characters are converted and passed to
            // the char overload.
            switch (args.message)
            {
                case NativeMethods.WM_SYSKEYUP:
                    // Alt or F10 released: toggles KeyTips on or off, unless the key-up belongs to
                    // a held Alt that already switched them on.
                    if (args.wParam.ToInt32() == NativeMethods.VK_MENU
                        || args.wParam.ToInt32() == NativeMethods.VK_F10)
                    {
                        if (mbIgnoreSysKeyUp)
                        {
                            //Re-set the ignore flag
                            mbIgnoreSysKeyUp = false;
                        }
                        //THE MAIN FUNCTIONALITY OF SYS KEY ALT/F10
                        else
                        {
                            // Active first, then visible follows it; turning off active already
                            // hides them, so the second line then changes nothing.
                            AreKeyTipsActive = !AreKeyTipsActive;
                            AreKeyTipsVisible = AreKeyTipsActive;
                        }
                        return true;
                    }
                    break;
                case NativeMethods.WM_SYSKEYDOWN:
                    if (args.wParam.ToInt32() == NativeMethods.VK_MENU)
                    {
                        // The masked high word is either 0 or 0x4000, so the test holds only when
                        // the auto-repeat bit is set, meaning Alt is being held down.
                        if ((NativeMethods.HiWord(args.lParam) & 0x4000) > 500) // KF_REPEAT
                        {
                            AreKeyTipsActive = true;
                            AreKeyTipsVisible = true;

                            mbIgnoreSysKeyUp = true;
                        }
                        // Alt key-down always returns true here, including the first press that
                        // shows nothing.
                        return true;
                    }
                    break;
                // Alt plus a character: while active the character just continues the match;
                // otherwise it activates KeyTips and shows them only if the character matched
                // something, so on no match they stay active but hidden.
                case NativeMethods.WM_SYSCHAR:
                    if (AreKeyTipsActive)
                    {
                        char testChar3 = (char)(int)args.wParam;

                        ProcessKey(testChar3);
                    }
                    else
                    {
                        char testChar2 = (char)(int)args.wParam;

                        if (testChar2 == ' ') // in the quick access toolbar, this key is used to open the quick access toolbar menu.
                        {
                            return false;
                        }

                        AreKeyTipsActive = true;

                        if (ProcessKey(testChar2))
                        {
                            AreKeyTipsVisible = true;
                        }
                    }

                    return true;
                // Plain characters are taken only while KeyTips are active; otherwise they pass on
                // untouched.
                case NativeMethods.WM_CHAR:
                    if (AreKeyTipsActive)
                    {
                        char testChar1 = (char)(int)args.wParam;

                        ProcessKey(testChar1);

                        return true;
                    }
                    break;

                case NativeMethods.WM_ACTIVATE:
                    // A zero wParam means the application window is being deactivated, so all tips
                    // close.
                    if (args.wParam == IntPtr.Zero && args.hwnd == (IntPtr)ComponentManager.ApplicationWindow)
                    {
                        CloseAllKeyTips();
                        return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Matches one typed character against the active presenters, using msMatchedKey to build
        /// multi-character KeyTips; returns true only for a full match or for opening the
        /// application menu.
        /// </summary>
        internal bool ProcessKey(char keyChar)
        {
            //step one level up in case user presses ESC while a toe is displayed
            if (keyChar == NativeMethods.VK_ESCAPE)
            {
                // Escape returns false after moving up, so the WM_SYSCHAR path does not show tips
                // because of it.
                MoveKeyTipLevelUp();
                return false;
            }

            //first, check if the user wants to open the ApplicationMenu: 
            //--> Case 1: in the first level, pressing the key of the AppMenu will invoke it
            //--> Case 2: user is already within the Appmenu KeyTip Navigation BUT has not pressed the key yet
            // even if not all of the criteria apply, we simply treat the key further below as regular AppMenu KeyTip
            if ((KeyTipLevel == KeyTipLevel.Tab &&
                !string.IsNullOrEmpty(ComponentManager.ApplicationMenu.KeyTip) &&
                ComponentManager.ApplicationMenu.KeyTip.IndexOf(keyChar.ToString(), StringComparison.CurrentCultureIgnoreCase) == 0 &&
                ComponentManager.IsApplicationButtonEnabled && ComponentManager.IsApplicationFrameEnabled))
            {
                //Move one level further down
                MoveKeyTipLevelDown(KeyTipComponent.ApplicationMenu);

                // The level change above already emptied the registered tips; opening the menu
                // lets its KeyTips register for the ApplicationMenu level.
                ComponentManager.ApplicationMenu.IsOpen = true; //tells the ribbon to fill up the currently applicable KeyTips
                return true;
            }

            bool bFoundMatch = false;
            bool bActivateTargetElementAlready = false;

            Collection<KeyTipPresenter> nonMatchingKeyTips = null;
            // Example: with msMatchedKey "F" and key 'A', the candidate is "FA"; with null or an
            // empty prefix it is just "A".
            string matchingCandidate = (msMatchedKey == null) ? keyChar.ToString() : msMatchedKey + keyChar.ToString();

            foreach (KeyTipPresenter keyTip in mActiveKeyTips)
            {
                if (keyTip == null)
                    continue;

                RibbonTab ribbonTab = keyTip.DataContext as RibbonTab;
                string testKey = null;
                string splitKeyTip = null;
                RibbonItem ribbonItem = null;
                ApplicationMenuItem appMenuItem = null;
                RibbonCommandItem commandItem = null;
                bool isOverflowButton = false;
                bool isCommandTypeShortCutFilebutton = false;

                // Suppressed presenters are those that stopped matching an earlier character, so
                // each further key only narrows the set.
                if (keyTip != null)
                {
                    // bail out if the keyTip is not visible or not enabled!!
                    if (keyTip.IsSuppressed || !keyTip.IsEnabled)
                        continue;

                    testKey = keyTip.KeyTip;
                    // Each presenter falls into at most one kind: application menu item, the open
                    // or recent documents shortcut, or a ribbon item, possibly the toolbar
                    // overflow button.
                    if ((appMenuItem = keyTip.DataContext as ApplicationMenuItem) != null)
                    {
                        if (appMenuItem.IsSplit)
                            splitKeyTip = appMenuItem.SplitKeyTip;
                    }
                    else
                    {
                        // in the case of AppMenuShortcuts, we need a special case here to allow for auto-expansion of the enclosing container
                        if (this.KeyTipLevel == KeyTipLevel.ApplicationMenu && (commandItem = keyTip.DataContext as RibbonCommandItem) != null &&
                            (object.ReferenceEquals(commandItem, ComponentManager.ApplicationMenu.OpenDocumentsButton) ||
                            object.ReferenceEquals(commandItem, ComponentManager.ApplicationMenu.RecentDocumentsButton)))
                        {
                            isCommandTypeShortCutFilebutton = true;
                        }
                        else
                        {
                            if ((ribbonItem = keyTip.DataContext as RibbonItem) != null)
                                isOverflowButton =
                                    string.CompareOrdinal(ribbonItem.Id,
                                        Autodesk.Windows.ToolBars.QuickAccessToolBarSource.OverflowButtonId) == 0;
                        }
                    }
                }

                string currentKeyTip = null;
                bool splitKeyTipMatch = false;

                // Prefix test, ignoring case: "FA" starts with candidate "F" and is kept; "H" is
                // not.
                if (!string.IsNullOrEmpty(testKey) && testKey.IndexOf(matchingCandidate, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    currentKeyTip = testKey;
                    // A split item's own KeyTip equal to its SplitKeyTip marks the split part as
                    // the target.
                    if (!string.IsNullOrEmpty(splitKeyTip) && 0 == string.Compare(currentKeyTip, splitKeyTip, StringComparison.CurrentCultureIgnoreCase))
                        splitKeyTipMatch = true;
                }

                //back to workflow, see what KeyTip we have here and do something with it
                if (!string.IsNullOrEmpty(currentKeyTip))
                {
                    // Full match only when the whole KeyTip has been typed; a longer KeyTip that
                    // starts with the candidate is collected instead, waiting for more keys.
                    if (currentKeyTip.Length == matchingCandidate.Length)
                    {
                        //We have a match!
                        bool hasContent = false;
                        if (appMenuItem != null)
                        {
                            // An application menu item has content to walk into only when it has
                            // children and either is not split or its split part was chosen.
                            hasContent = (splitKeyTipMatch || !appMenuItem.IsSplit) && appMenuItem.HasItems;
                        }

                        // Step 1: check Ribbon Items
                        bool shouldActivate = (ribbonItem != null && !isOverflowButton);

                        // Step 2: check Appmenu Items
                        if (!shouldActivate && appMenuItem != null && !hasContent)
                        {
                            // An application menu item with nothing to open is a leaf and gets
                            // activated.
                            shouldActivate = true;
                        }

                        //Step 3: Check All other remaining AppMenu Items and make sure that none of them requested to open a file
                        if (!shouldActivate && commandItem != null && !isCommandTypeShortCutFilebutton)
                        {
                            // Any other command item activates, except the two document shortcuts,
                            // which open a list instead.
                            shouldActivate = true;
                        }

                        // note: ComponentManager.AreKeyTipsVisible = false will cause the KeyTip Levels to reset back to tab

                        //Has it reached the target? ...
                        if (shouldActivate)
                        {
                            // If we found a match, and we can activate target item, then don't navigate further down.  Just close the toes down
                            CloseAllKeyTips();
                        }
                        else // Keep walking down the toe path until the target element is found
                        {
                            //select the Ribbontab that the user navigates to
                            if (ribbonTab != null && (object)ComponentManager.Ribbon != null)
                                ComponentManager.Ribbon.ActiveTab = ribbonTab;

                            // Picks which branch the next level belongs to: menu content and
                            // document shortcuts go to the application menu, the overflow button
                            // to the toolbar, everything else to the ribbon.
                            KeyTipComponent keyTipComponent = KeyTipComponent.Ribbon;
                            if (hasContent || isCommandTypeShortCutFilebutton)
                                keyTipComponent = KeyTipComponent.ApplicationMenu;
                            else if (ribbonItem != null && isOverflowButton)
                                keyTipComponent = KeyTipComponent.QuickAccessToolBar;

                            //Move one level further down
                            MoveKeyTipLevelDown(keyTipComponent);
                        }

                        // Containers open their submenu so the child KeyTips can appear; other
                        // targets are activated, which happens after the closing or level change
                        // above.
                        if (keyTip != null && hasContent != false)
                        {
                            MenuListBoxItem listboxItem = RibbonUtil.GetAncestor(keyTip, typeof(System.Windows.Controls.ListBoxItem)) as MenuListBoxItem;
                            if (listboxItem != null)
                                listboxItem.IsSubMenuOpen = true;
                        }
                        //Case 1: ActivateKeyTipTarget() will return OK if the button is a command item
                        else if (keyTip != null)
                            bActivateTargetElementAlready = keyTip.ActivateTargetElement();

                        bFoundMatch = true;
                        // Must stay: closing or changing the level has just cleared
                        // mActiveKeyTips, and continuing the foreach over the changed collection
                        // would throw.
                        break;
                    }
                    else
                    {
                        //Already partially matched it once. The new guy is not one of them
                        if (nonMatchingKeyTips == null)
                              nonMatchingKeyTips = new Collection<KeyTipPresenter>();

                        if (keyTip != null)
                            nonMatchingKeyTips.Add(keyTip);
                    }
                }
            }

            // Example: active "FA", "FB", "H" and key 'F' — both F tips are collected, "H" is
            // suppressed, and "F" becomes the prefix for the next key.
            if (!bActivateTargetElementAlready && nonMatchingKeyTips != null)
            {
                //Regular case for 2nd level or more), suppress KeyTips that didn't match
                for (int i = 0; i < this.mActiveKeyTips.Count; i++)
                {
                    KeyTipPresenter keyTip = this.mActiveKeyTips[i];
                    if (keyTip != null && nonMatchingKeyTips.IndexOf(keyTip) < 0)
                    {
                        keyTip.IsSuppressed = true;
                    }
                }

                //always = only in case of regular appmenu:
                //case1 = selecting a command/button with 1 key and leaving the submenu open (must not remember that selection)
                msMatchedKey = matchingCandidate;
            }

            return bFoundMatch;
        }

        //state machine that sets the context for the next lower level (to make sure when u hit Escape, you don't skip from Level "TAB" straight to the Top Level KeyTips)
        internal void MoveKeyTipLevelUp()
        {
            // At Tab level Escape closes everything; every other level steps back one.
            if (KeyTipLevel == KeyTipLevel.Tab) //allow 1 time ALT press without toes showing
            {
                CloseAllKeyTips();
                return;
            }

            else if (KeyTipLevel == KeyTipLevel.ApplicationMenu)               // is in 2nd state (appmenu opened but not on the menu)
                KeyTipLevel = KeyTipLevel.Tab;
            else if (KeyTipLevel == KeyTipLevel.ApplicationMenuPopup)
            {
                // in case of applicationmenupopups, we have to be careful, as the appmenu could have been opened before
                if (mnApplicationMenuPopupLevel > 0)
                    mnApplicationMenuPopupLevel--;
                else
                    KeyTipLevel = KeyTipLevel.ApplicationMenu;
            }
            else if (KeyTipLevel == KeyTipLevel.PanelBar || KeyTipLevel == KeyTipLevel.QuickAccessToolBarOverflow)
                KeyTipLevel = KeyTipLevel.Tab;
            else if (KeyTipLevel ==  KeyTipLevel.Panel)
                KeyTipLevel = KeyTipLevel.PanelBar; //also covers the popups as those dont have an own level
        }


        /// <summary>
        /// Advances one level for the chosen component; from Panel or the toolbar overflow there is
        /// no deeper level, so tips close instead.
        /// </summary>
        internal void MoveKeyTipLevelDown(KeyTipComponent component)
        {
            // This call was reached from having pressed a key from "TAB" level
            if (KeyTipLevel == KeyTipLevel.Tab) // level 0 --> either AppMenu, QAT or Ribbon button
            {
                if (component == KeyTipComponent.ApplicationMenu)
                    KeyTipLevel = KeyTipLevel.ApplicationMenu;      // is in state with show AppMenu Items
                else if (component == KeyTipComponent.Ribbon)
                    KeyTipLevel = KeyTipLevel.PanelBar;
                else
                    KeyTipLevel = KeyTipLevel.QuickAccessToolBarOverflow;  // item invoked coming from Quick Access Toolbar --> then level 2 is also QAT!!!
            }
            //those cases cover the second button being clicked
            // ApplicationMenu node clicked --> then the App Menu Button invoked the following command --> Hierarchy should close then
            else if (KeyTipLevel == KeyTipLevel.ApplicationMenu)
                KeyTipLevel = KeyTipLevel.ApplicationMenuPopup;
            else if (KeyTipLevel == KeyTipLevel.PanelBar)
                KeyTipLevel = KeyTipLevel.Panel;
            else if (KeyTipLevel == KeyTipLevel.Panel || KeyTipLevel == KeyTipLevel.QuickAccessToolBarOverflow)
                CloseAllKeyTips();

            else if (KeyTipLevel == KeyTipLevel.ApplicationMenuPopup)
                mnApplicationMenuPopupLevel++;
        }


        /// <summary>
        /// Resets the KeyTips against the new active state.
        /// </summary>
        private void ResetKeyTips()
        {
            // Null rather than empty, so the next candidate is just the typed character.
            msMatchedKey = null;
            mActiveKeyTips.Clear();
        }

        /// <summary>
        /// Close all KeyTips and set KeyTipLevel back to Tab (=default)
        /// </summary>
        internal void CloseAllKeyTips()
        {
            // Deactivating also hides the tips and resets the level, so the next two lines mostly
            // confirm that state.
            AreKeyTipsActive = false; 
            AreKeyTipsVisible = false;

            KeyTipLevel = KeyTipLevel.Tab;
            // Not reset by the property setters, so it must be cleared here or a later popup
            // navigation would start at a stale depth.
            mnApplicationMenuPopupLevel = 0;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Raises the KeyTipManager object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName"></param>
        protected internal void NotifyPropertyChanged(string propertyName)
        {
            // Copy-free check; handlers are invoked synchronously on the calling thread.
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets the appropriate hook procs based on the visibility of the KeyTips.
        /// </summary>
        /// <param name="bKeyTipsAreVisible"></param>
        private void UpdateHookProcs(bool bKeyTipsAreVisible)
        {
            //When the Toes are active, always intercept keys and mouse clicks
            if (bKeyTipsAreVisible)
            {
                // The hook object is created only once, but installation and the handler
                // subscription happen on every activation, paired with the release below.
                InstallCallWindowProcHook(); //only the first time
                InstallMouseProcHook();
            }
            else
            {
                ReleaseCallWindowProcHook();
                ReleaseMouseProcHook();
            }
        }

        private void MouseProcHook_HookInvoked(object sender, int code, IntPtr wParam, ref NativeMethods.MOUSEHOOKSTRUCT mouseStruct)
        {
            RibbonUtil.UnreferencedParameter(sender);
            RibbonUtil.UnreferencedParameter(code);
            RibbonUtil.UnreferencedParameter(mouseStruct);

            // Any button press, in the client or non-client area, closes all KeyTips; a click on a
            // KeyTip target closes them as well.
            switch (wParam.ToInt32())
            {
                case NativeMethods.WM_NCLBUTTONDOWN:
                case NativeMethods.WM_NCRBUTTONDOWN:
                case NativeMethods.WM_NCMBUTTONDOWN:
                case NativeMethods.WM_LBUTTONDOWN:
                case NativeMethods.WM_RBUTTONDOWN:
                case NativeMethods.WM_MBUTTONDOWN:
                    //Automatically close the KeyTips when someone clicks the mouse anywhere.
                    CloseAllKeyTips();
                    return;
            }
        }

        private void InstallCallWindowProcHook()
        {
            // Reuses the existing hook object between activations.
            if (mWinProcHook == null)
                mWinProcHook = new CallWindowProcHook();

            mWinProcHook.Install();
            mWinProcHook.HookInvoked += HandleCallWindowProcHook;
        }

        private void ReleaseCallWindowProcHook()
        {
            // The handler is detached before uninstalling so no further messages reach it.
            mWinProcHook.HookInvoked -= HandleCallWindowProcHook;
            mWinProcHook.Uninstall();
        }

        /// <summary>
        /// Static, so it uses the shared KeyTipManager from ComponentManager.Settings rather than
        /// an instance.
        /// </summary>
        private static void HandleCallWindowProcHook(object source, int code, IntPtr wParam, ref NativeMethods.CWPSTRUCT cwpStruct)
        {
            RibbonUtil.UnreferencedParameter(source);
            RibbonUtil.UnreferencedParameter(code);
            RibbonUtil.UnreferencedParameter(wParam);

            switch (cwpStruct.message)
            {
                case NativeMethods.WM_DESTROY:
                    // Releasing on destruction of the application window removes both hooks before
                    // the window is gone.
                    if (cwpStruct.hwnd == ComponentManager.ApplicationWindow)
                    {
                        ComponentManager.Settings.KeyTipManager.ReleaseCallWindowProcHook();
                        ComponentManager.Settings.KeyTipManager.ReleaseMouseProcHook();
                    }
                    break;
                case WM_ACTIVATEAPP:
                    KeyTipManager specificKeyTipManager = ComponentManager.Settings.KeyTipManager;
                    // A zero wParam means the whole application is losing activation, so active
                    // tips close.
                    if (specificKeyTipManager.AreKeyTipsActive && cwpStruct.wParam == IntPtr.Zero)
                    {
                        specificKeyTipManager.CloseAllKeyTips();
                    }
                    break;
            }
        }

        private void InstallMouseProcHook()
        {
            if (mMouseProcHook == null)
                mMouseProcHook = new MouseProcHook();

            mMouseProcHook.Install();
            // A new delegate is created here; removal works because delegates for the same target
            // and method compare equal.
            mMouseProcHook.HookInvoked += new MouseProcHook.MouseHookEventHandler(this.MouseProcHook_HookInvoked);
        }

        private void ReleaseMouseProcHook()
        {
            // Safe to call when no mouse hook exists; the field is nulled so the next install
            // creates a fresh one.
            if (mMouseProcHook != null)
            {
                mMouseProcHook.HookInvoked -= new MouseProcHook.MouseHookEventHandler(this.MouseProcHook_HookInvoked);
                mMouseProcHook.Uninstall();
                mMouseProcHook = null;
            }
        }
        #endregion
    }
}
