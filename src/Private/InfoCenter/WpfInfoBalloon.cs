/*
 * Shows a WinForms notification balloon whose body is WPF content hosted in an ElementHost, either
 * parsed from a XAML string or given as a UIElement. The constructors store the message data,
 * InitializeComponent builds the controls from resources, and Initialize then loads the content
 * and starts collapsed. When the content is a StackPanel, directly or as a ContentSource's
 * content, with more than one child, its last child is the expandable part toggled by the expand
 * button; each toggle re-lays out the panel and calls AutoResizeWindow, with MeasureSize and
 * OnSizeChanged sizing and placing the controls. The "do not show" link records the message id as
 * hidden and closes the balloon, and two balloons are equal when their message ids are.
 */
using System;
using System.IO;
using System.Diagnostics;

using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;

using System.Windows.Forms.Integration;
using System.Web;

using System.ComponentModel;
using System.Windows.Forms;

using Autodesk.Private.Windows;
using Autodesk.Windows;
using Autodesk.Internal.Windows;
using Autodesk.Internal.InfoCenter;
using Autodesk.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    [PrivateUseOnly]
    internal class WpfInfoBalloon : Autodesk.Internal.InfoCenter.InfoBalloonBase
    {
        //Used to double check the "message content" with the messageID
        string mMessageId;
    
        string mAppName;
        string mTitleStr;

        /// <summary>
        /// Non-empty only when built from a XAML string; Initialize uses this to choose between
        /// parsing and the supplied element.
        /// </summary>
        string mXamlFragment = string.Empty;
        /// <summary>
        /// OnClickExpandImage compares the button image to these instances by reference to tell the
        /// state, so the button must always show one of them.
        /// </summary>
        System.Drawing.Image mExpandImage;
        System.Drawing.Image mCollapseImage;
    
        //Layout Constants
        int mMarginTop = 6;
        int mMarginInner = 1;
        int mMarginBottom = 14;
        int mCloseIconSize = 8;
    
        ElementHost mElementHost;
        PictureBox mBubbleImage;
        PictureBox mExpandButton;

        System.Windows.Forms.Label mDonotShowLabel;
        System.Windows.Forms.Label mTitle;
        UIElement mXamlUIElement;

        /// <summary>
        /// Identifies the balloon for the hide setting and for Equals and GetHashCode.
        /// </summary>
        internal string MessageId
        {
            get {return mMessageId;}
        }

        protected int MarginTop
        {
            get {return mMarginTop;}
        }
        protected int MarginInner
        {
            get {return mMarginInner;}
        }
        protected int MarginBottom
        {
            get {return mMarginBottom;}
        }
        protected int CloseIconSize
        {
            get {return mCloseIconSize;}
        }
    
        /// <summary>
        /// Constructor - Create a Balloon - associated with a messageID - containing Xaml.
        /// </summary>
        /// <param name="messageId"></param>
        /// <param name="appName"></param>
        /// <param name="title"></param>
        /// <param name="xamlFragment"></param>
        /// <param name="displayDuration"></param>
        /// <param name="opacity"></param>
        /// <param name="enableFading"></param>
        public WpfInfoBalloon(string messageId, string appName, string title, string xamlFragment, int displayDuration, float opacity, bool enableFading)
               : base(displayDuration, opacity, enableFading)
        {
            mMessageId = messageId;
            mAppName = appName;
            mTitleStr = title;
            mXamlFragment = xamlFragment;

            // InitializeComponent must run first, because Initialize sets fonts, text and images
            // on the controls it creates.
            InitializeComponent();
            Initialize();
        }  
        
        public WpfInfoBalloon(string messageId, string appName, string title, System.Windows.UIElement balloonContent, int displayDuration, float opacity, bool enableFading)
               : base(displayDuration, opacity, enableFading)
        {
            mMessageId = messageId;
            mAppName = appName;
            mTitleStr = title;
            mXamlUIElement = balloonContent;
            // Emptying the fragment makes Initialize use the supplied element instead of parsing.
            mXamlFragment = string.Empty;
            
            InitializeComponent();
            Initialize();
        }
    
        /// <summary>
        /// Windows Form Designer Required Method.
        ///
        /// Constructs the WpfInfoBalloon - any WinForm initialization goes in here.
        /// </summary>
        private void InitializeComponent()
        {
           System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WpfInfoBalloon));
           this.mElementHost = new System.Windows.Forms.Integration.ElementHost();
           this.mBubbleImage = new System.Windows.Forms.PictureBox();
           this.mExpandButton = new System.Windows.Forms.PictureBox();
           this.mDonotShowLabel = new System.Windows.Forms.Label();
           this.mTitle = new System.Windows.Forms.Label();
           ((System.ComponentModel.ISupportInitialize)(this.mBubbleImage)).BeginInit();
           ((System.ComponentModel.ISupportInitialize)(this.mExpandButton)).BeginInit();
           this.SuspendLayout();
           // 
           // mExpandImage
           // 
           mExpandImage = (System.Drawing.Image)(resources.GetObject("ExpandImage"));
           mCollapseImage = (System.Drawing.Image)(resources.GetObject("CollapseImage"));
           // 
           // mElementHost
           // 
           this.mElementHost.BackColorTransparent = true;
           resources.ApplyResources(this.mElementHost, "mElementHost");
           this.mElementHost.Name = "mElementHost";
           this.mElementHost.TabStop = false;
           // 
           // mBubbleImage
           // 
           resources.ApplyResources(this.mBubbleImage, "mBubbleImage");
           this.mBubbleImage.Image = ((System.Drawing.Image)(resources.GetObject("BubbleImage")));
           this.mBubbleImage.Name = "mBubbleImage";
           this.mBubbleImage.TabStop = false;
           // 
           // mExpandButton
           // 
           resources.ApplyResources(this.mExpandButton, "mExpandButton");
           this.mExpandButton.Name = "mExpandButton";
           this.mExpandButton.TabStop = false;
           this.mExpandButton.Click += new System.EventHandler(this.OnClickExpandImage);
           // 
           // mDonotShowLabel
           // 
           resources.ApplyResources(this.mDonotShowLabel, "mDonotShowLabel");
           this.mDonotShowLabel.BackColor = System.Drawing.Color.Transparent;
           this.mDonotShowLabel.Cursor = System.Windows.Forms.Cursors.Hand;
           this.mDonotShowLabel.ForeColor = System.Drawing.Color.Blue;
           this.mDonotShowLabel.Name = "mDonotShowLabel";
           this.mDonotShowLabel.Click += new System.EventHandler(this.OnClickDonotShowMsg);
           // 
           // mTitle
           // 
           resources.ApplyResources(this.mTitle, "mTitle");
           this.mTitle.BackColor = System.Drawing.Color.Transparent;
           this.mTitle.ForeColor = System.Drawing.Color.Black;
           this.mTitle.Name = "mTitle";
           // 
           // WpfInfoBalloon
           // 
           resources.ApplyResources(this, "$this");
           this.Controls.Add(this.mTitle);
           this.Controls.Add(this.mDonotShowLabel);
           this.Controls.Add(this.mExpandButton);
           this.Controls.Add(this.mBubbleImage);
           this.Name = "WpfInfoBalloon";
           ((System.ComponentModel.ISupportInitialize)(this.mBubbleImage)).EndInit();
           ((System.ComponentModel.ISupportInitialize)(this.mExpandButton)).EndInit();
           this.ResumeLayout(false);
           this.PerformLayout();

        }

        private void Initialize()
        {
            //
            // Start the real initialization.
            //
            mTitle.Font = new Font(System.Drawing.SystemFonts.IconTitleFont.Name, System.Drawing.SystemFonts.IconTitleFont.Size, System.Drawing.FontStyle.Bold);
            mDonotShowLabel.Font = new Font(System.Drawing.SystemFonts.MenuFont.Name, System.Drawing.SystemFonts.MenuFont.Size, System.Drawing.FontStyle.Underline);
            
            mTitle.Text = mTitleStr;
            mExpandButton.Image = mExpandImage;

            // A parse failure is logged and leaves the host without a child, so the balloon shows
            // only its title and link.
            if(mXamlFragment != string.Empty)
            {
                try
                {  
                    XmlTextReader xmlReader = new XmlTextReader(new StringReader(mXamlFragment));
                    mXamlUIElement = (UIElement)XamlReader.Load((System.Xml.XmlReader)xmlReader);
                    // A ContentSource whose content is not yet loaded is loaded now, so
                    // CollapseWindow below can find its StackPanel.
                    if (mXamlUIElement is ContentSource)
                    {
                        ContentSource cs = mXamlUIElement as ContentSource;
                        if ( cs.Content == null )
                        {
                            cs.LoadContent();
                        }
                    }
                    
                    mElementHost.Child = mXamlUIElement;
                }
                catch(System.Exception e)
                {
                    InfoLog.AppendMessage(e.ToString());
                    System.Diagnostics.Trace.WriteLine(e.ToString());
                }
            }
            else if (mXamlUIElement != null)
            {
                mElementHost.Child = mXamlUIElement;           
            }
    
            // CollapseWindow then hides the expandable part and resizes, or hides the expand
            // button when there is nothing to expand.
            Controls.Add(mElementHost);
            CollapseWindow();
        }

        /// <summary>
        /// Shows the last (expandable) element of the content panel.
        /// </summary>
        private void ExpandWindow()
        {
            if (mXamlUIElement == null)
            {
                return;
            }
            
            StackPanel stackPanel = null;
            if (mXamlUIElement is ContentSource)
            {
                ContentSource content = mXamlUIElement as ContentSource;
                // Unlike CollapseWindow, expanding loads a ContentSource's content on demand.
                if (content.Content == null)
                {
                    content.LoadContent();
                }

                if (content.Content is StackPanel)
                {
                    stackPanel = (StackPanel)content.Content;
                }
            }
            else if (mXamlUIElement is StackPanel)
            {
                stackPanel = (StackPanel)mXamlUIElement;
            }

            // With zero or one child there is no separate part to show, so the first child always
            // stays visible; with three children, only the child at index 2 is toggled.
            if (stackPanel == null || stackPanel.Children.Count <= 1)
            {
                return;
            }

            UIElement expandableElement = stackPanel.Children[stackPanel.Children.Count - 1];
            if (expandableElement != null)
            {
                expandableElement.Visibility = Visibility.Visible;
            }
            
            // UpdateLayout makes WPF re-measure the panel before AutoResizeWindow, so the new size
            // reflects the changed visibility.
            stackPanel.UpdateLayout();
            AutoResizeWindow();
        }

        /// <summary>
        /// Hides the last (expandable) element of the content panel.
        /// </summary>
        private void CollapseWindow()
        {
            if (mXamlUIElement == null)
            {
                return;
            }

            StackPanel stackPanel = null;
            if (mXamlUIElement is ContentSource)
            {
                ContentSource content = mXamlUIElement as ContentSource;
                if (content.Content is StackPanel)
                {
                    stackPanel = (StackPanel)content.Content;
                }
            }
            else if (mXamlUIElement is StackPanel)
            {
                stackPanel = (StackPanel)mXamlUIElement;
            }
            
            if (stackPanel == null || stackPanel.Children.Count <= 1)
            {
                // With nothing to collapse, the expand button is hidden and AutoResizeWindow is
                // not called.
                mExpandButton.Visible = false;
                return;
            }

            UIElement expandableElement = stackPanel.Children[stackPanel.Children.Count - 1];
            if (expandableElement != null)
            {
                expandableElement.Visibility = Visibility.Collapsed;
            }

            stackPanel.UpdateLayout();
            AutoResizeWindow();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            
            // Content width is the window width minus two inner margins, the bubble icon and the
            // expand button; e.g. 300 wide with a 32-pixel icon and a 16-pixel button gives
            // 300-2-32-16 = 250.
            int mLayoutWidth = Width - 2*MarginInner - mBubbleImage.Width - mExpandButton.Width;
            
            // Notification Symbol     
            mBubbleImage.Location = new System.Drawing.Point(MarginInner, TabRect.Height + MarginTop);

            // Main Title
            mTitle.Location = new System.Drawing.Point(mBubbleImage.Right + MarginInner, mBubbleImage.Top);

            // Content Section
            mElementHost.Location = new System.Drawing.Point(mTitle.Left, mTitle.Bottom + MarginInner);
            // The host gets the height left between the title and the link; its maximum size caps
            // only the width and keeps the existing height limit.
            mElementHost.Size = new System.Drawing.Size(mLayoutWidth, Height - TabRect.Height - MarginTop - MarginBottom - mTitle.Height - mDonotShowLabel.Height - 2*MarginInner);
            mElementHost.MaximumSize = new System.Drawing.Size(mLayoutWidth, mElementHost.MaximumSize.Height);
            
            // The link and the expand button both sit MarginBottom above the bottom edge.
            mDonotShowLabel.Location = new System.Drawing.Point(mElementHost.Left, Height - MarginBottom - mDonotShowLabel.Height);

            mExpandButton.Location = new System.Drawing.Point(Width - MarginInner - mExpandButton.Width, Height - MarginBottom - mExpandButton.Height);
        }
        
        private void OnClickDonotShowMsg(object sender, EventArgs e)
        {        
            // A settings entry is created only the first time this message id is hidden; later
            // clicks reuse the existing entry.
            if(!TaskDialog.HideableDialogSettingsDictionary.ContainsKey(MessageId))
            {
                HideableDialogSettings hideableInfo = new HideableDialogSettings();
                hideableInfo.Id = MessageId;
                hideableInfo.Title = mTitleStr;
                hideableInfo.Category = Autodesk.InfoCenter.LocalResources.GetString("STR_INFOCENTER_DIDYOUKNOW");
                hideableInfo.Application = mAppName;

                TaskDialog.HideableDialogSettingsDictionary.Add(hideableInfo);
            }
            TaskDialog.HideableDialogSettingsDictionary.SetResult(MessageId, 1);
            
            // CloseNow runs before ClosedByUser is raised, so handlers see a balloon that is
            // already closed.
            CloseNow();
            if (ClosedByUser != null)
                ClosedByUser(this);
        }

        private void OnClickExpandImage(object sender, EventArgs e)
        {            
            // Showing the expand image means the balloon is currently collapsed.
            if(mExpandButton.Image == mExpandImage)
            {
                mExpandButton.Image = mCollapseImage;
                ExpandWindow();
            }
            else
            {
                mExpandButton.Image = mExpandImage;
                CollapseWindow();
            }
        }

        protected override System.Drawing.Size MeasureSize()
        {            
            // The available width comes from MaxWidth in the same way OnSizeChanged derives it
            // from Width.
            int mLayoutWidth = MaxWidth - 2*MarginInner - mBubbleImage.Width - mExpandButton.Width;
            // The widest of title, link and host is used, then clipped to the available width.
            int requiredWidth = Math.Max(mTitle.Width, mDonotShowLabel.Width);

            requiredWidth = Math.Max(requiredWidth, mElementHost.Width);

            // Clip:
            if (requiredWidth > mLayoutWidth)
            {
                requiredWidth = mLayoutWidth;                
            }

            // The labels' widths are capped at the chosen width while their height limits stay as
            // they were.
            mTitle.MaximumSize = new System.Drawing.Size(requiredWidth, mTitle.MaximumSize.Height);
            mDonotShowLabel.MaximumSize  = new System.Drawing.Size(requiredWidth, mDonotShowLabel.MaximumSize.Height);
           
            if(mXamlUIElement != null)
            {
                // The WPF content is measured at the chosen width with a large height bound
                // (10000), so DesiredSize gives its natural height.
                mXamlUIElement.Measure(new System.Windows.Size(requiredWidth, 10000));
                
                int newWidth = requiredWidth + MarginInner*2 + mBubbleImage.Width + mExpandButton.Width;
                // e.g. tab 20, margins 6+14+2, title 16, link 14 and content 100 give a height of
                // 172; without content the content term is dropped.
                int newHeight = TabRect.Height + MarginTop + MarginBottom + mTitle.Height + mDonotShowLabel.Height + (int)mXamlUIElement.DesiredSize.Height + 2*MarginInner;
                
                return new System.Drawing.Size(newWidth, newHeight);
            }
            else
            {
                int newWidth = requiredWidth + MarginInner*2 + mBubbleImage.Width + mExpandButton.Width;
                int newHeight = TabRect.Height + MarginTop + MarginBottom + mTitle.Height + mDonotShowLabel.Height + 2*MarginInner;

                return new System.Drawing.Size(newWidth, newHeight);
            }
        }

        public override bool Equals(object obj)
        {
            if(!(obj is WpfInfoBalloon))
            {
                return false;
            }

            WpfInfoBalloon wib = obj as WpfInfoBalloon;
            // Equality depends only on MessageId, matching GetHashCode.
            return MessageId.Equals(wib.MessageId);
        }
      
        public override int GetHashCode()
        {
            // A null id hashes to 0.
            return MessageId == null ? 0 : MessageId.GetHashCode();
        }
    }
}
