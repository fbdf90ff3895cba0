/*
 * Declares the native entry points as P/Invoke externs with no logic of their own. Callers pass
 * each status block by reference and read the result or the error back from it. No CharSet is
 * given, so string parameters are marshaled as ANSI text. The search phrase and document lines
 * travel as raw byte arrays that the caller encodes and decodes.
 */
namespace Autodesk.Private.InfoCenter
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;


    /// <summary>
    /// ISYS: the calls into the ISYS 8 full-text engine (ISYS8.DLL, a separate native program that
    /// IsysUtilities loads from its install folder first). Every call reports its error in the
    /// Error_Control_Block: MsgId 0 means success.
    /// </summary>
    internal static class ISYS
    {
        /// <summary>
        /// Given by file name only; every import below binds to this same library.
        /// </summary>
        const string Dll = "ISYS8.DLL";

        /// <summary>
        /// Returns the new instance number through the short reference, the same type that
        /// Switch_Instance takes to make an instance current.
        /// </summary>
        [DllImport(Dll)]
        public static extern void Init_Instance(IntPtr reserved, string installPath, ref Instance_Status_Block isb, ref short instance, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Switch_Instance(short instance, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Close_Instance(ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Set_Engine_Call_Tracing(IntPtr mode, IntPtr category, ref StringBuilder path);

        [DllImport(Dll)]
        public static extern void Set_API_Charset(int codePage, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Set_Metadata_Relevance_Boost(int boost, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Set_Maximum_Found_Documents(int maximum, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void FileName_Filter(int mode, ref Filter_Block filter, ref Query_Result_Block qrb, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Open_Database(string indexPath, int mode, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Close_Database(ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void IDB_Function(string function, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern int Auto_Determine_File_Format(string file, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Start_Concording_Run(ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Concord_From_File(string file, int fileTime, int size, int fileType, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Close_Concording_Run(ref Error_Control_Block ecb);

        /// <summary>
        /// MarshalAs Bool reads the native return as a four-byte Win32 BOOL, where any nonzero
        /// value becomes true.
        /// </summary>
        [DllImport(Dll)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DeConcord_From_File(string file, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Complete_DeConcording(ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern int Lookup_Document_By_Name(string file, ref Error_Control_Block ecb);

        /// <summary>
        /// The phrase is passed as bytes rather than a string, so no string marshaling applies to
        /// it. The found document and hit counts come back in the Query_Result_Block.
        /// </summary>
        [DllImport(Dll)]
        public static extern void Perform_Find(byte[] phrase, int mode, IntPtr language, ref Query_Result_Block qrb, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Sort_Documents(int order, ref Error_Control_Block ecb);

        /// <summary>
        /// The native side writes into the StringBuilder, so its Capacity must be set large enough
        /// before the call. Location and word length come back as pointer-sized values.
        /// </summary>
        [DllImport(Dll)]
        public static extern void Get_Query_Spelling_Suggestion(string query, int count, ref IntPtr location, ref IntPtr wordLength, StringBuilder suggestion, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Get_Document_Record(int documentNum, ref Document_Control_Block dcb, ref Error_Control_Block ecb);

        /// <summary>
        /// The documentName buffer likewise needs its capacity set beforehand. The line count and
        /// document flags are returned through the references.
        /// </summary>
        [DllImport(Dll)]
        public static extern int Open_Document(int documentNum, int flags, ref int numLines, ref short documentFlags, StringBuilder documentName, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern int Get_Line_With_Hit_After(int document, int line, ref Error_Control_Block ecb);

        /// <summary>
        /// Fills the caller's byte array, which must already be large enough for the line.
        /// </summary>
        [DllImport(Dll)]
        public static extern void Get_Document_Line(int document, int line, byte[] buffer, ref Error_Control_Block ecb);

        [DllImport(Dll)]
        public static extern void Close_Document(int document, ref Error_Control_Block ecb);
    }
}
