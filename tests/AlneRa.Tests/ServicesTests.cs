using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.Internal.InfoCenter;
using Autodesk.Private.InfoCenter;
using Xunit;

namespace AlneRa.Tests
{
    // The InfoCenter's online services (I3 search, I9 feeds, I10 subscription center, I11 expiry notice), each through
    // its source class against the local stand-in server (stubs/InfoCenterServices), started here in the test process.
    [Collection("InfoCenter")]
    public class ServicesTests
    {
        static readonly string Feeds = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "alnera-feeds-" + Guid.NewGuid().ToString("N"))).FullName;
        static readonly InfoCenterServices.Server Stub = new InfoCenterServices.Server(0, Feeds);

        // The host's connector: the service URLs the code reads come from here.
        class Connector : ICommunicationCenterConnector
        {
            public string Root = @"Software\AlneRaTests\" + Guid.NewGuid().ToString("N"), ClientInfo = "DISABLED", SubAwareUrl, SearchUrl;
            public CultureInfo CurrentUICulture() { return CultureInfo.GetCultureInfo("en-US"); }
            public ProductProfile GetProductProfile() { return new ProductProfile(); }
            public event EventHandler<EventArgs> CurrentProfileChanged { add { } remove { } }
            public void LaunchSubAwareModule(short resReqId, string courseId, string moduleId) { }
            public string ProductRootKey { get { return Root; } }
            public string CurrentProfileKey { get { return Root; } }
            public string SubAwareClientInfo { get { return ClientInfo; } }
            public string SubAwareServiceUrl { get { return SubAwareUrl; } }
            public string SearchServiceUrl { get { return SearchUrl; } }
        }

        static SourceBase New(string source, params object[] args)
        {
            return (SourceBase)Internals.New("Autodesk.Private.InfoCenter." + source, args);
        }

        static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
            Assert.True(condition());
        }

        // I3: the search words go to the service, which searches its content; the matches come back as web links in
        // the online group, with the service's category and the icon of their content type.
        [Fact]
        public void OnlineSearchTurnsMatchesIntoResultItems()
        {
            ICommunicationCenterConnector conn = new Connector { SearchUrl = Stub.SearchUrl };
            SourceBase source = New("WebSearchSource", conn, false);
            WaitFor(() => Internals.Get(source, "mStatus").ToString() == "Active");
            var done = new ManualResetEventSlim();
            source.NewItemEvent += (s, e) => done.Set();
            source.QueryString = "layer";
            source.ExecuteQuery();
            Assert.True(done.Wait(10000));
            List<ResultItem> items = source.Results.ToList();
            Assert.Equal(new[] { "Layer states are lost after saving the drawing", "Working with layers" }, items.Select(r => r.Title));
            Assert.All(items, r => Assert.Equal(source.Results.Group, r.Group));
            Assert.Equal(new[] { "Support Solutions", "Tutorials" }, items.Select(r => r.Category));
            Assert.Equal(new[] { "ProductSupportSolutions", "Learning" }, items.Select(r => r.CustomIconName));
            Assert.Equal("https://help.example/learn/layers", items[1].Uri.AbsoluteUri);
            Assert.Equal(new DateTime(2008, 1, 2), items[0].Timestamp);
        }
    }
}
