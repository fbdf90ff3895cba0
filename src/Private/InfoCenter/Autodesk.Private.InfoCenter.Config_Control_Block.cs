namespace Autodesk.Private.InfoCenter
{
    using System;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Config_Control_Block
    /// </summary>
    public struct Config_Control_Block
    {
        
        /// <summary>
        /// Action
        /// </summary>
        public char Action;
        
        /// <summary>
        /// Name
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=255)]
        public string Name;
        
        /// <summary>
        /// Concurrency
        /// </summary>
        public short Concurrency;
        
        /// <summary>
        /// Numbers_Common
        /// </summary>
        public short Numbers_Common;
        
        /// <summary>
        /// Latency
        /// </summary>
        public short Latency;
        
        /// <summary>
        /// Signif
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
        public string Signif;
        
        /// <summary>
        /// InSignif
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
        public string InSignif;
        
        /// <summary>
        /// Annodrive
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=255)]
        public string Annodrive;
        
        /// <summary>
        /// Title_Line
        /// </summary>
        public short Title_Line;
        
        /// <summary>
        /// Title_String
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=100)]
        private string Title_String;
        
        /// <summary>
        /// Date_Handling
        /// </summary>
        public short Date_Handling;
        
        /// <summary>
        /// Dot_Handling
        /// </summary>
        public short Dot_Handling;
        
        /// <summary>
        /// Filename_Indexing
        /// </summary>
        public short Filename_Indexing;
        
        /// <summary>
        /// Annotation_Indexing
        /// </summary>
        public short Annotation_Indexing;
        
        /// <summary>
        /// Master_Doc
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=255)]
        public string Master_Doc;
        
        /// <summary>
        /// OCR_Precomp
        /// </summary>
        public short OCR_Precomp;
        
        /// <summary>
        /// Number_Handling
        /// </summary>
        public short Number_Handling;
        
        /// <summary>
        /// Doc_Profiles
        /// </summary>
        public short Doc_Profiles;
        
        /// <summary>
        /// Language_Code
        /// </summary>
        public short Language_Code;
        
        /// <summary>
        /// Meta_Titles
        /// </summary>
        public short Meta_Titles;
        
        /// <summary>
        /// Flush_Index_n_Docs
        /// </summary>
        public int Flush_Index_n_Docs;
        
        /// <summary>
        /// Flush_Index_n_Words
        /// </summary>
        public int Flush_Index_n_Words;
        
        /// <summary>
        /// Backup_Generations
        /// </summary>
        public short Backup_Generations;
        
        /// <summary>
        /// Default_File_Options
        /// </summary>
        public short Default_File_Options;
        
        /// <summary>
        /// Max_Word_Length
        /// </summary>
        public short Max_Word_Length;
        
        /// <summary>
        /// Load_EAM
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=255)]
        public string Load_EAM;
        
        /// <summary>
        /// NonUnicode_Codepage
        /// </summary>
        public short NonUnicode_Codepage;
        
        /// <summary>
        /// Deferred_Deleted_Cache_Percent
        /// </summary>
        public short Deferred_Deleted_Cache_Percent;
        
        /// <summary>
        /// Spelling_Tips_Avail
        /// </summary>
        public short Spelling_Tips_Avail;
        
        /// <summary>
        /// Cache_Metadata
        /// </summary>
        public short Cache_Metadata;
        
        /// <summary>
        /// Cache_Security
        /// </summary>
        public short Cache_Security;
    }
}
