using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Autodesk.Windows;

namespace Autodesk.Windows
{
    /// <summary>
    /// Defines the Application (Sphere) menu access point 
    /// </summary>
    [PublicApi]
    public class ApplicationMenu : INotifyPropertyChanged
    {
        internal ApplicationMenu()
        {
            Closing += new System.EventHandler<System.EventArgs>(ApplicationMenu_Closing);
            this.SearchableContents = new Collection<Autodesk.Internal.Windows.ISearchable>();
        }

        private void Initialize()
        {
            if (this.MenuContent == null)
            {
                System.Uri uri = new System.Uri("/AlneRa;component/Resources/DefaultMenuContent.xaml", System.UriKind.Relative);
                this.MenuContent = (MenuContent)System.Windows.Application.LoadComponent(uri);
            }
        }

        private void ApplicationMenu_Closing(object sender, System.EventArgs e)
        {
            Autodesk.Private.Windows.MenuControl mc = MenuWindow.Content as Autodesk.Private.Windows.MenuControl;
            if (null != mc)
            {
                 mc.CloseMenuCleanUp();
            }
        }

        #region Public Properties
        /// <summary>
        /// Gets or sets the value indicating whether the Application Menu window is open.
        /// </summary>
        /// <value><c>true</c> if the window is open; otherwise, <c>false</c>.</value>
        [PublicApi]
        [System.ComponentModel.DefaultValue(false)]
        public bool IsOpen
        {
            get { return (this.mMenuWindow != null) ? this.mMenuWindow.IsVisible : false; }
            set
            {
                // There is nothing to change if we are already working on it.
                if (this.mbPendingIsOpen.HasValue)
                {
                    this.mbPendingIsOpen = value;
                    return;
                }

                // Nothing to do if we are already visible and are trying to become visible
                if (value == (this.MenuWindow.Visibility == Visibility.Visible)) return;

                this.mbPendingIsOpen = value;

                if (!value) // Closing
                {
                    if (Closing != null)
                    {
                        Closing(this, new System.EventArgs());
                    }
                }
                else // Opening
                {
                    Initialize();
                    if (Opening != null)
                    {
                        Opening(this, new System.EventArgs());
                    }
                }

                // Check whether user changed requested state while event was processing
                if (this.mbPendingIsOpen.Value == (this.MenuWindow.Visibility == Visibility.Visible))
                {
                    this.mbPendingIsOpen = null;
                    return;
                }

                bool nIsActivating = this.mbPendingIsOpen.Value;

                if (nIsActivating && ComponentManager.AreKeyTipsActive)
                {
                    ComponentManager.Settings.KeyTipManager.KeyTipLevel = KeyTipLevel.InFlux;
                }

                this.MenuWindow.Visibility = nIsActivating ? Visibility.Visible : Visibility.Hidden;

                if (nIsActivating && ComponentManager.AreKeyTipsActive)
                {
                    ComponentManager.Settings.KeyTipManager.KeyTipLevel = KeyTipLevel.ApplicationMenu;
                }

                this.mbPendingIsOpen = null;
            }
        }

        [PrivateUseOnly]
        public Rect PlacementRectangle
        {
            get { return (this.mMenuWindow != null) ? this.mMenuWindow.PlacementRectangle : new Rect(); }
            set { this.MenuWindow.PlacementRectangle = value; }
        }

        /// <summary>
        /// Fires when the Application Menu window is about to open.
        /// </summary>
        [PublicApi]
        public event System.EventHandler<System.EventArgs> Opening;

        /// <summary>
        /// Fires when the Application Menu window is about to close.
        /// </summary>
        [PublicApi]
        public event System.EventHandler<System.EventArgs> Closing;

        /// <summary>
        /// Gets or sets the Application Menu Content
        /// </summary>
        /// <value>Content to be displayed in Application Menu window.</value>
        [PublicApi]
        public MenuContent MenuContent
        {
            get { return mMenuContent; }
            set
            {
                if (value == null)
                    throw new System.ArgumentNullException("value", "ApplicationMenu.MenuContent cannot be set to null. It must be set to a valid MenuContent object.");

                if (object.ReferenceEquals(this.mMenuContent, value))
                    return;
                this.mMenuContent = value;
                NotifyPropertyChanged("MenuContent");
            }
        }

        /// <summary>
        /// Gets the Options button
        /// </summary>
        [InternalUseOnly]
        public RibbonCommandItem OptionsButton
        {
            get
            {
                if (this.Buttons.Count <= 0) return null;
                 
                return this.Buttons[0];
            }
        }

