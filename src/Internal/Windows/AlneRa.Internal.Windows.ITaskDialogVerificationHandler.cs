namespace Autodesk.Internal.Windows
{
    using Autodesk.Windows;
    
    
    /// <summary>
    /// ITaskDialogVerificationHandler
    /// </summary>
    [Autodesk.Windows.InternalUseOnlyAttribute()]
    public interface ITaskDialogVerificationHandler
    {
        
        /// <summary>
        /// GetResult(string taskDialogId)
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        int GetResult(string taskDialogId);
        
        /// <summary>
        /// SetResult(string taskDialogId, bool verification, int taskDialogRet)
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        void SetResult(string taskDialogId, bool verification, int taskDialogRet);
        
        /// <summary>
        /// SetData(string taskDialogId, string verificationHandlerData, string taskDialogContent)
        /// </summary>
        [Autodesk.Windows.InternalUseOnlyAttribute()]
        void SetData(string taskDialogId, string verificationHandlerData, string taskDialogContent);
    }
}
