namespace Autodesk.Private.SubAwareService
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using Autodesk.Windows;

    [GeneratedCode("wsdl", "2.0.50727.42"), DebuggerStepThrough, DesignerCategory("code"), WebServiceBinding(Name="webservicesPort", Namespace="http://subaware.example:7001/SubAwareService"), PrivateUseOnly, XmlSerializerAssembly("AlneRa")]
    public class webservices : SoapHttpClientProtocol
    {
        private getSubAwareStatusCompletedEventHandler getSubAwareStatusCompletedEvent;
        private getElearningCoursesCompletedEventHandler getElearningCoursesCompletedEvent;
        private SendOrPostCallback getSubAwareStatusOperationCompleted;
        private SendOrPostCallback getElearningCoursesOperationCompleted;

        /// <remarks/>
        public event getSubAwareStatusCompletedEventHandler getSubAwareStatusCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.getSubAwareStatusCompletedEvent = (getSubAwareStatusCompletedEventHandler) Delegate.Combine(this.getSubAwareStatusCompletedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.getSubAwareStatusCompletedEvent = (getSubAwareStatusCompletedEventHandler) Delegate.Remove(this.getSubAwareStatusCompletedEvent, value);
            }
        }

        /// <remarks/>
        public event getElearningCoursesCompletedEventHandler getElearningCoursesCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.getElearningCoursesCompletedEvent = (getElearningCoursesCompletedEventHandler) Delegate.Combine(this.getElearningCoursesCompletedEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.getElearningCoursesCompletedEvent = (getElearningCoursesCompletedEventHandler) Delegate.Remove(this.getElearningCoursesCompletedEvent, value);
            }
        }

        /// <remarks/>
        [SoapRpcMethod(Action="", RequestNamespace="http://subaware.example:7001/SubAwareService", ResponseNamespace="http://subaware.example:7001/SubAwareService")]
        [return: SoapElement("result")]
        public string getSubAwareStatus(string @string)
        {
            object[] results = this.Invoke("getSubAwareStatus", new object[] { @string });
            return (string) results[0];
        }

        /// <remarks/>
        public IAsyncResult BegingetSubAwareStatus(string @string, AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getSubAwareStatus", new object[] { @string }, callback, asyncState);
        }

        /// <remarks/>
        public string EndgetSubAwareStatus(IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return (string) results[0];
        }

        /// <remarks/>
        public void getSubAwareStatusAsync(string @string)
        {
            this.getSubAwareStatusAsync(@string, null);
        }

        /// <remarks/>
        public void getSubAwareStatusAsync(string @string, object userState)
        {
            if (this.getSubAwareStatusOperationCompleted == null)
            {
                this.getSubAwareStatusOperationCompleted = new SendOrPostCallback(this.OngetSubAwareStatusOperationCompleted);
            }
            this.InvokeAsync("getSubAwareStatus", new object[] { @string }, this.getSubAwareStatusOperationCompleted, userState);
        }

        private void OngetSubAwareStatusOperationCompleted(object arg)
        {
            if (this.getSubAwareStatusCompletedEvent != null)
            {
                InvokeCompletedEventArgs args = (InvokeCompletedEventArgs) arg;
                this.getSubAwareStatusCompletedEvent(this, new getSubAwareStatusCompletedEventArgs(args.Results, args.Error, args.Cancelled, args.UserState));
            }
        }

        /// <remarks/>
        [SoapRpcMethod(Action="", RequestNamespace="http://subaware.example:7001/SubAwareService", ResponseNamespace="http://subaware.example:7001/SubAwareService")]
        [return: SoapElement("result")]
        public string getElearningCourses(string @string)
        {
            object[] results = this.Invoke("getElearningCourses", new object[] { @string });
            return (string) results[0];
        }

        /// <remarks/>
        public IAsyncResult BegingetElearningCourses(string @string, AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getElearningCourses", new object[] { @string }, callback, asyncState);
        }

        /// <remarks/>
        public string EndgetElearningCourses(IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return (string) results[0];
        }

        /// <remarks/>
        public void getElearningCoursesAsync(string @string)
        {
            this.getElearningCoursesAsync(@string, null);
        }

        /// <remarks/>
        public void getElearningCoursesAsync(string @string, object userState)
        {
            if (this.getElearningCoursesOperationCompleted == null)
            {
                this.getElearningCoursesOperationCompleted = new SendOrPostCallback(this.OngetElearningCoursesOperationCompleted);
            }
            this.InvokeAsync("getElearningCourses", new object[] { @string }, this.getElearningCoursesOperationCompleted, userState);
        }

        private void OngetElearningCoursesOperationCompleted(object arg)
        {
            if (this.getElearningCoursesCompletedEvent != null)
            {
                InvokeCompletedEventArgs args = (InvokeCompletedEventArgs) arg;
                this.getElearningCoursesCompletedEvent(this, new getElearningCoursesCompletedEventArgs(args.Results, args.Error, args.Cancelled, args.UserState));
            }
        }

        /// <remarks/>
        public new void CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }

        /// <remarks/>
        public webservices(string url)
        {
            this.Url = url;
        }
    }
}
