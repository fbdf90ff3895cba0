namespace Autodesk.Private.InfoCenter
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Query_Result_Block: what a find or filter returns.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Query_Result_Block
    {
        
        /// <summary>
        /// Total_Hits: the number of hits over all documents found
        /// </summary>
        public int Total_Hits;
        
        /// <summary>
        /// Num_Docs: the number of documents found, numbered from 1
        /// </summary>
        public int Num_Docs;
    }
}
