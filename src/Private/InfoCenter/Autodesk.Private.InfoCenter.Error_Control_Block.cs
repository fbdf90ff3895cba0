namespace Autodesk.Private.InfoCenter
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Error_Control_Block
    /// </summary>
    public struct Error_Control_Block
    {
        
        /// <summary>
        /// Msg
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=240)]
        public string Msg;
        
        /// <summary>
        /// MsgId
        /// </summary>
        public short MsgId;
    }
}
