namespace Autodesk.Private.InfoCenter
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Category_Control_Block
    /// </summary>
    public struct Category_Control_Block
    {
        
        /// <summary>
        /// Name
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=100)]
        public string Name;
        
        /// <summary>
        /// Num_Docs
        /// </summary>
        public int Num_Docs;
        
        /// <summary>
        /// Relevance
        /// </summary>
        public int Relevance;
        
        /// <summary>
        /// Weight
        /// </summary>
        public int Weight;
    }
}
