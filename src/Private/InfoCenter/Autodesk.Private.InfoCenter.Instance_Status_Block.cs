namespace Autodesk.Private.InfoCenter
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Instance_Status_Block: handed to Init_Instance; carries the licensee identification the
    /// engine checks before it starts an instance.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Instance_Status_Block
    {
        
        /// <summary>
        /// Licensee_ID1: the licensee key
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
        public string Licensee_ID1;
        
        /// <summary>
        /// Licensee_ID2: the licensed program
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
        public string Licensee_ID2;
    }
}
