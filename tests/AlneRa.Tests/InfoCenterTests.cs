using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Autodesk.Internal.InfoCenter;
using Microsoft.Win32;
using Xunit;

namespace AlneRa.Tests
{
    // InfoCenter jobs that run without WPF (the string tables, icons and form layouts load through the
    // test-only PresentationFramework stand-in in stubs/). Not here: the log and everything that writes to it
    // on its way (local search without its engine, the comm center without its server), because the
    // log finds its folder through PaletteMgr, a WPF class; the settings dialog itself, whose Comm
    // Center, RSS and channel panels carry a WPF tooltip; and the TaskDialog prompts.
    public class InfoCenterTests
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "alnera-ic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static string NewKey() => @"Software\AlneRaTests\" + Guid.NewGuid().ToString("N");

        // A starred result is stored in the registry and found again, by value, after a reload.
        [Fact]
        public void FavoriteIsStoredAndLoaded()
        {
            string root = NewKey();
            var item = new ResultItem { Title = "Layers", Group = "Help", Category = "Guide", Uri = new Uri("http://example.com/layers.htm"), Timestamp = new DateTime(2020, 5, 1) };
            object favorites = Internals.New("Autodesk.Private.InfoCenter.FavoritesSource", root);
            Internals.Call(favorites, "AddFavoriteItem", item);
            Internals.Call(favorites, "StoreFavorites");

            object reloaded = Internals.New("Autodesk.Private.InfoCenter.FavoritesSource", root);
            var results = (IEnumerable<ResultItem>)Internals.Get(reloaded, "mResults");
            ResultItem loaded = results.Single();
            Assert.Equal(item, loaded);
            Assert.Equal(item.Timestamp, loaded.Timestamp);
            Assert.True(loaded.IsFavorite);

            var search = Internals.New("Autodesk.Private.InfoCenter.ResultItemCollection", "Help", "Guide");
            var fresh = new ResultItem { Title = "Layers", Group = "Help", Category = "Guide", Uri = new Uri("http://example.com/layers.htm") };
            Internals.Call(search, "Add", fresh);
            Internals.Type("Autodesk.Private.InfoCenter.FavoritesSource").GetMethod("CheckFavorites", Any).Invoke(reloaded, new[] { search });
            Assert.True(fresh.IsFavorite);
        }

        // Settings are saved under the profile key and the search locations in infocenter.xml,
        // and read back by a new configuration; the CAD manager's machine-wide channel overrides
        // what the user entered.
        [Fact]
        public void SettingsAreSavedAndCadManagerLocksTheChannel()
        {
            string product = NewKey(), userData = NewDir();
            string profile = product + @"\Profile";
            using (RegistryKey cad = Registry.LocalMachine.CreateSubKey(product + @"\CadManagerControl\InfoCenter"))
            {
                cad.SetValue("CadMgrLocation", "http://cad.example/feed.xml");
                cad.SetValue("CadMgrDisplayName", "Office news");
            }
            var config = new Configuration(profile, userData);
            config.LoadFromRegistry();
            var locations = (ConfigurationUnitCollection)Internals.Get(Internals.Get(config, "mSearchConfiguration"), "SearchResultUnitCollection");
            locations.Add(new ConfigurationUnit("guide.chm", "Network Search Results", "guide.chm", "", "", 5, true));
            object commCenter = Internals.Get(config, "mCommCenterConfiguration");
            commCenter.GetType().GetProperty("OldDays").SetValue(commCenter, 30);
            commCenter.GetType().GetProperty("CadMgrDisplayName").SetValue(commCenter, "Mine");
            config.SaveToRegistry();

            var again = new Configuration(profile, userData);
            again.LoadFromRegistry();
            var readLocations = (ConfigurationUnitCollection)Internals.Get(Internals.Get(again, "mSearchConfiguration"), "SearchResultUnitCollection");
            Assert.Equal("Network Search Results", readLocations["guide.chm"].Group);
            object read = Internals.Get(again, "mCommCenterConfiguration");
            Assert.Equal(30, Internals.Get(read, "OldDays"));
            Assert.Equal("Office news", Internals.Get(read, "CadMgrDisplayName"));
            Assert.Equal("http://cad.example/feed.xml", Internals.Get(read, "CadMgrLocation"));
        }

        // The country table maps every localized name to its ISO code, both ways unique.
        [Fact]
        public void CountryHashMapsNamesToCodes()
        {
            var countries = (Dictionary<string, string>)Internals.Get(Internals.Type("Autodesk.InfoCenter.CountryHash"), "Countries");
            Assert.Equal(232, countries.Count);
            Assert.Equal("DE", countries["Germany"]);
            Assert.Equal(countries.Count, countries.Values.Distinct().Count());
        }

