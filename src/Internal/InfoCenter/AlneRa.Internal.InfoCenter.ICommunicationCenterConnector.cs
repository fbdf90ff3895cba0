/*
 * Declares what an InfoCenter host supplies to communication-center code: the current UI culture,
 * a ProductProfile snapshot, several key and service URL strings, and a way to launch a module by
 * request id, course id and module id. CurrentProfileChanged tells consumers when to read the
 * profile-dependent values again.
 */
namespace Autodesk.Internal.InfoCenter
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// ICommunicationCenterConnector
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public interface ICommunicationCenterConnector
    {
        
        /// <summary>
        /// CurrentUICulture()
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        System.Globalization.CultureInfo CurrentUICulture();
        
        /// <summary>
        /// GetProductProfile()
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        ProductProfile GetProductProfile();
        
        /// <summary>
        /// CurrentProfileChanged
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        event System.EventHandler<System.EventArgs> CurrentProfileChanged;
        
        /// <summary>
        /// LaunchSubAwareModule(short resReqId, string CourseId, string ModuleId)
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        void LaunchSubAwareModule(short resReqId, string CourseId, string ModuleId);
        
        /// <summary>
        /// ProductRootKey
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        string ProductRootKey {
            // Every property here is get-only, so consumers can read these values through the
            // interface but never change them.
            get;
        }
        
        /// <summary>
        /// CurrentProfileKey
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        string CurrentProfileKey {
            // No setter exists, so code that must follow a profile switch subscribes to
            // CurrentProfileChanged and reads this key again.
            get;
        }
        
        /// <summary>
        /// SubAwareClientInfo
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        string SubAwareClientInfo {
            get;
        }
        
        /// <summary>
        /// SubAwareServiceUrl
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        string SubAwareServiceUrl {
            // Returned as a plain string, so the interface itself does not check whether the value
            // is a well-formed URL.
            get;
        }
        
        /// <summary>
        /// SearchServiceUrl
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        string SearchServiceUrl {
            get;
        }
    }
}
