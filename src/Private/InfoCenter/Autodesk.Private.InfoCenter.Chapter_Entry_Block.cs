namespace Autodesk.Private.InfoCenter
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Chapter_Entry_Block
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1)]
    public struct Chapter_Entry_Block
    {
        
        /// <summary>
        /// FilePath
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
        public string FilePath;
        
        /// <summary>
        /// Title
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=151)]
        public string Title;
        
        /// <summary>
        /// Time_Stamp
        /// </summary>
        public int Time_Stamp;
        
        /// <summary>
        /// FileType
        /// </summary>
        public byte FileType;
        
        /// <summary>
        /// Word_Count
        /// </summary>
        public int Word_Count;
        
        /// <summary>
        /// Indexed_Words
        /// </summary>
        public int Indexed_Words;
        
        /// <summary>
        /// Option_String
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=21)]
        public string Option_String;
        
        /// <summary>
        /// reserved1
        /// </summary>
        public int reserved1;
        
        /// <summary>
        /// reserved2
        /// </summary>
        public int reserved2;
        
        /// <summary>
        /// reserved3
        /// </summary>
        public short reserved3;
        
        /// <summary>
        /// reserved4
        /// </summary>
        public byte reserved4;
        
        /// <summary>
        /// reserved5
        /// </summary>
        public int reserved5;
        
        /// <summary>
        /// line_count
        /// </summary>
        public int line_count;
        
        /// <summary>
        /// File_Size
        /// </summary>
        public int File_Size;
        
        /// <summary>
        /// Indexed_Stamp
        /// </summary>
        public int Indexed_Stamp;
        
        /// <summary>
        /// Text_Date
        /// </summary>
        public int Text_Date;
        
        /// <summary>
        /// Confirm_Date
        /// </summary>
        public int Confirm_Date;
        
        /// <summary>
        /// Non_Unicode_Codepage
        /// </summary>
        public int Non_Unicode_Codepage;
        
        /// <summary>
        /// Category_Seq
        /// </summary>
        public int Category_Seq;
        
        /// <summary>
        /// Metadata_Block
        /// </summary>
        public int Metadata_Block;
        
        /// <summary>
        /// Metadata_Lines
        /// </summary>
        public short Metadata_Lines;
        
        /// <summary>
        /// ACL_Block
        /// </summary>
        public int ACL_Block;
        
        /// <summary>
        /// para_limited_Exceeded
        /// </summary>
        public bool para_limited_Exceeded;
        
        /// <summary>
        /// Metadata_Stamp
        /// </summary>
        public int Metadata_Stamp;
        
        /// <summary>
        /// Reserved6
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=27)]
        public string Reserved6;
    }
}