        /// <summary>
        /// Gets the Exit button
        /// </summary>
        [InternalUseOnly]
        public RibbonCommandItem ExitButton
        {
            get
            {
                if (this.Buttons.Count <= 1) return null;

                return this.Buttons[1];
            }
        }

        /// <summary>
        /// Gets the button to display the list of recent documents.
        /// </summary>
        [PrivateUseOnly]
        public RibbonCommandItem RecentDocumentsButton
        {
            get
            {
                if (this.DocumentButtons.Count <= 0) return null;

                return this.DocumentButtons[0];
            }
        }

        /// <summary>
        /// Gets the button to display the list of opened documents.
        /// </summary>
        [PrivateUseOnly]
        public RibbonCommandItem OpenDocumentsButton
        {
            get
            {
                if (this.DocumentButtons.Count <= 1) return null;

                return this.DocumentButtons[1];
            }
        }

        /// <summary>
        /// Gets or sets the list of documents to display in the recent documents list
        /// </summary>
        [System.ComponentModel.DefaultValue(Autodesk.Windows.DocumentListType.RecentDocuments)]
        [InternalUseOnly]
        public DocumentListType DocumentListType
        {
            get { return this.mnDocumentList; }
            set
            {
                if (this.mnDocumentList == value)
                    return;

                this.mnDocumentList = value;
                NotifyPropertyChanged("DocumentListType");
            }
        }

