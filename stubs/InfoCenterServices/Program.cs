/*
 * Local stand-in for the InfoCenter's outside servers, which cannot be had here. It replaces:
 *  - the online search web service (SOAP searchContent): it searches the small content set in content.xml for the
 *    request's words and returns what matches; a request with a serial number whose UPI cannot be read gets error 101;
 *  - the subscription-benefits service (SOAP RPC getSubAwareStatus, getElearningCourses) and
 *  - the subscription end-date service (SOAP getsubscriptionenddate): billing and entitlement services, which answer
 *    that the user is not on subscription (no benefits, no end-date notice); only a test sets the SubAware and
 *    SubStatus hooks to answer otherwise;
 *  - the feed host: GET /feeds/NAME serves the file NAME from the feed folder.
 * Each service reads its request's fields by name and answers in the namespace of its request element, with the fields
 * unqualified, as the proxies' serializers write and read them.
 * Run: mono InfoCenterServices.exe [port [feed folder]]   (port 0 or none: a free port). It binds 127.0.0.1 and
 * prints the service URLs: search, subaware, substatus, feeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace InfoCenterServices
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 0;
            string feeds = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "feeds");
            using (var server = new Server(port, feeds))
            {
                Console.WriteLine("search    " + server.SearchUrl);
                Console.WriteLine("subaware  " + server.SubAwareUrl);
                Console.WriteLine("substatus " + server.SubStatusUrl);
                Console.WriteLine("feeds     " + server.FeedUrl(""));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }

    public sealed class Server : IDisposable
    {
        const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        const string Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        const string Xsd = "http://www.w3.org/2001/XMLSchema";
        static readonly string[] Groups = { "ProductSupportSolutions", "Forums", "DataDownloads", "Blogs", "Learning" };

        readonly HttpListener mListener = new HttpListener();
        readonly XmlElement[] mContent;
        readonly string mFeeds;

        /// <summary>Test hook: (operation, request XML) to reply XML of the subscription-benefits service.</summary>
        public Func<string, string, string> SubAware;
        /// <summary>Test hook: request body element to the fields (XML) of the end-date service's subscriptionresponse.</summary>
        public Func<XmlElement, string> SubStatus;

        public Server(int port, string feedFolder)
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content.xml"));
            mContent = doc.DocumentElement.SelectNodes("entry").Cast<XmlElement>().ToArray();
            mFeeds = feedFolder;
            for (int tries = 0; ; tries++)
            {
                int p = port != 0 ? port : FreePort();
                BaseUrl = "http://127.0.0.1:" + p + "/";
                mListener.Prefixes.Add(BaseUrl);
                try { mListener.Start(); break; }
                catch (HttpListenerException) when (port == 0 && tries < 5) { mListener.Prefixes.Clear(); }
            }
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public string BaseUrl { get; private set; }
        public string SearchUrl { get { return BaseUrl + "search"; } }
        public string SubAwareUrl { get { return BaseUrl + "subaware"; } }
        public string SubStatusUrl { get { return BaseUrl + "substatus"; } }
        public string FeedUrl(string file) { return BaseUrl + "feeds/" + file; }

        public void Dispose() { mListener.Close(); }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        void Listen()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = mListener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                if (ctx.Request.HttpMethod == "GET" && path.StartsWith("/feeds/"))
                    ServeFeed(ctx, Path.Combine(mFeeds, Path.GetFileName(path)));
                else if (ctx.Request.HttpMethod == "POST")
                    Answer(ctx);
                else
                    ctx.Response.StatusCode = 404;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                ctx.Response.StatusCode = 500;
            }
            ctx.Response.Close();
        }

        static void ServeFeed(HttpListenerContext ctx, string file)
        {
            if (!File.Exists(file))
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            byte[] bytes = File.ReadAllBytes(file);
            ctx.Response.ContentType = "application/xml";
            Send(ctx, bytes);
        }

        void Answer(HttpListenerContext ctx)
        {
            var doc = new XmlDocument();
            doc.Load(ctx.Request.InputStream);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("soap", Soap);
            var request = (XmlElement)doc.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
            // Each service answers in the namespace of its request element, as its proxy expects.
            string op = request.LocalName, reply;
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            var body = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(body, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("soap", "Envelope", Soap);
                w.WriteAttributeString("xmlns", "xsi", null, Xsi);
                w.WriteAttributeString("xmlns", "xsd", null, Xsd);
                w.WriteStartElement("soap", "Body", Soap);
                switch (op)
                {
                    case "searchContent":
                        w.WriteStartElement(op + "Response", request.NamespaceURI);
                        w.WriteStartElement("SearchResponse", request.NamespaceURI);
                        Search(w, Field(request, "searchText"), Field(request, "noOfResults"), Field(request, "serialNumber"), Field(request, "upiXML"));
                        w.WriteElementString("subscriptionUser", "", "false");
                        w.WriteEndElement();
                        w.WriteEndElement();
                        break;
                    case "getsubscriptionenddate":
                        // Prefixed, so that the raw fields below stay unqualified.
                        reply = SubStatus == null ? null : SubStatus(request);
                        w.WriteStartElement("s", op + "Response", request.NamespaceURI);
                        w.WriteStartElement("s", "subscriptionresponse", request.NamespaceURI);
                        w.WriteRaw(reply ?? "<notificationEnabled>false</notificationEnabled><displayTimes>0</displayTimes><userOnSubscription>false</userOnSubscription>");
                        w.WriteEndElement();
                        w.WriteEndElement();
                        break;
                    case "getSubAwareStatus":
                    case "getElearningCourses":
                        // RPC/encoded: one string in, one string out, each an XML text.
                        string payload = request.FirstChild == null ? null : request.FirstChild.InnerText;
                        reply = SubAware == null ? null : SubAware(op, payload);
                        w.WriteAttributeString("soap", "encodingStyle", Soap, "http://schemas.xmlsoap.org/soap/encoding/");
                        w.WriteStartElement("tns", op + "Response", request.NamespaceURI);
                        w.WriteStartElement("result");
                        w.WriteAttributeString("type", Xsi, "xsd:string");
                        w.WriteString(reply ?? NotOnSubscription(op));
                        w.WriteEndElement();
                        w.WriteEndElement();
                        break;
                    default:
                        throw new InvalidOperationException("Unknown operation " + op);
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
            Send(ctx, body.ToArray());
        }

        static void Send(HttpListenerContext ctx, byte[] bytes)
        {
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        static string Field(XmlElement request, string name)
        {
            XmlNode field = request.SelectSingleNode(".//*[local-name()='" + name + "']");
            return field == null ? null : field.InnerText;
        }

        /// <summary>
        /// The benefits service's answer for a user who is not on subscription: status code 0 (no subscription
        /// features) and, for a course request, no courses.
        /// </summary>
        static string NotOnSubscription(string op)
        {
            return op == "getSubAwareStatus"
                ? "<SubAwareStatusResponse><Status><Code>0</Code></Status></SubAwareStatusResponse>"
                : "<SubAwareElearningCoursesResponse><Status><Code>0</Code></Status><Courses/></SubAwareElearningCoursesResponse>";
        }

        /// <summary>
        /// Searches the content set: an entry matches when each of the request's words occurs in its title, text or
        /// category. A request that asks with an identity (a serial number) whose UPI could not be read gets error 101.
        /// </summary>
        void Search(XmlWriter w, string text, string count, string serial, string upi)
        {
            if (!string.IsNullOrEmpty(serial) && upi != null && (upi.Contains("<errors>") || upi.Trim().Length == 0))
            {
                w.WriteStartElement("error", "");
                w.WriteElementString("errorCode", "", "101");
                w.WriteElementString("errorMessage", "", "UPI not found");
                w.WriteEndElement();
                return;
            }
            string[] words = (text ?? "").ToLowerInvariant().Split(new[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            int max = string.IsNullOrEmpty(count) || int.Parse(count) <= 0 ? int.MaxValue : int.Parse(count);
            foreach (XmlElement e in mContent.Where(e => words.Length > 0 && words.All(word => Text(e).Contains(word))).Take(max))
            {
                w.WriteStartElement("searchResults", "");
                w.WriteElementString("contentCode", "", Array.IndexOf(Groups, e.GetAttribute("group")).ToString());
                w.WriteElementString("contentType", "", e.GetAttribute("category"));
                if (e.HasAttribute("published"))
                    w.WriteElementString("publishedDate", "", e.GetAttribute("published") + "T00:00:00");
                w.WriteElementString("resultText", "", e["text"].InnerText);
                w.WriteElementString("resultTitle", "", e["title"].InnerText);
                w.WriteElementString("subscriptionContent", "", "false");
                w.WriteElementString("url", "", e.GetAttribute("url"));
                w.WriteEndElement();
            }
        }

        static string Text(XmlElement e)
        {
            return (e["title"].InnerText + " " + e["text"].InnerText + " " + e.GetAttribute("category")).ToLowerInvariant();
        }
    }
}
