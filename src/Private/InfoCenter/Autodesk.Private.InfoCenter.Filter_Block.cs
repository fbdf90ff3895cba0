namespace Autodesk.Private.InfoCenter
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Filter_Block
    /// </summary>
    public struct Filter_Block
    {
        
        /// <summary>
        /// Path_Contains
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=255)]
        public string Path_Contains;
        
        /// <summary>
        /// Path_Omits
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=255)]
        public string Path_Omits;
        
        /// <summary>
        /// Name_Like
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=255)]
        public string Name_Like;
        
        /// <summary>
        /// Name_Unlike
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=255)]
        public string Name_Unlike;
        
        /// <summary>
        /// Category_Like
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=255)]
        public string Category_Like;
        
        /// <summary>
        /// Category_Unlike
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=255)]
        public string Category_Unlike;
        
        /// <summary>
        /// Date_Before
        /// </summary>
        public Filter_Block_Date Date_Before;
        
        /// <summary>
        /// Date_After
        /// </summary>
        public Filter_Block_Date Date_After;
        
        /// <summary>
        /// DateInDoc_Before
        /// </summary>
        public Filter_Block_Date DateInDoc_Before;
        
        /// <summary>
        /// DateInDoc_After
        /// </summary>
        public Filter_Block_Date DateInDoc_After;
        
        /// <summary>
        /// DateIndexed_Before
        /// </summary>
        public Filter_Block_Date DateIndexed_Before;
        
        /// <summary>
        /// DateIndexed_After
        /// </summary>
        public Filter_Block_Date DateIndexed_After;
        
        /// <summary>
        /// FileType
        /// </summary>
        public int FileType;
    }
}
