/*
 * Checks the compiled WPF resources without loading WPF. ReadComponentResources turns the
 * AlneRa.g.resources stream into a map from entry name to raw bytes. Missing searches one entry's
 * bytes for each expected name and yields those it cannot find. The single test asserts that every
 * loaded URI is an entry, and that Missing returns nothing for the two dictionaries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using Xunit;

namespace AlneRa.Tests
{
    // The XAML the code loads by pack URI is compiled into AlneRa.g.resources as BAML, which Mono can
    // read as bytes without WPF. A key or part name is in the BAML as a length-prefixed UTF-8 string.
    public class ResourcesTests
    {
        /// <summary>
        /// GetResourceData hands back the stored bytes without deserializing them, so no WPF type
        /// is ever loaded; the reported type name is ignored.
        /// </summary>
        static Dictionary<string, byte[]> ReadComponentResources()
        {
            var entries = new Dictionary<string, byte[]>();
            // If the resource name were absent the stream would be null and the ResourceReader
            // constructor would throw ArgumentNullException.
            using (Stream s = Internals.Library.GetManifestResourceStream("AlneRa.g.resources"))
            using (var reader = new ResourceReader(s))
            {
                foreach (System.Collections.DictionaryEntry e in reader)
                {
                    reader.GetResourceData((string)e.Key, out string type, out byte[] data);
                    entries[(string)e.Key] = data;
                }
            }
            return entries;
        }

        /// <summary>
        /// Splitting on spaces and line breaks, with empty entries removed, lets the callers pass
        /// indented multi-line verbatim lists.
        /// </summary>
        static IEnumerable<string> Missing(byte[] baml, string names)
        {
            foreach (string name in names.Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                byte[] text = Encoding.UTF8.GetBytes(name);
                // The pattern is a single length byte followed by the UTF-8 text, so "Dark"
                // becomes 5 bytes: 4, then D a r k. That leading byte stops "Dark" from matching
                // inside "InfoCenterToolBar_Dark", where the byte before it is '_' rather than 4.
                byte[] pattern = new[] { (byte)text.Length }.Concat(text).ToArray();
                // Brute-force scan over every start offset. If the pattern were longer than the
                // BAML, the range count would be negative and Enumerable.Range would throw
                // ArgumentOutOfRangeException.
                bool found = Enumerable.Range(0, baml.Length - pattern.Length + 1)
                    .Any(i => Enumerable.Range(0, pattern.Length).All(j => baml[i + j] == pattern[j]));
                // Results are yielded lazily, so the search only runs when Assert.Empty enumerates
                // them.
                if (!found)
                    yield return name;
            }
        }

        // Every URI the code loads is in the assembly, and every key read strictly (a throwing lookup,
        // a static initializer or an unboxing cast) and every part a template must hold is defined.
        [Fact]
        public void LoadedDictionariesHoldTheKeysAndPartsTheCodeRequires()
        {
            var res = ReadComponentResources();
            var uris = new[] { "themes/generic.baml", "resources/resource.baml", "themes/tooltip.baml",
                               "resources/defaultmenucontent.baml", "resources/images/missingimage.ico" }
                .Concat("blank close didyoumean help ic_favorites_active ic_favorites_inactive online pin settings unpin"
                    .Split(' ').Select(n => "private/infocenter/images/" + n + ".png"));
            // Each image name becomes a path such as private/infocenter/images/pin.png. The URI is
            // also the assertion message, so a failure names the entry that is missing.
            foreach (string uri in uris)
                Assert.True(res.ContainsKey(uri), uri);

            // Style and template keys, along with the PART_ and other named parts that templates
            // must contain, all expected in the generic theme.
            Assert.Empty(Missing(res["themes/generic.baml"], @"
                RibbonItemStyle ToolBarItemStyle StatusBarItemStyle RibbonTextForeground RibbonDisabledTextForeground
                DisabledImageOpacity MainButtons DocumentButtons DocumentViewItems DocumentGroupByItems
                RibbonPanelFrameButtons ID_ToggleOrientation ID_ReturnToRibbon PART_ApplicationButtonKeyTipPopup
                ToolTipTextBlockStyle MainMenuItemStyle MainMenuSeparatorStyle MenuItemStyle DropDownListItemSeparatorStyle
                RibbonComboItemStyle RibbonListButtonListItemStyleBase RibbonChecklistButtonListItemStyle
                ToolBarHistoryButtonListItemStyle RibbonComboItemTemplate RadioButtonGroupItemTemplate
                ListButtonItemTemplate_ChecklistView ListButtonItemTemplate_ChecklistView_MenuItem
                mMainTabs PART_RibbonTabListPanel PART_RibbonTabListOverflowPanel PART_ToolBarControlPanel
                PART_ToolBarControlOverflowPanel PART_RibbonItemListPanel PART_RibbonItemListOverflowPanel
                PART_TextList PART_TextBoxPopup TextBox2 mSecondLevelMenuPopup mRecentDocumentsButton mOpenDocumentsButton
                mSearchResultsList mFirstLevelMenuList mButtonsList mDocumentList mSearchTextBox PART_PanelTitleBar"));

            // Font, colour, brush, key-tip and delay keys, together with the theme dictionary
            // names, that the code reads from resource.baml.
            Assert.Empty(Missing(res["resources/resource.baml"], @"
                DefaultFontFamily ApplicationFrame_ActiveGradientTopColor ApplicationFrame_ActiveGradientBottomColor
                ApplicationFrame_OuterBorderColor ApplicationFrame_InnerBorderColor ApplicationFrame_InactiveGradientColor
                ApplicationFrame_InactiveBorderColor KeyTipHeight KeyTipFontSize KeyTipMinQATGapFromTopOfTarget
                KeyTipMinQATGapFromLeftOfTarget KeyTipRibbonItemLeftMargin KeyTipPadding KeyTipDisabledOpacity
                KeyTipBackgroundBrush KeyTipBorderBrush KeyTipTextBrush KeyTipTextDisabledBrush
                ExpandMainPanelOnMouseOverDelay PopMainPanelInHidePanelModeDelay QATSeparatorWidth OverflowButtonWidth
                QuickAccessToolBar_DynamicGradientBrush InfoCenterToolBar_DynamicGradientBrush
                ThemeDictionary Dark Light TabThemeDictionary Green ToolBarThemeDictionary Default
                QuickAccessToolBar_DynamicDark QuickAccessToolBar_DynamicLight QuickAccessToolBar_Dark QuickAccessToolBar_HalfDark
                QuickAccessToolBar_Light QuickAccessToolBar_HalfLight InfoCenterToolBar_DynamicDark InfoCenterToolBar_DynamicLight
                InfoCenterToolBar_Dark InfoCenterToolBar_HalfDark InfoCenterToolBar_Light InfoCenterToolBar_HalfLight
                PrimaryStatusBar SecondaryStatusBar"));
        }
    }
}
