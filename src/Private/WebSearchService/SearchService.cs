namespace Autodesk.Private.WebSearchService
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Autodesk.Windows;

    [GeneratedCode("wsdl", "2.0.50727.42"), DebuggerStepThrough, DesignerCategory("code"), WebServiceBinding(Name="SearchPortTypeBinding", Namespace="http://search.example/product/search/1"), PrivateUseOnly, XmlSerializerAssembly("AlneRa")]
    public class SearchService : SoapHttpClientProtocol
    {
        private searchContentCompletedEventHandler searchContentCompletedEvent;
        private SendOrPostCallback searchContentOperationCompleted;

        /// <remarks/>
        public event searchContentCompletedEventHandler searchContentCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.searchContentCompletedEvent = (searchContentCompletedEventHandler) Delegate.Combine(this.searchContentCompletedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.searchContentCompletedEvent = (searchContentCompletedEventHandler) Delegate.Remove(this.searchContentCompletedEvent, value);
            }
        }

        /// <remarks/>
        [SoapDocumentMethod(Action="", ParameterStyle=SoapParameterStyle.Bare, Use=SoapBindingUse.Literal)]
        [return: XmlElement("searchContentResponse", Namespace="http://search.example/product/search/1")]
        public searchContentResponse searchContent([XmlElement("searchContent", Namespace="http://search.example/product/search/1")] searchContent searchContent1)
        {
            object[] results = this.Invoke("searchContent", new object[] { searchContent1 });
            return (searchContentResponse) results[0];
        }

        /// <remarks/>
        public IAsyncResult BeginsearchContent(searchContent searchContent1, AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("searchContent", new object[] { searchContent1 }, callback, asyncState);
        }

        /// <remarks/>
        public searchContentResponse EndsearchContent(IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return (searchContentResponse) results[0];
        }

        /// <remarks/>
        public void searchContentAsync(searchContent searchContent1)
        {
            this.searchContentAsync(searchContent1, null);
        }

        /// <remarks/>
        public void searchContentAsync(searchContent searchContent1, object userState)
        {
            if (this.searchContentOperationCompleted == null)
            {
                this.searchContentOperationCompleted = new SendOrPostCallback(this.OnsearchContentOperationCompleted);
            }
            this.InvokeAsync("searchContent", new object[] { searchContent1 }, this.searchContentOperationCompleted, userState);
        }

        private void OnsearchContentOperationCompleted(object arg)
        {
            if (this.searchContentCompletedEvent != null)
            {
                InvokeCompletedEventArgs args = (InvokeCompletedEventArgs) arg;
                this.searchContentCompletedEvent(this, new searchContentCompletedEventArgs(args.Results, args.Error, args.Cancelled, args.UserState));
            }
        }

        /// <remarks/>
        public new void CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }

        /// <remarks/>
        public SearchService(string url)
        {
            this.Url = url;
        }
    }

    [Serializable, XmlType(Namespace="http://search.example/product/search/1"), GeneratedCode("wsdl", "2.0.50727.42"), DebuggerStepThrough, DesignerCategory("code"), PrivateUseOnly]
    public class searchContent
    {
        private request searchRequestField;

        /// <remarks/>
        public request SearchRequest
        {
            get
            {
                return this.searchRequestField;
            }
            set
            {
                this.searchRequestField = value;
            }
        }
    }

    [Serializable, XmlType(Namespace="http://search.example/product/search/1"), GeneratedCode("wsdl", "2.0.50727.42"), DebuggerStepThrough, DesignerCategory("code"), PrivateUseOnly]
    public class request
    {
        private bool allLanguagesField;
        private string[] contentSourcesField;
        private int noOfResultsField;
        private string searchTextField;
        private string upiXMLField;
        private string serialNumberField;

        /// <remarks/>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool allLanguages
        {
            get
            {
                return this.allLanguagesField;
            }
            set
            {
                this.allLanguagesField = value;
            }
        }

        /// <remarks/>
        [XmlElement("contentSources", IsNullable=true, Form=XmlSchemaForm.Unqualified)]
        public string[] contentSources
        {
            get
            {
                return this.contentSourcesField;
            }
            set
            {
                this.contentSourcesField = value;
            }
        }

        /// <remarks/>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int noOfResults
        {
            get
            {
                return this.noOfResultsField;
            }
            set
            {
                this.noOfResultsField = value;
            }
        }

        /// <remarks/>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string searchText
        {
            get
            {
                return this.searchTextField;
            }
            set
            {
                this.searchTextField = value;
            }
        }

        /// <remarks/>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string serialNumber
        {
            get
            {
                return this.serialNumberField;
            }
            set
            {
                this.serialNumberField = value;
            }
        }

        /// <remarks/>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string upiXML
        {
            get
            {
                return this.upiXMLField;
            }
            set
            {
                this.upiXMLField = value;
            }
        }
    }

    [Serializable, XmlType(Namespace="http://search.example/product/search/1"), GeneratedCode("wsdl", "2.0.50727.42"), DebuggerStepThrough, DesignerCategory("code"), PrivateUseOnly]
    public class searchResult
    {
        private int contentCodeField;
        private string contentTypeField;
        private System.DateTime publishedDateField;
        private bool publishedDateFieldSpecified;
        private string resultTextField;
        private string resultTitleField;
        private bool subscriptionContentField;
        private string urlField;

        /// <remarks/>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public int contentCode
        {
            get
            {
                return this.contentCodeField;
            }
            set
            {
                this.contentCodeField = value;
            }
        }

        /// <remarks/>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string contentType
        {
            get
            {
                return this.contentTypeField;
            }
            set
            {
                this.contentTypeField = value;
            }
        }

        /// <remarks/>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public System.DateTime publishedDate
        {
            get
            {
                return this.publishedDateField;
            }
            set
            {
                this.publishedDateField = value;
            }
        }

        /// <remarks/>
        [XmlIgnore]
        public bool publishedDateSpecified
        {
            get
            {
                return this.publishedDateFieldSpecified;
            }
            set
            {
                this.publishedDateFieldSpecified = value;
            }
        }

        /// <remarks/>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string resultText
        {
            get
            {
                return this.resultTextField;
            }
            set
            {
                this.resultTextField = value;
            }
        }

        /// <remarks/>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string resultTitle
        {
            get
            {
                return this.resultTitleField;
            }
            set
            {
                this.resultTitleField = value;
            }
        }

        /// <remarks/>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public bool subscriptionContent
        {
            get
            {
                return this.subscriptionContentField;
            }
            set
            {
                this.subscriptionContentField = value;
            }
        }

        /// <remarks/>
        [XmlElement(Form=XmlSchemaForm.Unqualified)]
        public string url
        {
            get
            {
                return this.urlField;
            }
            set
            {
                this.urlField = value;
            }
        }
    }
}
