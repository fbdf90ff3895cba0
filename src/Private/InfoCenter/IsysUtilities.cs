/*
 * Wraps the ISYS full-text engine for one help index folder. A shared static helper loads the
 * engine library once and starts an engine instance, and each IsysUtilities object keeps that
 * instance number with the index folder path. Adding, removing and looking up documents each
 * switch to the stored instance, open the index database, act, then close it again, so no database
 * stays open between calls. Compiled help (chm) files bypass concording: they are hard-linked into
 * the index folder, the engine is told to ADD, and their presence there is how membership is
 * tested. Dispose closes the engine instance, while the helper owns the loaded library.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Autodesk.InfoCenter;


namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// This class provides the search services for local help files.
    /// </summary>
    internal class IsysUtilities : IDisposable
    {
        private string mIsysInstallPath;
        /// <summary>
        /// Engine instance number from InitializeIsys; zero means the library was not found or
        /// initialization threw, and Dispose then does nothing.
        /// </summary>
        private short mIsysInstance;
        private string mIsysIndexPath;

        /// <summary>
        /// Makes a second directory entry for an existing file without copying its data; both paths
        /// must be on the same volume.
        /// </summary>
        [DllImport("kernel32.dll",
            EntryPoint = "CreateHardLink",
            CharSet = CharSet.Unicode,
            SetLastError = true)]

        static extern bool CreateHardLink(string lpFileName, string lpExistingFileName, IntPtr lpSecurityAttributes);

        public IsysUtilities(string installPath, string indexPath)
        {
            mIsysInstallPath = installPath;
            mIsysIndexPath = indexPath;
            // The instance is created once here and reused by every later call, each of which
            // switches to it before touching the database.
            mIsysInstance = InitializeIsysHelper.InitializeIsys(mIsysInstallPath);
        }

        /// <summary>
        /// Returns true when the file was concorded or linked, and also when it fits neither case
        /// and nothing was done; false for a missing file, an existing link, a missing
        /// configuration resource or any exception.
        /// </summary>
        internal bool AddFileToIndex(string file)
        {
            Error_Control_Block ecb = new Error_Control_Block();
            string origPath = Environment.CurrentDirectory;

            try
            {
                if (!File.Exists(file))
                    return false;

                ISYS.Switch_Instance(mIsysInstance, ref ecb);

                // Open database; create if it doesn't already exist.
                ISYS.Open_Database(@mIsysIndexPath, 1, ref ecb);

                // A non-empty message after opening means the index could not be opened, so it is
                // created in place; CREATE works on the current directory, which is why that is
                // switched to the index folder first.
                if (ecb.Msg != "" && ecb.Msg != null)
                {
                    Environment.CurrentDirectory = @mIsysIndexPath;
                    ISYS.IDB_Function("CREATE", ref ecb);

                    // When creation fails for lack of a configuration file, the bundled
                    // configuration text is written into the index folder and CREATE is retried
                    // once.
                    if (ecb.Msg.Contains("No ISYS.CFG file"))
                    {
                        string qaIsysCfg = Autodesk.InfoCenter.LocalResources.GetObject("IsysCfg") as string;

                        if (qaIsysCfg == null)
                            return false;

                            string indexDir = Path.Combine(@mIsysIndexPath, "isys.cfg");
                            TextWriter tw = File.CreateText(indexDir);
                            tw.Write(qaIsysCfg);
                            tw.Close();
                            tw.Dispose();
                            ISYS.IDB_Function("CREATE", ref ecb);
                    }
                }

                // Closed here so that each branch below reopens the database as it needs.
                ISYS.Close_Database(ref ecb);

                int fileType = ISYS.Auto_Determine_File_Format(@file, ref ecb);

                // The last-write file time and byte length are handed to Concord_From_File with
                // the document.
                int iTimeSec = (int)File.GetLastWriteTime(@file).ToFileTime();
                FileInfo info = new FileInfo(@file);
                int fileSize = (int)info.Length;

                // Format codes above 1 are concorded directly; other files are handled only if the
                // name ends in lowercase chm, so "guide.chm" takes the second branch while a
                // low-code "notes.txt" takes neither and still returns true.
                if (fileType > 1)
                {
                    if (InitializeIsysHelper.InstallPath != string.Empty)
                        Environment.CurrentDirectory = InitializeIsysHelper.InstallPath;

                    // Open database; no create.
                    ISYS.Open_Database(@mIsysIndexPath, 1, ref ecb);
                    // Start, Concord and Close of the run must stay in this order, and the
                    // database is closed only after the run ends.
                    ISYS.Start_Concording_Run(ref ecb);
                    ISYS.Concord_From_File(@file, iTimeSec, fileSize, fileType, ref ecb);
                    // Don't call this too often if the reindex of each CONCORD_FROM_FILE
                    ISYS.Close_Concording_Run(ref ecb);
                    ISYS.Close_Database(ref ecb);
                }
                else if (file.Length > 3 && file.Substring(file.Length - 3) == "chm")
                {
                    ISYS.Close_Database(ref ecb);
                    FileInfo chmInfo = new FileInfo(@file);
                    string linkPath = Path.Combine(mIsysIndexPath, chmInfo.Name);
                    // An existing entry with the same file name ends the add with false rather
                    // than replacing it, so two same-named help files from different folders
                    // cannot both be linked.
                    if (File.Exists(linkPath))
                        return false;
                    if (!CreateHardLink(linkPath, @file, IntPtr.Zero))
                        return false;
                    // ADD, like CREATE, acts on the current directory, so the folder holding the
                    // new link is made current first.
                    Environment.CurrentDirectory = mIsysIndexPath;
                    ISYS.IDB_Function("ADD", ref ecb);
                }

                // The caller's working directory is put back on every path.
                Environment.CurrentDirectory = origPath;
                return true;
            }
            catch (Exception e)
            {
                InfoLog.AppendMessage(e.ToString());
                return false;
            }
            finally
            {
                Environment.CurrentDirectory = origPath;
            }
        }

        /// <summary>
        /// Works only on documents FileInIndex reports. For chm names the linked entry in the index
        /// folder is deleted; read-only is cleared on the given file first, since a hard link
        /// shares its attributes with the original.
        /// </summary>
        internal bool RemoveFileFromIndex(string filename)
        {
            Error_Control_Block ecb = new Error_Control_Block();

            try
            {
                if (!FileInIndex(filename))
                    return false;

                if (filename.Substring(filename.Length - 3) == "chm")
                {
                    FileInfo info = new FileInfo(filename);
                    if ((info.Attributes & FileAttributes.ReadOnly) != 0)
                        info.Attributes = info.Attributes & ~FileAttributes.ReadOnly;
                    File.Delete(Path.Combine(mIsysIndexPath, info.Name));
                    return true;
                }
                else
                {
                    ISYS.Switch_Instance(mIsysInstance, ref ecb);

                    // Open database; no create
                    ISYS.Open_Database(@mIsysIndexPath, 1, ref ecb);
                    // Unlike adding, removal never creates the index; an open error ends with
                    // false.
                    if (ecb.Msg != "" && ecb.Msg != null)
                        return false;
                    ISYS.Start_Concording_Run(ref ecb);
                    // The de-concord result is what the caller gets, after Complete_DeConcording
                    // and closing the run finish inside the same open database.
                    bool ret = ISYS.DeConcord_From_File(filename, ref ecb);
                    ISYS.Complete_DeConcording(ref ecb);
                    ISYS.Close_Concording_Run(ref ecb);
                    ISYS.Close_Database(ref ecb);
                    return ret;
                }
            }
            catch (Exception e)
            {
                InfoLog.AppendMessage(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// For chm names membership is only the presence of a same-named entry in the index folder;
        /// for others the engine lookup must return a positive document id. Any exception, such as
        /// from a name shorter than three characters, gives false.
        /// </summary>
        internal bool FileInIndex(string filename)
        {
            Error_Control_Block ecb = new Error_Control_Block();
            int docId = 0;

            try
            {
                if (filename.Substring(filename.Length - 3) == "chm")
                {
                    FileInfo info = new FileInfo(filename);
                    if (File.Exists(Path.Combine(mIsysIndexPath, info.Name)))
                        docId = 1;
                }
                else
                {
                    ISYS.Switch_Instance(mIsysInstance, ref ecb);
                    ISYS.Open_Database(@mIsysIndexPath, 0, ref ecb);
                    docId = ISYS.Lookup_Document_By_Name(filename, ref ecb);
                    ISYS.Close_Database(ref ecb);
                }
                return (docId > 0) ? true : false;
            }
            catch (Exception e)
            {
                InfoLog.AppendMessage(e.ToString());
                return false;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~IsysUtilities()
        {
            Dispose(false);
        }

        /// <summary>
        /// Runs the same steps from Dispose and from the finalizer; the instance must be switched
        /// to before Close_Instance acts on it, and errors are swallowed so finalization never
        /// throws.
        /// </summary>
        protected virtual void Dispose(bool Disposing)
        {
            Error_Control_Block ecb = new Error_Control_Block();
            if (mIsysInstance == 0)
                return;

            try
            {
                ISYS.Switch_Instance(mIsysInstance, ref ecb);
                ISYS.Close_Instance(ref ecb);
            }
            catch
            {
            }
        }

        #endregion
    }

    /// <summary>
    /// Process-wide holder of the loaded engine library and its folder, shared by every
    /// IsysUtilities so the library is loaded once.
    /// </summary>
    internal class  InitializeIsysHelper
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FreeLibrary(IntPtr hModule);

        private static IntPtr mIsysDllPtr = IntPtr.Zero;
        private static string mInstallPath = string.Empty;
        private static int kUTF8CodePage = 65001;     // UTF-8
        private const string mAcadIsysLicense = "<ISYS_LICENSE_KEY>";

        public static string InstallPath { get { return mInstallPath; } }

        /// <summary>
        /// Returns a new engine instance number, or 0 when the library cannot be loaded or anything
        /// throws. The library is sought in the common program files subfolder, then under the
        /// folder named by ADSKSHARED; if both fail, the given path is kept only as InstallPath and
        /// no instance starts. Later calls reuse the loaded library and only start another
        /// instance.
        /// </summary>
        public static short InitializeIsys(string installPath)
        {
            Instance_Status_Block isb = new Instance_Status_Block();
            Error_Control_Block ecb = new Error_Control_Block();
            short nInstance = 0;

            isb.Licensee_ID1 = mAcadIsysLicense;
            isb.Licensee_ID2 = '\0' + "\tacad.exe";

            try
            {
                if (mIsysDllPtr == IntPtr.Zero)
                {
                    // Updated for robustness of dll searching on 64-bit OS
                    // first check the Autodesk Shared folder for installed ISYS
                    mInstallPath = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles);
                    if (mInstallPath != null || mInstallPath != string.Empty)
                        mInstallPath += "\\Autodesk Shared\\ISYS8\\";

                    mIsysDllPtr = LoadLibrary(mInstallPath + "ISYS8.DLL");
                    if (mIsysDllPtr == IntPtr.Zero) // try the ADSKSHARED env var location
                    {
                        mInstallPath = Environment.ExpandEnvironmentVariables("%ADSKSHARED%\\ISYS8\\");
                        mIsysDllPtr = LoadLibrary(mInstallPath + "ISYS8.DLL");
                    }

                    if (mIsysDllPtr == IntPtr.Zero)
                    {
                        mInstallPath = installPath;
                    }
                }
                if (mIsysDllPtr != IntPtr.Zero)
                {
                    // Disabled call trace by default to avoid lots of permission issues, particularly on production environments.
                    IntPtr pMode = new IntPtr(0);
                    IntPtr pCategory = new IntPtr(2);

                    // ISYS debugging can be enabled using the ISYS_DEBUG environment variable (1 = enable, 0 = disable)
                    if (System.Environment.GetEnvironmentVariable("ISYS_DEBUG") == "1")
                    {
                        pMode = new IntPtr(2);
                        pCategory = new IntPtr(0);
                    }


                    StringBuilder path = new StringBuilder(System.Environment.CurrentDirectory);
                    ISYS.Set_Engine_Call_Tracing(pMode, pCategory, ref path);

                    // The status block carrying the license fields and the folder chosen above are
                    // passed in; the new instance number comes back through nInstance.
                    ISYS.Init_Instance(IntPtr.Zero, mInstallPath, ref isb, ref nInstance, ref ecb);

                    //set API Charset to utf8
                    ISYS.Set_API_Charset(kUTF8CodePage, ref ecb);
                }
                return nInstance;
            }
            catch (Exception e)
            {
                InfoLog.AppendMessage(e.ToString());
                return 0;
            }
        }

        /// <summary>
        /// Releases only the library loaded by InitializeIsys; engine instances are closed
        /// separately by IsysUtilities.Dispose.
        /// </summary>
        public static void DisposeIsys()
        {
            if (mIsysDllPtr != IntPtr.Zero)
                FreeLibrary(mIsysDllPtr);
        }

        ~InitializeIsysHelper()
        {
            DisposeIsys();
        }
    }
}
