#pragma warning disable 1591

namespace Autodesk.Private.SubStatusService {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="subscriptionserviceBinding", Namespace="http://www.autodesk.com/autocad/subscription/1")]
    public partial class subscriptionservice : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback getsubscriptionenddateOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        /// <remarks/>
        public subscriptionservice(string url) {
            this.Url = url;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        /// <remarks/>
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        /// <remarks/>
        public event getsubscriptionenddateCompletedEventHandler getsubscriptionenddateCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("getsubscriptionenddateResponse", Namespace="http://www.autodesk.com/autocad/subscription/1")]
        public getsubscriptionenddateResponse getsubscriptionenddate([System.Xml.Serialization.XmlElementAttribute("getsubscriptionenddate", Namespace="http://www.autodesk.com/autocad/subscription/1")] getsubscriptionenddate getsubscriptionenddate1) {
            object[] results = this.Invoke("getsubscriptionenddate", new object[] {
                        getsubscriptionenddate1});
            return ((getsubscriptionenddateResponse)(results[0]));
        }
        
        /// <remarks/>
        public void getsubscriptionenddateAsync(getsubscriptionenddate getsubscriptionenddate1) {
            this.getsubscriptionenddateAsync(getsubscriptionenddate1, null);
        }
        
        /// <remarks/>
        public void getsubscriptionenddateAsync(getsubscriptionenddate getsubscriptionenddate1, object userState) {
            if ((this.getsubscriptionenddateOperationCompleted == null)) {
                this.getsubscriptionenddateOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetsubscriptionenddateOperationCompleted);
            }
            this.InvokeAsync("getsubscriptionenddate", new object[] {
                        getsubscriptionenddate1}, this.getsubscriptionenddateOperationCompleted, userState);
        }
        
        private void OngetsubscriptionenddateOperationCompleted(object arg) {
            if ((this.getsubscriptionenddateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getsubscriptionenddateCompleted(this, new getsubscriptionenddateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.autodesk.com/autocad/subscription/1")]
    public partial class getsubscriptionenddate {
        
        private subscriptionRequest requestorField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.autodesk.com/autocad/1")]
        public subscriptionRequest requestor {
            get {
                return this.requestorField;
            }
            set {
                this.requestorField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.autodesk.com/autocad/subscription/1")]
    public partial class subscriptionRequest {
        
        private string languageField;
        
        private string serialNumberField;
        
        private string upiField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string language {
            get {
                return this.languageField;
            }
            set {
                this.languageField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string serialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string upi {
            get {
                return this.upiField;
            }
            set {
                this.upiField = value;
            }
        }
    }
}

#pragma warning restore 1591
