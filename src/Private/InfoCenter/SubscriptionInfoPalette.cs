namespace Autodesk.Private.InfoCenter
{
    #region Using directives

    using System;
    using Autodesk.InfoCenter;
    using Autodesk.Internal.InfoCenter;
    using System.Windows;
    using System.Windows.Threading;
    using System.Windows.Documents;
    using System.Windows.Controls;
    

    #endregion

    //
    // subscription center palette
    //
    class SubscriptionInfoPalette : InfoPalette
    {
        int mTopPanelHash = 0;

        #region Constructor

        internal SubscriptionInfoPalette(string name)
            : base(name, PaletteType.SubscriptionCenter)
        {
            PaletteMgr.mManager.SubAwareStatusReady += new EventHandler(OnSubAwareStatusReady);
            this.AddMemberShipServices();  // initial call if state is known
        }

        #endregion

        #region Methods

        private void OnSubAwareStatusReady(object sender, EventArgs e)
        {
            AddMemberDelegate del = new AddMemberDelegate(AddMemberShipServices);
            this.Dispatcher.Invoke(DispatcherPriority.Send, del);
        }

        private void AddMemberShipServices()
        {
            if (PaletteMgr.mManager.SubAwareStatus == SubAwareStatus.Unknown)
            {
                PaletteMgr.SetThreadCulture();

                UIElement topPanel = (UIElement)this.TryFindResource("SubCtrTopPanel");
                if (topPanel == null)  // no member services available
                    return;

                mTopPanelHash = topPanel.GetHashCode();

                //
                // Add membership service link if information is available. Just check for a known localized item.
                //
                mContentStackPanel.Children.Insert(0, topPanel);

            }
        }

        //
        // the hyperlink is defined but they don't work since
        // we just check status and pass search request to search control bar, not handle hyperlink here.
        // but we need to override this method, because the base IC can't deal with resource string properly
        //
        protected override void OnHyperlinkClicked(object sender, RoutedEventArgs e)
        {
            if (!(sender is Hyperlink)) return;
            Hyperlink hyperlink = sender as Hyperlink;

            if (Uri.IsWellFormedUriString(hyperlink.NavigateUri.ToString(), UriKind.Absolute))
            {
                ResultItem resultItem = new Autodesk.Internal.InfoCenter.ResultItem()
                {
                    Group = LocalResources.GetString("STR_SUBCTR_BENEFITS"),
                    Type = ResultType.WebUrl,
                    Title = new TextRange(hyperlink.ContentStart, hyperlink.ContentEnd).Text,
                    Uri = hyperlink.NavigateUri
                };
                resultItem.OnResultClicked(null);
            }
            else
            {
                //
                // Status check
                //
                SubAwareResultItem resultStatusCheck = new SubAwareResultItem();
                resultStatusCheck.Title = LocalResources.GetString("STR_SUBCTR_STATUS_CHECK");
                resultStatusCheck.ResultClicked += new EventHandler<ResultClickEventArgs>(PaletteMgr.mManager.SubAwareSrc.SubAwareResultClicked);
                resultStatusCheck.ResReqId = (int)SubAwareUI.ResRequest.Status;
                resultStatusCheck.OnResultClicked(null);
            }
        }

        /// <summary>
        /// Clears the search result.
        /// </summary>
        public override void Clear()
        {
            if (mContentStackPanel == null || mContentStackPanel.Children == null || mPanelNode == null) return; //IC build 74100 fixing the null reference exception

            //
            // subscriptioncenter palette' tw items' stackpanel is different with others, dealing with separately.
            //
            foreach (UIElement uiElem in mContentStackPanel.Children)
            {
                if (mTopPanelHash == uiElem.GetHashCode())
                    continue;

                if (uiElem is Expander)
                {
                    StackPanel stackPanel = (uiElem as Expander).Content as StackPanel;
                    if (stackPanel != null)
                        stackPanel.Children.Clear();
                }
            }

            // note: 1 is for the header stackpanel, 1 is for the addition in update() method in searchinfo class
            mContentStackPanel.Children.RemoveRange(1, mContentStackPanel.Children.Count - 2);
            mPanelNode.RemoveAllLeafNode();
            mPanelNode.RemoveEmptyCategory();
            mPanelNode.RemoveEmptyGroup();
        }
        #endregion

        // used to callback in separate thread context
        private delegate void AddMemberDelegate();
    }
}
