namespace Autodesk.Private.SubAwareService
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using Autodesk.Windows;

    /// <remarks/>
    [GeneratedCode("wsdl", "2.0.50727.42"), PrivateUseOnly]
    public delegate void getSubAwareStatusCompletedEventHandler(object sender, getSubAwareStatusCompletedEventArgs e);

    /// <remarks/>
    [GeneratedCode("wsdl", "2.0.50727.42"), PrivateUseOnly]
    public delegate void getElearningCoursesCompletedEventHandler(object sender, getElearningCoursesCompletedEventArgs e);

    [GeneratedCode("wsdl", "2.0.50727.42"), DebuggerStepThrough, DesignerCategory("code"), PrivateUseOnly]
    public class getSubAwareStatusCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal getSubAwareStatusCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public string Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return (string) this.results[0];
            }
        }
    }

    [GeneratedCode("wsdl", "2.0.50727.42"), DebuggerStepThrough, DesignerCategory("code"), PrivateUseOnly]
    public class getElearningCoursesCompletedEventArgs : AsyncCompletedEventArgs
    {
        private object[] results;

        internal getElearningCoursesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <remarks/>
        public string Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return (string) this.results[0];
            }
        }
    }
}
