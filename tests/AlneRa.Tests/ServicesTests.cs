using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Internal.InfoCenter;
using Autodesk.Private.InfoCenter;
using Xunit;

namespace AlneRa.Tests
{
    // The InfoCenter's online services (search, feeds, subscription center, expiry notice), each through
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

        static string Str(string name)
        {
            return (string)Internals.Call(Internals.Type("Autodesk.InfoCenter.LocalResources"), "GetString", name);
        }

        static void Set(object target, string field, object value)
        {
            (target as Type ?? target.GetType()).GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).SetValue(target is Type ? null : target, value);
        }

        // A host's client info (line code, version, release, language, serial number, UPI folder), and the UPI reader
        // already failed once: it keeps its own error text, as after a failed Upi.dll load (whose log entry needs WPF).
        static string ClientInfo(string serial = "123-45678901")
        {
            Type helper = Internals.Type("Autodesk.Private.InfoCenter.UpiAndSerialNumHelper");
            Set(helper, "mCacheUpiValueXml", Internals.Get(helper, "mUpiErrorString"));
            return "ACD|R1|Release|en-US|" + serial + "|" + Feeds;
        }

        // Under Mono, PaletteMgr (WPF fields) cannot load, and the log (InfoLog) reaches it. The sources' threads (init,
        // async completion, PollWorker) start with PaletteMgr.SetThreadCulture, so WebSearchSource's init thread ends
        // there, and every error path writes to the log; so the tests drive the methods below them on the test
        // thread, each with the URL the code takes from its setting, on paths that write no log line.

        // The words go out in the source's request, the service searches its content, and the matches come back
        // as web links of the online group, with the service's category and the icon of their content type. The client
        // info has no serial number, as the example host's, so its unreadable UPI does not stop the search.
        [Fact]
        public void OnlineSearchTurnsMatchesIntoResultItems()
        {
            ICommunicationCenterConnector conn = new Connector { SearchUrl = Stub.SearchUrl, ClientInfo = ClientInfo("") };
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

        // Error paths: a request that carries the user's identity without a readable UPI gets error 101 and one
        // "unavailable" line. A service that cannot be reached fails the call; the source then holds the Error status
        // (set by SearchRequestCompleted, as Disabled is by InitSearchService for IC_DISABLE_ONLINESEARCH=1, both past
        // SetThreadCulture, so set here) and answers a query with one error line while no service was set up; once
        // InitSearchService has set one up, the next query after a failed request is sent again.
        [Fact]
        public void OnlineSearchErrorsGiveOneErrorLine()
        {
            ICommunicationCenterConnector conn = new Connector { SearchUrl = Stub.SearchUrl, ClientInfo = ClientInfo() };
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

            Set(source, "mSearchService", Internals.New("Autodesk.Private.WebSearchService.SearchService", conn.SearchServiceUrl));
            Set(source, "mSearchRequestCallback", new AsyncCallback(r => { }));
            Set(source, "mStatus", Enum.Parse(source.GetType().GetField("mStatus", BindingFlags.NonPublic | BindingFlags.Instance).FieldType, "Error"));
            Assert.Empty(source.ExecuteQuery());
        }

        static string Feed(params Tuple<string, DateTime>[] items)
        {
            return "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>Office news</title><description>What is new</description>"
                + string.Concat(items.Select(i => "<item><title>" + i.Item1 + "</title><description>About " + i.Item1 + "</description><link>https://news.example/"
                    + i.Item1.Length + "</link><pubDate>" + i.Item2.ToUniversalTime().ToString("r") + "</pubDate></item>"))
                + "</channel></rss>";
        }

        // A poll (what PollWorker runs once the connection check has passed) reads the served feed and announces the
        // items published since the source last looked (the age filter is CommCenterFilterDropsOldResults). Not here: a
        // feed that cannot be read, whose path writes to the log and reads the wininet state.
        [Fact]
        public void RssPollAnnouncesNewItems()
        {
            DateTime now = DateTime.Now;
            File.WriteAllText(Path.Combine(Feeds, "poll.xml"), Feed(Tuple.Create("Plotter moved", now.AddHours(1)),
                Tuple.Create("Layer guide", now.AddDays(-2)), Tuple.Create("Old notice", now.AddDays(-30))));
            SourceBase source = New("RssSource", "Office news", Stub.FeedUrl("poll.xml"));
            var announced = new List<string>();
            source.NewItemEvent += (s, e) => announced.Add(e.NewItem.Title);
            source.PollNow();
            Assert.Equal(new[] { "Plotter moved" }, announced);
            Assert.Equal(new[] { "Plotter moved", "Layer guide", "Old notice" }, source.Results.Select(r => r.Title));
            Assert.All(source.Results, r => Assert.Equal("Office news", r.Category));
        }

        // The benefits service answers that the user is not on subscription (status 0), so the subscription
        // center asks for no lessons (the service here has two courses to give) and shows no benefit links; status
        // "active" gives the lesson links of every course, the one in progress marked new. The proxy is made from the
        // connector's URL, as InitSubAwareSource does after SetThreadCulture, and the status call is the one that
        // method makes.
        [Fact]
        public void SubscriptionCenterShowsNoBenefitsWhenNotOnSubscription()
        {
            ICommunicationCenterConnector conn = new Connector { SubAwareUrl = Stub.SubAwareUrl, ClientInfo = ClientInfo() };
            SourceBase source = New("SubAwareSource", conn);
            Set(source, "ws", Internals.New("Autodesk.Private.SubAwareService.webservices", conn.SubAwareServiceUrl));
            string code = "0";
            Stub.SubAware = (op, request) => op == "getSubAwareStatus"
                ? "<SubAwareStatusResponse><Status><Code>" + code + "</Code></Status></SubAwareStatusResponse>"
                : "<SubAwareElearningCoursesResponse><Status><Code>2</Code></Status><Courses><COURSE><NAME>Layers</NAME><ID>c1</ID>"
                  + "<MODULE><NAME>Layer basics</NAME><ID>m1</ID><PROGRESS>40</PROGRESS></MODULE></COURSE><COURSE><NAME>Sheets</NAME><ID>c2</ID>"
                  + "<MODULE><NAME>Sheet sets</NAME><ID>m2</ID><PROGRESS>0</PROGRESS></MODULE></COURSE></Courses></SubAwareElearningCoursesResponse>";
            try
            {
                Internals.Call(source, "GetSubAwareStatus");
                Assert.Equal(SubAwareStatus.Disabled, Internals.Get(source, "mSubAwareStatus"));
                Assert.Null(source.ExecuteQuery());

                code = "2";
                Internals.Call(source, "GetSubAwareStatus");
                Assert.Equal(SubAwareStatus.Active, Internals.Get(source, "mSubAwareStatus"));
                List<ResultItem> lessons = source.ExecuteQuery().ToList();
                Assert.Equal(new[] { "Layer basics", "Sheet sets" }, lessons.Select(r => r.Title));
                Assert.Equal(new[] { "Layers", "Sheets" }, lessons.Select(r => r.Category));
                Assert.Equal(new[] { true, false }, lessons.Select(r => r.IsNew));
            }
            finally
            {
                Stub.SubAware = null;
            }
        }

        // The end-date service answers that the user is not on subscription: no notice is due. A test's answer
        // with a notice follows the display rules: a new message type shows and restarts the count, the same type
        // shows until the count reaches the service's number of displays. SubStatusSource's poll handler needs
        // PaletteMgr (WPF), so this runs the proxy with the URL and request the poll sends, then the source's rule.
        [Fact]
        public void ExpiryNoticeOnlyWhenTheServiceAsksForIt()
        {
            SourceBase source = New("SubStatusSource", (ICommunicationCenterConnector)new Connector());
            Func<object, string, int, bool[]> decide = (answer, last, count) => (bool[])Internals.Call(source, "GetDisplayCondition", answer, last, count);
            object response = Ask();
            Assert.False((bool)Internals.Get(response, "userOnSubscription"));
            Assert.Equal(new[] { false, false }, decide(response, null, 0));

            Stub.SubStatus = request => "<notificationEnabled>true</notificationEnabled><messageType>expiring</messageType>"
                + "<message>Your subscription ends soon</message><url>https://store.example/renew</url><displayTimes>2</displayTimes>";
            try
            {
                response = Ask();
                Assert.Equal(new[] { true, true }, decide(response, null, 0));
                Assert.Equal(new[] { true, false }, decide(response, "expiring", 1));
                Assert.Equal(new[] { false, false }, decide(response, "expiring", 2));
                Assert.Equal(new[] { true, true }, decide(response, "renewed", 5));
            }
            finally
            {
                Stub.SubStatus = null;
            }
        }

        static object Ask()
        {
            const string ns = "Autodesk.Private.SubStatusService.";
            object query = Internals.New(ns + "getsubscriptionenddate"), requestor = Internals.New(ns + "subscriptionRequest");
            query.GetType().GetProperty("requestor").SetValue(query, requestor);
            requestor.GetType().GetProperty("language").SetValue(requestor, "en-US");
            object answer = Internals.Call(Internals.New(ns + "subscriptionservice", Stub.SubStatusUrl), "getsubscriptionenddate", query);
            return Internals.Get(answer, "subscriptionresponse");
        }
    }
}
