namespace Autodesk.Private.InfoCenter
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Document_Control_Block
    /// </summary>
    public struct Document_Control_Block
    {
        
        /// <summary>
        /// Document_Num
        /// </summary>
        public int Document_Num;
        
        /// <summary>
        /// File_Path
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=255)]
        public string File_Path;
        
        /// <summary>
        /// Document_Title
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=150)]
        public byte[] Document_Title;
        
        /// <summary>
        /// Words_in_Document
        /// </summary>
        public int Words_in_Document;
        
        /// <summary>
        /// Num_Hits
        /// </summary>
        public int Num_Hits;
        
        /// <summary>
        /// Phrased_Hits
        /// </summary>
        public int Phrased_Hits;
        
        /// <summary>
        /// Relevance
        /// </summary>
        public int Relevance;
        
        /// <summary>
        /// File_Format
        /// </summary>
        public int File_Format;
        
        /// <summary>
        /// File_Time_Stamp
        /// </summary>
        public int File_Time_Stamp;
        
        /// <summary>
        /// Size_in_Bytes
        /// </summary>
        public int Size_in_Bytes;
        
        /// <summary>
        /// When_Indexed
        /// </summary>
        public int When_Indexed;
        
        /// <summary>
        /// When_Confirmed
        /// </summary>
        public int When_Confirmed;
        
        /// <summary>
        /// Date_in_Document
        /// </summary>
        public int Date_in_Document;
        
        /// <summary>
        /// HTML_File_Format
        /// </summary>
        public int HTML_File_Format;
        
        /// <summary>
        /// Chain_Member
        /// </summary>
        public int Chain_Member;
        
        /// <summary>
        /// SubChain_Document_Num
        /// </summary>
        public int SubChain_Document_Num;
        
        /// <summary>
        /// NonUnicode_Codepage
        /// </summary>
        public int NonUnicode_Codepage;
        
        /// <summary>
        /// Full_File_Name
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=255)]
        public string Full_File_Name;
        
        /// <summary>
        /// Category
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=100)]
        public string Category;
        
        /// <summary>
        /// Metadata_Hits
        /// </summary>
        public int Metadata_Hits;
        
        /// <summary>
        /// Metadata_Lines
        /// </summary>
        public int Metadata_Lines;
        
        /// <summary>
        /// Reserved
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=245)]
        public string Reserved;
    }
}
