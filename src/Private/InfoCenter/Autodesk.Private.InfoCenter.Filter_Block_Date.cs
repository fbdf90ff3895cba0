namespace Autodesk.Private.InfoCenter
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Filter_Block_Date: one date bound of a Filter_Block; all zero means no bound.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Filter_Block_Date
    {
        
        /// <summary>
        /// Day
        /// </summary>
        public short Day;
        
        /// <summary>
        /// Month
        /// </summary>
        public short Month;
        
        /// <summary>
        /// Year
        /// </summary>
        public short Year;
    }
}