        // The comm-center filter drops results older than the set number of days, keeps undated and
        // error items, and puts a "no new content" line in a category left empty.
        [Fact]
        public void CommCenterFilterDropsOldResults()
        {
            Type filter = Internals.Type("Autodesk.Internal.InfoCenter.CommCenterResultFilter");
            object all = Internals.New("Autodesk.Private.InfoCenter.ResultItemCollection", "", "");
            var fresh = new ResultItem { Title = "fresh", Group = "G", Category = "A", Timestamp = DateTime.Now.AddDays(-2) };
            var old = new ResultItem { Title = "old", Group = "G", Category = "B", Timestamp = DateTime.Now.AddDays(-20) };
            var undated = new ResultItem { Title = "undated", Group = "G", Category = "A" };
            foreach (var r in new[] { fresh, old, undated }) Internals.Call(all, "Add", r);
            filter.GetField("mFullResults", Any).SetValue(null, all);
            filter.GetField("mOldDays", Any).SetValue(null, 14);
            filter.GetField("mFilt", Any).SetValue(null, true);
            try
            {
                var kept = ((IEnumerable<ResultItem>)Internals.Call(filter, "FilterResults")).ToList();
                Assert.Contains(fresh, kept);
                Assert.Contains(undated, kept);
                Assert.DoesNotContain(old, kept);
                ResultItem none = kept.Single(r => r.Category == "B");
                Assert.Equal(ResultType.Error, none.Type);
                Assert.Equal("There is no new content.", none.Title);
            }
            finally
            {
                filter.GetField("mFilt", Any).SetValue(null, false);
            }

            // Unfiltered, the caller gets its own copy, which a poll refilling the full list leaves alone.
            var unfiltered = (IEnumerable<ResultItem>)Internals.Call(filter, "FilterResults");
            Internals.Call(all, "Clear");
            Assert.Equal(3, unfiltered.Count());

            // The comm-center server's OnState event reaches the manager's OnState handler, not OnDemandState's.
            var sink = Internals.New("Autodesk.Private.WsCommCntrLib._ICommCntrManagerEvents_SinkHelper");
            var raised = new List<string>();
            sink.GetType().GetField("m_OnStateDelegate").SetValue(sink, (Autodesk.Private.WsCommCntrLib._ICommCntrManagerEvents_OnStateEventHandler)(() => raised.Add("OnState")));
            ((Autodesk.Private.WsCommCntrLib._ICommCntrManagerEvents)sink).OnState();
            Assert.Equal(new[] { "OnState" }, raised);
            ((Autodesk.Private.WsCommCntrLib._ICommCntrManagerEvents)sink).OnDemandState();
            Assert.Single(raised);
        }

        // The feed address typed in the add dialog is fetched, validated and taken with its title.
        [Fact]
        public void RssFeedIsValidatedAndAdded()
        {
            const string rss = "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>Office news</title><description>What is new</description>"
                + "<item><title>Plotter moved</title><link>http://example.com/1</link></item></channel></rss>";
            var listener = new HttpListener();
            int port = 18000 + new Random().Next(2000);
            string url = "http://127.0.0.1:" + port + "/feed.xml";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var server = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = listener.GetContext();
                        byte[] body = Encoding.UTF8.GetBytes(rss);
                        ctx.Response.ContentType = "application/rss+xml";
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            server.Start();
            try
            {
                var dlg = (System.Windows.Forms.Form)Internals.New("Autodesk.Private.InfoCenter.AddRSSSubscriptionDlg");
                dlg.Controls.Find("txtRssLocation", true)[0].Text = url;
                Internals.Call(dlg, "btnAdd_Click", null, EventArgs.Empty);
                Assert.Equal(System.Windows.Forms.DialogResult.OK, dlg.DialogResult);
                Assert.Equal("Office news", Internals.Get(dlg, "RSSName"));
                Assert.Equal("What is new", Internals.Get(dlg, "RSSDescription"));
                Assert.Equal(url, Internals.Get(dlg, "RSSLocation"));
            }
            finally
            {
                listener.Stop();
            }
        }

        // Clicking a patch item writes the LiveUpdate pages that send the browser to the item's
        // landing page. The COM server is absent, so the object is made without its constructor, which
        // only connects to it; the browser launch after the pages fails here and its log entry needs
        // WPF, which ends the click with TypeInitializationException under Mono.
        [Fact]
        public void LiveUpdatePageIsWrittenFromTheContent()
        {
            string dir = NewDir();
            Type type = Internals.Type("Autodesk.Private.InfoCenter.CommunicationCenter");
            object cc = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
            type.GetField("mProductProfile", Any).SetValue(cc, new ProductProfile { ProductPath = dir, UserDataFilePath = dir });
            var patch = new ResultItem { Title = "Update 2", Uri = new Uri("http://updates.example/landing?id=7&lang=en") };
            try { Internals.Call(cc, "ClickLiveUpdate", patch, new ResultClickEventArgs()); }
            catch (TypeInitializationException) { }

            // The pages go to the per-user application data folder, named as the code names them.
            string folder = System.Windows.Forms.Application.LocalUserAppDataPath + @"\";
            string page = File.ReadAllText(folder + "LiveUpdate.htm", Encoding.Unicode);
            Assert.Contains("parent.WSLiveUpdate.location = 'http://updates.example/landing?id=7&lang=en';", page);
            Assert.Contains(System.Text.RegularExpressions.Regex.Escape(Path.Combine(dir, @"WebServices\WSLiveUpdate.xsl")), page);
            Assert.Contains("src = 'LiveUpdate.htm'", File.ReadAllText(folder + "LiveUpdateFrame.htm", Encoding.Unicode));
        }

