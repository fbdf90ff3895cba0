#pragma warning disable 1591

namespace Autodesk.Private.WebSearchService {
    using System;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Diagnostics;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderSearchService();
        }
        
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterSearchService();
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class ArrayOfObjectSerializer : XmlSerializer1 {
        
        public override System.Boolean CanDeserialize(XmlReader xmlReader) {
            return xmlReader.IsStartElement("searchContent", "http://www.autodesk.com/product/search/1");
        }
        
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterSearchService)(writer)).Write8_searchContent(((object[])(objectToSerialize)));
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal class XmlSerializationReaderSearchService : System.Xml.Serialization.XmlSerializationReader {
        
        private string id1_searchContentResponse;

        private string id10_contentCode;

        private string id11_contentType;

        private string id12_publishedDate;

        private string id13_resultText;

        private string id14_resultTitle;

        private string id15_subscriptionContent;

        private string id16_url;

        private string id17_searchError;

        private string id18_errorCode;

        private string id19_errorMessage;

        private string id2_Item;

        private string id3_SearchResponse;

        private string id4_response;

        private string id5_error;

        private string id6_Item;

        private string id7_searchResults;

        private string id8_subscriptionUser;

        private string id9_searchResult;
        
        protected override void InitCallbacks() {
        }

        protected override void InitIDs() {
            this.id3_SearchResponse = base.Reader.NameTable.Add("SearchResponse");
            this.id13_resultText = base.Reader.NameTable.Add("resultText");
            this.id8_subscriptionUser = base.Reader.NameTable.Add("subscriptionUser");
            this.id9_searchResult = base.Reader.NameTable.Add("searchResult");
            this.id15_subscriptionContent = base.Reader.NameTable.Add("subscriptionContent");
            this.id12_publishedDate = base.Reader.NameTable.Add("publishedDate");
            this.id18_errorCode = base.Reader.NameTable.Add("errorCode");
            this.id4_response = base.Reader.NameTable.Add("response");
            this.id1_searchContentResponse = base.Reader.NameTable.Add("searchContentResponse");
            this.id19_errorMessage = base.Reader.NameTable.Add("errorMessage");
            this.id7_searchResults = base.Reader.NameTable.Add("searchResults");
            this.id6_Item = base.Reader.NameTable.Add("");
            this.id5_error = base.Reader.NameTable.Add("error");
            this.id17_searchError = base.Reader.NameTable.Add("searchError");
            this.id16_url = base.Reader.NameTable.Add("url");
            this.id14_resultTitle = base.Reader.NameTable.Add("resultTitle");
            this.id2_Item = base.Reader.NameTable.Add("http://www.autodesk.com/product/search/1");
            this.id11_contentType = base.Reader.NameTable.Add("contentType");
            this.id10_contentCode = base.Reader.NameTable.Add("contentCode");
        }
        
        private searchError Read4_searchError(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null)) 
                        && (((xsiType.Name == this.id17_searchError) 
                        && (xsiType.Namespace == this.id2_Item)) != true))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            searchError o = new searchError();
            bool[] paramsRead = new bool[2];
            while (this.Reader.MoveToNextAttribute()) {
                if (!base.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations9 = 0;
            int readerCount9 = base.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[0] == false) 
                                && ((this.Reader.LocalName == this.id18_errorCode) 
                                && (this.Reader.NamespaceURI == this.id6_Item)))) {
                        o.errorCode = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (((paramsRead[1] == false) 
                                && ((this.Reader.LocalName == this.id19_errorMessage) 
                                && (this.Reader.NamespaceURI == this.id6_Item)))) {
                        o.errorMessage = this.Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":errorCode, :errorMessage");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":errorCode, :errorMessage");
                }
                this.Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations9, ref readerCount9);
            }
            this.ReadEndElement();
            return o;
        }
        
        private searchResult Read5_searchResult(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null)) 
                        && (((xsiType.Name == this.id9_searchResult) 
                        && (xsiType.Namespace == this.id2_Item)) != true))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            searchResult o = new searchResult();
            bool[] paramsRead = new bool[7];
            while (this.Reader.MoveToNextAttribute()) {
                if (!base.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations10 = 0;
            int readerCount10 = base.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[0] == false) 
                                && ((this.Reader.LocalName == this.id10_contentCode) 
                                && (this.Reader.NamespaceURI == this.id6_Item)))) {
                        o.contentCode = System.Xml.XmlConvert.ToInt32(this.Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (((paramsRead[1] == false) 
                                && ((this.Reader.LocalName == this.id11_contentType) 
                                && (this.Reader.NamespaceURI == this.id6_Item)))) {
                        o.contentType = this.Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if (((paramsRead[2] == false) 
                                && ((this.Reader.LocalName == this.id12_publishedDate) 
                                && (this.Reader.NamespaceURI == this.id6_Item)))) {
                        o.publishedDateSpecified = true;
                        o.publishedDate = System.Xml.Serialization.XmlSerializationReader.ToDateTime(this.Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else if (((paramsRead[3] == false) 
                                && ((this.Reader.LocalName == this.id13_resultText) 
                                && (this.Reader.NamespaceURI == this.id6_Item)))) {
                        o.resultText = this.Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if (((paramsRead[4] == false) 
                                && ((this.Reader.LocalName == this.id14_resultTitle) 
                                && (this.Reader.NamespaceURI == this.id6_Item)))) {
                        o.resultTitle = this.Reader.ReadElementString();
                        paramsRead[4] = true;
                    }
                    else if (((paramsRead[5] == false) 
                                && ((this.Reader.LocalName == this.id15_subscriptionContent) 
                                && (this.Reader.NamespaceURI == this.id6_Item)))) {
                        o.subscriptionContent = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else if (((paramsRead[6] == false) 
                                && ((this.Reader.LocalName == this.id16_url) 
                                && (this.Reader.NamespaceURI == this.id6_Item)))) {
                        o.url = this.Reader.ReadElementString();
                        paramsRead[6] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":contentCode, :contentType, :publishedDate, :resultText" +
                                ", :resultTitle, :subscriptionContent, :url");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":contentCode, :contentType, :publishedDate, :resultText, :re" +
                            "sultTitle, :subscriptionContent, :url");
                }
                this.Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations10, ref readerCount10);
            }
            this.ReadEndElement();
            return o;
        }
        
        private response Read6_response(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null)) 
                        && (((xsiType.Name == this.id4_response) 
                        && (xsiType.Namespace == this.id2_Item)) != true))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            response o = new response();
            searchResult[] a = null;
            int ca = 0;
            bool[] paramsRead = new bool[3];
            while (this.Reader.MoveToNextAttribute()) {
                if (!base.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                o.searchResults = ((searchResult[])(this.ShrinkArray(((System.Array)(a)), ca, typeof(searchResult), true)));;
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations11 = 0;
            int readerCount11 = base.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[0] == false) 
                                && ((this.Reader.LocalName == this.id5_error) 
                                && (this.Reader.NamespaceURI == this.id6_Item)))) {
                        o.error = this.Read4_searchError(false, true);
                        paramsRead[0] = true;
                    }
                    else if (((this.Reader.LocalName == this.id7_searchResults) 
                                && (this.Reader.NamespaceURI == this.id6_Item))) {
                        a = ((searchResult[])(this.EnsureArrayIndex(((System.Array)(a)), ca, typeof(searchResult))));
                        a[ca++] = this.Read5_searchResult(true, true);
                    }
                    else if (((paramsRead[2] == false) 
                                && ((this.Reader.LocalName == this.id8_subscriptionUser) 
                                && (this.Reader.NamespaceURI == this.id6_Item)))) {
                        o.subscriptionUser = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[2] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), ":error, :searchResults, :subscriptionUser");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), ":error, :searchResults, :subscriptionUser");
                }
                this.Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations11, ref readerCount11);
            }
            o.searchResults = ((searchResult[])(this.ShrinkArray(((System.Array)(a)), ca, typeof(searchResult), true)));
            this.ReadEndElement();
            return o;
        }
        
        private searchContentResponse Read7_searchContentResponse(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (((checkType 
                        && (xsiType != null)) 
                        && (((xsiType.Name == this.id1_searchContentResponse) 
                        && (xsiType.Namespace == this.id2_Item)) != true))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            searchContentResponse o = new searchContentResponse();
            bool[] paramsRead = new bool[1];
            while (this.Reader.MoveToNextAttribute()) {
                if (!base.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            this.Reader.MoveToContent();
            int whileIterations12 = 0;
            int readerCount12 = base.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[0] == false) 
                                && ((this.Reader.LocalName == this.id3_SearchResponse) 
                                && (this.Reader.NamespaceURI == this.id2_Item)))) {
                        o.SearchResponse = this.Read6_response(false, true);
                        paramsRead[0] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), "http://www.autodesk.com/product/search/1:SearchResponse");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), "http://www.autodesk.com/product/search/1:SearchResponse");
                }
                this.Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations12, ref readerCount12);
            }
            this.ReadEndElement();
            return o;
        }
        
        public object[] Read8_searchContentResponse() {
            this.Reader.MoveToContent();
            object[] p = new object[1];
            bool[] paramsRead = new bool[1];
            this.Reader.MoveToContent();
            int whileIterations13 = 0;
            int readerCount13 = base.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[0] == false) 
                                && ((this.Reader.LocalName == this.id1_searchContentResponse) 
                                && (this.Reader.NamespaceURI == this.id2_Item)))) {
                        p[0] = this.Read7_searchContentResponse(false, true);
                        paramsRead[0] = true;
                    }
                    else {
                        this.UnknownNode(((object)(p)), "http://www.autodesk.com/product/search/1:searchContentResponse");
                    }
                }
                else {
                    this.UnknownNode(((object)(p)), "http://www.autodesk.com/product/search/1:searchContentResponse");
                }
                this.Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations13, ref readerCount13);
            }
            return p;
        }
        
        public object[] Read9_Item() {
            this.Reader.MoveToContent();
            object[] p = new object[0];
            this.Reader.MoveToContent();
            int whileIterations14 = 0;
            int readerCount14 = base.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    this.UnknownNode(((object)(p)), "");
                }
                else {
                    this.UnknownNode(((object)(p)), "");
                }
                this.Reader.MoveToContent();
                base.CheckReaderCount(ref whileIterations14, ref readerCount14);
            }
            return p;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "2.0.50727.9151")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    internal class XmlSerializationWriterSearchService : System.Xml.Serialization.XmlSerializationWriter {
        
        protected override void InitCallbacks() {
        }
        
        private void Write2_request(string n, string ns, request o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(request)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) {
                this.WriteXsiType("request", "http://www.autodesk.com/product/search/1");
            }
            this.WriteElementStringRaw("allLanguages", "", System.Xml.XmlConvert.ToString(o.allLanguages));
            string[] a = o.contentSources;
            if ((a != null)) {
                for (int i = 0; (i < a.Length); i = (i + 1)) {
                    this.WriteNullableStringLiteral("contentSources", "", ((string)(a[i])));
                }
            }
            this.WriteElementStringRaw("noOfResults", "", System.Xml.XmlConvert.ToString(o.noOfResults));
            this.WriteElementString("searchText", "", o.searchText);
            this.WriteElementString("serialNumber", "", o.serialNumber);
            this.WriteElementString("upiXML", "", o.upiXML);
            this.WriteEndElement(o);
        }
        
        private void Write3_searchContent(string n, string ns, searchContent o, bool isNullable, bool needType) {
            if ((o == null)) {
                if ((isNullable == true)) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (((needType == false) 
                        && (o.GetType() != typeof(searchContent)))) {
                throw this.CreateUnknownTypeException(o);
            }
            this.WriteStartElement(n, ns, o, false, null);
            if ((needType == true)) {
                this.WriteXsiType("searchContent", "http://www.autodesk.com/product/search/1");
            }
            this.Write2_request("SearchRequest", "http://www.autodesk.com/product/search/1", o.SearchRequest, false, false);
            this.WriteEndElement(o);
        }
        
        public void Write8_searchContent(object[] p) {
            this.WriteStartDocument();
            this.TopLevelElement();
            int pLength1 = p.Length;
            if ((pLength1 > 0)) {
                this.Write3_searchContent("searchContent", "http://www.autodesk.com/product/search/1", ((searchContent)(p[0])), false, false);
            }
        }
        
        public void Write9_searchContentInHeaders(object[] p) {
            this.WriteStartDocument();
            this.TopLevelElement();
            int pLength1 = p.Length;
        }
    }
}
