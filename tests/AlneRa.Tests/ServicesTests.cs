using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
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

        static string Str(string name)
        {
            return (string)Internals.Call(Internals.Type("Autodesk.InfoCenter.LocalResources"), "GetString", name);
        }

        // Under Mono the sources' own threads (init, async completion, PollWorker) stop at their first line,
        // PaletteMgr.SetThreadCulture, because PaletteMgr holds WPF fields; so the tests drive the methods below it
        // on the test thread, each with the URL the code takes from its setting.

        // I3: the words go out in the source's request, the service searches its content, and the matches come back
        // as web links of the online group, with the service's category and the icon of their content type.
        [Fact]
        public void OnlineSearchTurnsMatchesIntoResultItems()
        {
            ICommunicationCenterConnector conn = new Connector { SearchUrl = Stub.SearchUrl };
            SourceBase source = New("WebSearchSource", conn, false);
            source.QueryString = "layer";
            Search(source, conn.SearchServiceUrl);
            List<ResultItem> items = source.Results.ToList();
            Assert.Equal(new[] { "Layer states are lost after saving the drawing", "Working with layers" }, items.Select(r => r.Title));
            Assert.All(items, r => Assert.Equal(Str("STR_JALRANIX_ONLINE"), r.Group));
            Assert.Equal(new[] { "Support Solutions", "Tutorials" }, items.Select(r => r.Category));
            Assert.Equal(new[] { "ProductSupportSolutions", "Learning" }, items.Select(r => r.CustomIconName));
            Assert.Equal("https://help.example/learn/layers", items[1].Uri.AbsoluteUri);
            Assert.Equal(new DateTime(2008, 1, 2), items[0].Timestamp);

            source.QueryString = "layer cube";
            Search(source, conn.SearchServiceUrl);
            Assert.Equal(Str("STR_NO_RESULTS"), source.Results.Single().Title);
        }

        static void Search(SourceBase source, string url)
        {
            object response = Internals.Call(Internals.New("Autodesk.Private.WebSearchService.SearchService", url), "searchContent", Internals.Call(source, "CreateSearchRequest"));
            source.Results.Clear();
            Internals.Call(source, "ParseSearchResponse", Internals.Get(response, "SearchResponse"));
        }

        // I3 error paths: a request that carries the user's identity without a readable UPI gets error 101 and one
        // "unavailable" line; a service that cannot be reached fails the call, and the source then answers every
        // query with one error line, as it does when online search is turned off.
        [Fact]
        public void OnlineSearchErrorsGiveOneErrorLine()
        {
            ICommunicationCenterConnector conn = new Connector { SearchUrl = Stub.SearchUrl, ClientInfo = "ACD|R1|Release|en-US|123-45678901|" + Feeds };
            SourceBase source = New("WebSearchSource", conn, false);
            source.QueryString = "layer";
            Search(source, conn.SearchServiceUrl);
            ResultItem error = source.Results.Single();
            Assert.Equal(ResultType.Error, error.Type);
            Assert.Equal(Str("STR_JALRANIX_ONLINE_UNAVAILABLE"), error.Title);

            Assert.ThrowsAny<System.Net.WebException>(() => Search(source, "http://127.0.0.1:1/search"));
            foreach (var status in new[] { "Error", "Disabled" })
            {
                FieldInfo field = source.GetType().GetField("mStatus", BindingFlags.NonPublic | BindingFlags.Instance);
                field.SetValue(source, Enum.Parse(field.FieldType, status));
                error = source.ExecuteQuery().Single();
                Assert.Equal(ResultType.Error, error.Type);
                Assert.Equal(Str(status == "Error" ? "STR_JALRANIX_ONLINE_ERROR" : "STR_JALRANIX_ONLINE_DISABLED"), error.Title);
            }
        }
    }
}