        /// <summary>
        /// Gets or sets the default settings for viewing the list of recent documents
        /// </summary>
        [InternalUseOnly]
        [System.ComponentModel.DefaultValue(Autodesk.Windows.DocumentView.Icons)]
        public DocumentView DocumentView
        {
            get { return this.mnDocumentView; }
            set
            {
                if (this.mnDocumentView == value)
                    return;

                this.mnDocumentView = value;
                NotifyPropertyChanged("DocumentView");
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether the document view button is visible
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [InternalUseOnly]
        public bool IsDocumentViewButtonVisible
        {
            get { return this.mbIsDocumentViewButtonVisible; }
            set
            {
                if (this.mbIsDocumentViewButtonVisible == value)
                    return;

                this.mbIsDocumentViewButtonVisible = value;
                NotifyPropertyChanged("IsDocumentViewButtonVisible");
            }
        }

        /// <summary>
        /// Gets or sets the recent documents group by
        /// </summary>
        [InternalUseOnly]
        [System.ComponentModel.DefaultValue(Autodesk.Windows.DocumentGroupBy.Ordered)]
        public DocumentGroupBy DocumentGroupBy
        {
            get { return this.mnDocumentGroupBy; }
            set
            {
                if (this.mnDocumentGroupBy == value)
                    return;
                this.mnDocumentGroupBy = value;
                NotifyPropertyChanged("DocumentGroupBy");
            }
        }

        /// <summary>
        /// Gets or sets the visibility default settings for recent documents group by
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [InternalUseOnly]
        public bool IsDocumentGroupByButtonVisible
        {
            get { return this.mbIsDocumentGroupByButtonVisible; }
            set
            {
                if (this.mbIsDocumentGroupByButtonVisible == value)
                    return;

                this.mbIsDocumentGroupByButtonVisible = value;
                NotifyPropertyChanged("IsDocumentGroupByButtonVisible");
            }
        }

        /// <summary>
        /// Gets or sets the document button command handler
        /// </summary>
        [System.ComponentModel.DefaultValue((string)null)]
        [InternalUseOnly]
        public System.Windows.Input.ICommand CommandHandler
        {
            get { return this.mCommandHandler; }
            set
            {
                if (object.ReferenceEquals(this.mCommandHandler, value))
                    return;

                this.mCommandHandler = value;
                NotifyPropertyChanged("CommandHandler");
            }
        }

        /// <summary>
        /// Gets or sets the value indicating if the search pane is available.
        /// </summary>
        /// <value><c>true</c> if the search is available; otherwise, <c>false</c>.</value>
        [InternalUseOnly]
        [System.ComponentModel.DefaultValue(false)]
        public bool IsSearchEnabled
        {
            get { return this.mbIsSearchEnabled; }
            set
            {
                if (this.mbIsSearchEnabled == value)
                    return;
                this.mbIsSearchEnabled = value;
                NotifyPropertyChanged("IsSearchEnabled");
            }
        }

        /// <summary>
        /// Gets the collection of searchable contents.
        /// </summary>
        /// <remarks>
        /// This property should not be exposed to public api as normal applications should not set/get this.
        /// Its primary usage is to make the OOTB workspace declaratively define searchable contents.
        /// </remarks>
        [InternalUseOnly]
        public Collection<Autodesk.Internal.Windows.ISearchable> SearchableContents
        {
            get { return this.mSearchableContents; }
            private set { this.mSearchableContents = value; }
        }

        /// <summary>
        /// Gets or sets the data template for search results item.
        /// </summary>
        /// <remarks>
        /// This property should not be exposed to public api as normal applications should not set/get this.
        /// Its primary usage is to make the OOTB workspace theme define the search result template.
        /// </remarks>
        [InternalUseOnly]
        [System.ComponentModel.DefaultValue((string)null)]
        public System.Windows.DataTemplate SearchResultItemTemplate
        {
            get { return this.mSearchResultItemTemplate; }
            set
            {
                // Only set the Content if the two DataTemplates are different
                if (object.ReferenceEquals(this.mSearchResultItemTemplate, value))
                    return;

                this.mSearchResultItemTemplate = value;
                NotifyPropertyChanged("SearchResultItemTemplate");
            }
        }

        /// <summary>
        /// Gets or sets the value of the key tip used to display the Application Menu.
        /// </summary>
        /// <value>
        /// The key tip value for the button used to activate the Application Menu
        /// window. The value should be empty or a single character.
        /// In either case, the system is responsible for displaying
        /// the key tip for this button when the user shortcut combination is pressed.
        /// </value>
        /// <example>
        /// This example shows how to set the key tip for the Application Menu button.
        /// <code>
        /// ApplicationMenu.KeyTip = "F"; // Display the key tip F.
        /// </code>
        /// </example>
        /// <exception cref="T:System.InvalidOperationException">Fires if multiple
        /// character is not supported for ApplicationMenu key tip.
        /// </exception>
        [InternalUseOnly]
        [System.ComponentModel.DefaultValue("F")]
        public string KeyTip
        {
            get { return this.msKeyTip; }
            set
            {
                if (this.msKeyTip == value)
                    return;

                if (value != null && value.Length > 1)
                {
                    throw new System.InvalidOperationException("Multi character keytip is not supported for ApplicationMenu.KeyTip. The keytip should be a single character.");
                }

                this.msKeyTip = value;
                NotifyPropertyChanged("KeyTip");
            }
        }
        #endregion

        #region Public Methods
        [InternalUseOnly]
        public void LoadState(string xml)
        {
            Autodesk.Private.Windows.XmlFiler filer = new Autodesk.Private.Windows.XmlFiler();
            filer.Load(xml);

            if (!filer.MoveToNode("ApplicationMenu", null))
            {
                Debug.WriteLine("Undefined node \"ApplicationMenu\" at " + xml.ToString());
                return;
            }

            object enumValue = null;

            if (filer.ReadEnum("DocumentListType", typeof(DocumentListType), ref enumValue))
                this.DocumentListType = (DocumentListType)enumValue;

            if (filer.ReadEnum("DocumentView", typeof(DocumentView), ref enumValue))
                this.DocumentView = (DocumentView)enumValue;

            if (filer.ReadEnum("DocumentGroupBy", typeof(DocumentGroupBy), ref enumValue))
                this.DocumentGroupBy = (DocumentGroupBy)enumValue;

            if (this.MenuContent != null)
            {
                // Fill out the pinned state to recent documents
                if (filer.MoveToNode("RecentDocuments", null))
                {
                    bool pinnedState = false;
                    foreach (DocumentItem doc in this.MenuContent.RecentDocuments)
                    {
                        filer.PushCurrentNode();
                        if (filer.MoveToNode("RecentDocument", doc.FullName))
                        {
                            pinnedState = false;
                            if (filer.ReadBoolean("IsPinned", ref pinnedState))
                            {
                                doc.IsPinned = pinnedState;
                            }
                        }
                        filer.PopCurrentNode();
                    }
                }
            }
        }

        [InternalUseOnly]
        public string SaveState()
        {
            Autodesk.Private.Windows.XmlFiler filer = new Autodesk.Private.Windows.XmlFiler();
            filer.CreateNode("ApplicationMenu", null);

            filer.WriteEnum("DocumentListType", typeof(DocumentListType), this.DocumentListType);
            filer.WriteEnum("DocumentView", typeof(DocumentView), this.DocumentView);
            filer.WriteEnum("DocumentGroupBy", typeof(DocumentGroupBy), this.DocumentGroupBy);

            if (this.MenuContent != null)
            {
                // Don't save other state info, since other state are saved in
                // shared user settings or settings file and will probably get
                // overwritten by this file.

                // Save the pinned state info of recent documents
                filer.CreateNode("RecentDocuments", null);
                foreach (DocumentItem doc in this.MenuContent.RecentDocuments)
                {
                    if (doc.IsPinned)
                    {
                        filer.PushCurrentNode();
                        filer.CreateNode("RecentDocument", doc.FullName);
                        filer.WriteBoolean("IsPinned", doc.IsPinned);
                        filer.PopCurrentNode();
                    }
                }
            }

            return filer.Save();
        }
        #endregion

        #region Internal Properties
        internal Autodesk.Private.Windows.MenuWindow MenuWindow { get { if (this.mMenuWindow == null) CreateMenuWindow(); return this.mMenuWindow; } }
        internal RibbonCommandItemCollection Buttons { get { if (this.mButtons == null) CreateButtons(); return this.mButtons; } }
        private RibbonCommandItemCollection DocumentButtons { get { if (this.mDocumentButtons == null) CreateButtons(); return this.mDocumentButtons; } }
        #endregion

        #region Private Methods
        private void CreateButtons()
        {
            // Clone the buttons to enable uniqe properties in the same cached static buttons
            // Load Buttons
            this.mButtons = LoadAndCloneCollection("MainButtons");

            // Load Document Buttons
            this.mDocumentButtons = LoadAndCloneCollection("DocumentButtons");

        }

        private RibbonCommandItemCollection LoadAndCloneCollection(string resourceKey)
        {
            Autodesk.Windows.RibbonCommandItemCollection loadedButtons = (RibbonCommandItemCollection)ComponentManager.GetGenericResourceStrict(resourceKey);
            RibbonCommandItemCollection clonedButtons = new RibbonCommandItemCollection();
            foreach (RibbonCommandItem button in loadedButtons)
            {
                RibbonCommandItem newButton = (RibbonCommandItem)button.Clone();
                clonedButtons.Add(newButton);
            }
            return clonedButtons;
        }

        private void CreateMenuWindow()
        {
            // Ensure the static property IsItemKeyTipActiveProperty is initialized since this static property is used in the codepath on mouse based key tip dismissal.
            var unused = Autodesk.Private.Windows.RibbonItemStyle.IsItemKeyTipActiveProperty;

            this.mMenuWindow = new Autodesk.Private.Windows.MenuWindow();
            this.mMenuWindow.Content = new Autodesk.Private.Windows.MenuControl(this);
            this.mMenuWindow.Closed += new System.EventHandler(MenuWindow_Closed);

            // Create the Window Interop and make the application window the owner of this window
            System.Windows.Interop.WindowInteropHelper interop = new System.Windows.Interop.WindowInteropHelper(this.mMenuWindow);
            interop.Owner = ComponentManager.ApplicationWindow;
        }

        private void MenuWindow_Closed(object sender, System.EventArgs e)
        {
            if (this.mMenuWindow == null) return;

            this.mMenuWindow.Content = null;
            this.mMenuWindow = null;
        }

        private void NotifyPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Protected Event Handling
        [PrivateUseOnly]
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Internal Fields
        private bool mbIsDocumentViewButtonVisible = true;
        private bool mbIsDocumentGroupByButtonVisible = true;
        private string msKeyTip = "F";
        #endregion

        #region Private Fields
        private Autodesk.Private.Windows.MenuWindow mMenuWindow = null;
        private MenuContent mMenuContent;
        private DocumentListType mnDocumentList = Autodesk.Windows.DocumentListType.RecentDocuments;
        private DocumentView mnDocumentView = Autodesk.Windows.DocumentView.Icons;
        private DocumentGroupBy mnDocumentGroupBy = Autodesk.Windows.DocumentGroupBy.Ordered;
        private bool mbIsSearchEnabled = false;
        private System.Windows.Input.ICommand mCommandHandler;
        private System.Windows.DataTemplate mSearchResultItemTemplate;
        private Collection<Autodesk.Internal.Windows.ISearchable> mSearchableContents;
        private RibbonCommandItemCollection mButtons;
        private RibbonCommandItemCollection mDocumentButtons;
        private bool? mbPendingIsOpen = null;
        #endregion
    }
}
