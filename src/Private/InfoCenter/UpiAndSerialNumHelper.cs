/*
 * Parses a '|'-delimited client information string into a ClientInfo and gets XML from a native
 * UPI library. ParseClientInfo fills fields by position and adds a user id read from
 * configuration. GetUpiXml loads the library from a given directory, calls its exported function
 * with a config file path, and caches the result for the process. Any failure yields a fixed error
 * XML that is cached too, so later calls return it without retrying.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using ClientInfo = Autodesk.Private.InfoCenter.SubAwareSource.ClientInfo;
using System.IO;

namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// Helper class to expose UPI and SerialNumber
    ///     
    /// </summary>
    class UpiAndSerialNumHelper
    {

        #region native method declaration
        /// <summary>
        /// LoadLibrary, GetProcAddress and FreeLibrary let the library path be chosen at run time.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string dllname);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procname);

        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);
        #endregion

        /// <summary>
        /// Cdecl export that takes a BSTR path and returns a BSTR pointer, which the caller must
        /// free.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr GetUpiValueFunc([MarshalAs(UnmanagedType.BStr)] string path);

        private const string kSearchServiceUrlRoot = @"InfoCenter\CommCenter";
        private const string kSearchServiceUrlKey = "SearchServiceUrl";
        private const string kUpiGetValueFunc = "getUPIValue";

        private const string kUpiConfigFile = "Upiconfig.xml";
        private const string kUpiDllName = "Upi.dll";
        
        /// <summary>
        /// Empty means not yet fetched; any other value, including the error XML, is returned as
        /// is.
        /// </summary>
        private static string mCacheUpiValueXml = string.Empty;
        private static string mUpiErrorString = @"<upivalue><errors><error element=""upivalue"" value=""Can't find UPI.dll"" id=1 /></errors></upivalue>";
        
        // SubAware Config
        private const string kSubAwareUserIdPath = @"SOFTWARE\AUTODESK\SubscriptionCenter\Profile";
        private const string kSubAwareUserIdKey = "UserID";
        private const string kClientInfoDisabled = "DISABLED";

        internal static ClientInfo ParseClientInfo(string clientInfoString)
        {
            ClientInfo info = new ClientInfo();

            // Null, empty or "DISABLED" input gives a ClientInfo with default fields.
            if (string.IsNullOrEmpty(clientInfoString) || clientInfoString == kClientInfoDisabled)
            {
                return info;
            }
        

            // Each non-empty section is in the format "[xxx] | [yyy] | ...". The following line uses regular expression to split these sections;
            // the "(\|)" will add a '|' the the returned list as well.
            string[] sections = System.Text.RegularExpressions.Regex.Split(clientInfoString, "(\\|)");
            // [LineCode] | [Version] | [ReleaseType] | [Language] | [SN] | [UPIDLL-PATH | [userID] | [emailadd] | [UPIconfig xml]


            info.lineCode = sections[0];         // LineCode###,LineCodeMain###
            // The capturing group keeps each '|' as its own element, so fields sit at even
            // indexes: "A|R21|B|en|SN|C:\x" splits into A, |, R21, |, B, |, en, |, SN, |, C:\x. At
            // least six fields are needed to reach index 10.
            info.version = sections[2];          // R21, R19, R18, R17
            info.releaseType = sections[4];
            info.language = sections[6];        // only used by search info
            info.serialNum = sections[8];       // posted serial number
            info.UpiDllPath = sections[10];      // path to the DLL

            string autodeskid = "";
            try
            {
                ConfigManager configManager = new ConfigManager(kSubAwareUserIdPath, false);
                // Reads UserID with an empty default; any exception is logged and leaves the id
                // empty.
                autodeskid = (String)configManager.ReadProperty(null, kSubAwareUserIdKey, autodeskid);
            }
            catch (Exception ex)
            {
                InfoLog.AppendMessage(ex.ToString());
                autodeskid = "";
            }

            info.userid = autodeskid;
            
            return info;
        }
            
        /// <summary>
        /// calls UPI.dll to acquire UPI string; if
        /// UPI.dll is not present, return the error string
        /// </summary>
        public static string GetUpiXml(string upiDllPath)
        {
            IntPtr hMod = IntPtr.Zero;
            // A cached value, even the error XML, skips every native call.
            if (mCacheUpiValueXml != string.Empty)
            {
                return mCacheUpiValueXml;
            }

            try
            {
                // Adds a trailing backslash so file names can be appended: "C:\Upi" becomes
                // "C:\Upi\". An empty path throws here and yields the error XML.
                if (upiDllPath[(upiDllPath.Length -1 )] != '\\') 
                {
                    upiDllPath += "\\"; 
                }

                if (!Directory.Exists(upiDllPath))
                {
                    throw new Exception("GetUpiXml: Directory not found: " + upiDllPath);
                }

                string upiDllFilePath = upiDllPath + UpiAndSerialNumHelper.kUpiDllName;
                if (!File.Exists(upiDllFilePath))
                {
                    throw new FileNotFoundException("GetUpiXml: Upi.dll file not found");
                }

                // Loaded by full path from the checked directory; the handle is released in the
                // finally block.
                hMod = UpiAndSerialNumHelper.LoadLibrary(upiDllFilePath);
                if (hMod == IntPtr.Zero)
                {
                    throw new Exception("GetUpiXml: Unable to LoadLibrary on  UPI.dll");
                }

                IntPtr proc = UpiAndSerialNumHelper.GetProcAddress(hMod, UpiAndSerialNumHelper.kUpiGetValueFunc);
                if (proc == IntPtr.Zero)
                {
                    throw new Exception("GetUpiXml: GetProcAddress failed");
                }

                // Binds the export to the managed delegate so it can be called like a method.
                GetUpiValueFunc getUpiValue = (GetUpiValueFunc) Marshal.GetDelegateForFunctionPointer(proc, typeof(GetUpiValueFunc));
                if (getUpiValue == null)
                {
                    throw new Exception( "GetUpiXml: cannot Marshal GetUpiValueFunc from ProcAddess");
                }

                    // set up to input .xml parameters
                    string upiXmlFilePath = upiDllPath + UpiAndSerialNumHelper.kUpiConfigFile;
                    if (!File.Exists(upiXmlFilePath))
                    {
                        throw new Exception("GetUpiXml: Upi Xml Config file does not exist");
                    }

                    // The config file path is marshalled as a BSTR.
                    IntPtr ret = getUpiValue(upiXmlFilePath);
                   
                    // Copies the native BSTR into a managed string; a zero pointer gives null.
                    string stringRet = Marshal.PtrToStringBSTR(ret);
                    if (stringRet == null || stringRet == "")
                    {
                        throw new Exception("GetUpiXml: Upi XML Config file invalid");
                    }

                    // The copied string is cached before the native buffer is freed.
                    mCacheUpiValueXml = stringRet;                   // we can also cache the result here, since it shouldnt change over program run time.

                // The delegate returns ownership of the BSTR, so it is released after copying.
                Marshal.FreeBSTR(ret);
                return mCacheUpiValueXml;
            }
                
            catch (System.Exception e)
            {
                // Every failure caches the error XML, so later calls return it without retrying
                // the load.
                mCacheUpiValueXml = mUpiErrorString;
                InfoLog.AppendMessage(e.Message);
                return mCacheUpiValueXml;    // cache the error value
            }
            finally
            {
                if (hMod != IntPtr.Zero)
                {
                    // Unloads the library on success and failure alike; the result was already
                    // copied into a managed string.
                    UpiAndSerialNumHelper.FreeLibrary(hMod);
                }
            }
        }
    }
}