        // The balloon panel shows the configuration, and what the user changes there is saved with
        // it and read back by a new configuration.
        [Fact]
        public void SettingsChangedInPanelAreSavedAndReadBack()
        {
            string profile = NewKey() + @"\Profile";
            var config = new Configuration(profile, NewDir());
            config.LoadFromRegistry();
            object balloons = Internals.Get(config, "mBalloonConfiguration");
            var panel = (System.Windows.Forms.Control)Internals.New("Autodesk.Private.InfoCenter.BalloonPanel", balloons);
            var rss = (System.Windows.Forms.CheckBox)panel.Controls.Find("mRSSFeedsCheckBox", true)[0];
            var seconds = panel.Controls.Find("mBalloonSecondsTextBox", true)[0];
            Assert.True(rss.Checked);
            Assert.Equal(Internals.Get(balloons, "DisplaySecond").ToString(), seconds.Text);

            rss.Checked = false;
            seconds.Text = "9";
            Internals.Call(panel, "SaveToConfiguration");
            config.SaveToRegistry();
            Assert.True((bool)Internals.Get(panel, "IsNeedToUpdatePalette"));

            var again = new Configuration(profile, NewDir());
            again.LoadFromRegistry();
            object read = Internals.Get(again, "mBalloonConfiguration");
            Assert.False((bool)Internals.Get(read, "IsBalloonForRSSFeeds"));
            Assert.Equal(9, Internals.Get(read, "DisplaySecond"));
        }

        // An existing help file typed in the add dialog is taken as the new search location.
        [Fact]
        public void SearchLocationIsAdded()
        {
            string file = Path.Combine(NewDir(), "guide.chm");
            File.WriteAllText(file, "help");
            var dlg = (System.Windows.Forms.Form)Internals.New("Autodesk.Private.InfoCenter.AddSearchLocationDlg");
            dlg.Controls.Find("txtLocation", true)[0].Text = file;
            Internals.Call(dlg, "btnAdd_Click", null, EventArgs.Empty);
            Assert.Equal(System.Windows.Forms.DialogResult.Yes, dlg.DialogResult);
            Assert.Equal(new[] { file }, Internals.Get(dlg, "LocationNames"));
        }

        // A new-item balloon hangs its tab over the comm-center button of the toolbar it shares a
        // right edge with; a click on its text hands the item to its ResultClicked subscribers;
        // clicking its close glyph hides it and tells the balloon manager.
        [Fact]
        public void NewItemBalloonPointsAtTheButtonOpensAndClosesOnClick()
        {
            var item = new ResultItem { Title = "Plotter moved", Group = "Office news", Uri = new Uri("http://example.com/1") };
            object opened = null;
            item.ResultClicked += (s, e) => opened = s;
            var balloon = (System.Windows.Forms.Form)Internals.New("Autodesk.Internal.InfoCenter.InfoBalloon", item, 0, 0, 5, 0.9f);
            Internals.Call(balloon, "ReSetAttribute", 500, 420, 24, 26);
            var tab = (Rectangle)Internals.Get(balloon, "TabRect");
            Assert.Equal(new Rectangle(420 - (500 - balloon.Width), 0, 24, 26), tab);
            Assert.InRange(balloon.Width, 1, (int)Internals.Get(balloon.GetType().BaseType, "MaxWidth"));
            var text = (Rectangle)Internals.Call(balloon, "GetContentRect");
            Internals.Call(balloon, "OnMouseClick", new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, text.X + 1, text.Y + 1, 0));
            Assert.Same(item, opened);

            object closedBy = null;
            Type handler = Internals.Type("Autodesk.Internal.InfoCenter.BalloonClickedCloseEventHandler");
            Action<object> onClose = b => closedBy = b;
            balloon.GetType().GetField("ClosedByUser", Any).SetValue(balloon, Delegate.CreateDelegate(handler, onClose.Target, onClose.Method));
            var close = (Rectangle)Internals.Call(balloon, "GetCloseIconRect");
            Internals.Call(balloon, "OnMouseClick", new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, close.X + 2, close.Y + 2, 0));
            Assert.Same(balloon, closedBy);
            Assert.False(balloon.Visible);
        }
    }
}
