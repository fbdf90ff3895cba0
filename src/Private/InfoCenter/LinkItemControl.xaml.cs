/*
 * Displays one result link in a palette list: a label from a LinkItemNode's title, a
 * type-dependent icon, a tooltip and a favorite star. The constructor only loads the three star
 * images; setting LinkItem refreshes the star, and setLabel fills the label and icon. Mouse and
 * key handlers forward clicks to the node's ResultItem, turn a bold new item plain once opened,
 * and pass favorite clicks to the owning InfoPalette. Error items ignore clicks, and neither Error
 * nor Unknown items show the hover star.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using Autodesk.Internal.InfoCenter;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media.Imaging;


namespace Autodesk.Private.InfoCenter
{
    [Autodesk.Windows.PrivateUseOnly]
    public partial class LinkItemControl : UserControl
    {
        #region Private Member
        /// <summary>
        /// Stays null until LinkItem is set; apart from ResultItem, the members that read it
        /// dereference it without a check, so they expect a node to be assigned.
        /// </summary>
        private LinkItemNode mLinkItem = null;
        /// <summary>
        /// BlankFav can replace this image, and the leave handlers and SwitchFavorite read it
        /// through the property, so a replacement takes effect.
        /// </summary>
        BitmapImage mBlankFav;
        BitmapImage mActiveFav;
        BitmapImage mInactiveFav;
        /// <summary>
        /// The owning palette; it supplies PaletteType and handles favorite clicks through
        /// FavoriteIconCllicked.
        /// </summary>
        public InfoPalette mPalette;
        #endregion

        #region Public Method
        // The linkItem object that the usercontrol uses to get data.
        internal LinkItemNode LinkItem
        {
            get { return mLinkItem; }
            // The star is refreshed at once from the new node's IsFavorite, so a null value throws
            // inside SwitchFavorite.
            set { mLinkItem = value; SwitchFavorite(); }
        }
        
        // returns the result item of the link item
        public ResultItem ResultItem
        {
            get 
            {
                if (mLinkItem != null)
                    return mLinkItem.ResultItem;
                return null;
            }
        }

        // blank favorite icon
        public BitmapImage BlankFav
        {
            get{return mBlankFav;}
            set{mBlankFav= value;}
        }

        #endregion

        // constructor
        public LinkItemControl(InfoPalette pal)
        {
            mPalette = pal;
            // Named elements such as Text and the XAML resources exist only after this call, so
            // the lines below must follow it.
            InitializeComponent();

            Text.LineHeight = 15.0;

            // Each cast gives null if the key is missing from this control's resources.
            mBlankFav = (BitmapImage)Resources["Blank"];
            mActiveFav = (BitmapImage)Resources["IC_favorites_active"];
            mInactiveFav = (BitmapImage)Resources["IC_favorites_inactive"];
        }

        #region private functions

        //
        // probably not needed
        //
        private PaletteType PaletteType
        {
            // Without a palette the control is treated as PaletteType.Others.
            get { if (mPalette == null) return PaletteType.Others; return mPalette.Type;}
        }

        /// <summary>
        /// Inlines are appended, not replaced, so a second call repeats the title.
        /// </summary>
        internal void setLabel()
        {
            if (mLinkItem.IsNew)
            {
                // New items stay bold until opened; the click and key handlers then replace the
                // label with a plain run.
                Text.Inlines.Add(new Bold(new Run(mLinkItem.Title)));
            }
            else
            {
                Text.Inlines.Add(new Run(mLinkItem.Title));
            }

            // Only web links get a suffix, and a timestamp takes precedence over download
            // progress.
            if (mLinkItem.Type == ResultType.WebUrl)
            {
                Run run = null;
                if (mLinkItem.TimeStamp != null)
                {
                    run = new Run("  (" + mLinkItem.TimeStamp + ")");
                    // Two points smaller than the inherited size.
                    run.FontSize -= 2;
                }
                else if (mLinkItem.ResultItem is SubAwareResultItem)
                {
                    SubAwareResultItem rit = mLinkItem.ResultItem as SubAwareResultItem;
                    // Progress is shown only when it converts to a value above zero; for example,
                    // 40 gives the suffix "  (40%)", while 0 adds nothing.
                    int prog = System.Convert.ToInt16(rit.Progress);
                    if (prog > 0)
                    {
                        run = new Run(string.Format("  ({0}%)", prog.ToString("D")));
                    }
                }

                if (run != null)
                {
                    Text.Inlines.Add(run);
                }
            }
            ListIcon.Source = GetListIcon();
        }

        private BitmapImage GetListIcon()
        {
            String imageName = null;

            // Render customize icon if user provdies one.            
            if (this.ResultItem.CustomIconName != "")
            {
                // A non-empty custom name overrides the type-based icon and is used directly as a
                // resource key.
                return (BitmapImage)Resources[ResultItem.CustomIconName.ToString()];
            }
            
            // WebUrl maps to "OnLine", ChmFile to "Help", and every other type to "Blank".
            switch(mLinkItem.Type)
            {
                case ResultType.WebUrl:
                    imageName = "OnLine";
                    break;
                case ResultType.ChmFile:
                    imageName = "Help";
                    break;
                default:
                    imageName = "Blank";
                    break;
            }
            return (BitmapImage)Resources[imageName.ToString()];
        }

        private void onMouseEnterFavorites(object sender, MouseEventArgs e)
        {
            // The inactive star is a hover hint only; a favorite keeps its active star, and Error
            // and Unknown items get none.
            if (mLinkItem.IsFavorite || LinkItem.Type == ResultType.Error || LinkItem.Type == ResultType.Unknown)
            {
                return;
            }
            FavIcon.Source = mInactiveFav;
            UpdateLayout();
        }

        //
        // not modify related pline favorites data, should be modified independently.
        //
        private void onMouseLeftUpFavorites(object sender, MouseButtonEventArgs e)
        {
            if (LinkItem.Type == ResultType.Error || LinkItem.Type == ResultType.Unknown)
            {
                e.Handled = true; 
                return;
            }

            // The palette handles the click first, then the row may be removed, and SwitchFavorite
            // runs last so the star reflects IsFavorite after the palette's handler.
            mPalette.FavoriteIconCllicked(this);
            updateFavoritePalette(this);
            SwitchFavorite();
            e.Handled = true;
        }

        private void onKeyUp(object sender, KeyEventArgs e)
        {
            // Enter and Space act like a label click, with Error items ignored.
            if (e.Key == Key.Enter || e.Key == Key.Space)
            {
                if (LinkItem.Type == ResultType.Error)
                {
                    e.Handled = true;
                    return;
                }

                if (mLinkItem.IsNew)
                {
                    // Clearing drops the bold run and any timestamp or progress suffix, leaving
                    // only the plain title.
                    Text.Inlines.Clear();
                    Text.Inlines.Add(new Run(mLinkItem.Title));
                }

                mLinkItem.ResultItem.OnResultClicked(new ResultClickEventArgs());
                e.Handled = true;
            }
        }

        //
        // this function deals with the case: when current palette is favorite list, user want to delete item
        //
        private void updateFavoritePalette(LinkItemControl linkItem)
        {
            // The cast happens before the null check, so the parent must be a StackPanel or null.
            StackPanel parentPanel = (StackPanel)Parent;
            if (Parent != null)
            {
                //
                // only under favorite palette update, for example, ic only have 'delete fav link' button, not this ui.
                //
                if (mPalette.Type == PaletteType.Favorite)
                {
                    // Only the Favorite palette removes the row, since un-favoriting there takes
                    // the item out of that list.
                    parentPanel.Children.Remove(this);

                    if (parentPanel.Children.Count == 0)
                    {
                        Expander exp = (Expander)parentPanel.Parent;
                    }    
                }
                
            }
        }

        private void setToolTip()
        {
            // Help-file items fill the structured tooltip from the keyword, tooltip text and
            // parent node title; other items get a plain wrapped block capped at 300 by 200.
            if (mLinkItem.Type == ResultType.ChmFile)
            {
                Title.Text = mLinkItem.Keyword.ToString();
                Summary.Text = mLinkItem.ToolTip.ToString();
                Location.Text = mLinkItem.ParentNode.Title.ToString();
            }
            else if (!string.IsNullOrEmpty(mLinkItem.ToolTip))
            {
                TextBlock tb = new TextBlock(new Run(mLinkItem.ToolTip));
                tb.TextWrapping = TextWrapping.WrapWithOverflow;
                tb.MaxHeight = 200;
                tb.MaxWidth = 300;

                ToolTp.Content = tb;
            }
            else
                Text.ToolTip = null;
        }

        //
        // bug no.: 207000 302 redirect webpage's hyperlink dropback problem
        // need to create tooltip here, because this event should be called every time, no mater it's first time
        //
        private void mouseEnterLabel(object sender, MouseEventArgs e)
        {
            // Error items get no tooltip and no hover star.
            if (LinkItem.Type == ResultType.Error)
            {
                Text.ToolTip = null;
                e.Handled = true;
                return;
            }

            setToolTip();

            if (mLinkItem.IsFavorite || LinkItem.Type == ResultType.Unknown)
            {                
                return;
            }
            FavIcon.Source = mInactiveFav;
            UpdateLayout();
        }

        private void mouseLeaveLable(object sender, MouseEventArgs e)
        {
            // Leaving restores the blank star unless the item is a favorite, whose active star
            // must stay.
            if (mLinkItem.IsFavorite || LinkItem.Type == ResultType.Error)
            {
                return;
            }
            FavIcon.Source = BlankFav;
            UpdateLayout();
        }

        //
        // we only need handle IC, becuase foe other it is unnecessary. see   CommunityPalette.cs
        // If we only changes the postion, we don't need this.	
        //
        private void onMouseLeaveFavorites(object sender, MouseEventArgs e)
        {
            if (mLinkItem.IsFavorite || LinkItem.Type == ResultType.Error)
            {
                return;
            }
            FavIcon.Source = BlankFav;
            UpdateLayout();
        }

        private void onMouseLeftButtonUpLabel(object sender, MouseButtonEventArgs e)
        {
            if (LinkItem.Type == ResultType.Error)
            {
                e.Handled = true;
                return;
            }

            // Opening a new item removes its bold title and any suffix before the click is raised.
            if (mLinkItem.IsNew)
            { 
                Text.Inlines.Clear();
                Text.Inlines.Add(new Run(mLinkItem.Title));
            }

            mLinkItem.ResultItem.OnResultClicked(new ResultClickEventArgs());
            e.Handled = true;
        }

        //
        // public use function: used to refresh icon display (favorites actvie or not)
        //
        public void SwitchFavorite()
        {
            // Active star for favorites, otherwise the current BlankFav image.
            if (mLinkItem.IsFavorite)
            {
                FavIcon.Source = mActiveFav;
            }
            else
            {
                FavIcon.Source = BlankFav; 
            }
            UpdateLayout();

        }                

        // just to handle even bubble up, now we can select item by clicking control.
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        { 
            e.Handled =true;
        }
        #endregion
    }
}
