using System.IO;
using Autodesk.Internal.InfoCenter;
namespace Autodesk.Private.InfoCenter
{
    ///<summary>
    /// Class that handles all errors/warnings and informational output from Info Center
    ///</summary>
    class InfoLog
    {
        private static InfoLog mInstance = new InfoLog();
        //Should be thread safe by C# spec
        private static StreamWriter mWriter;

        private InfoLog()
        {
            string logFilePath = "";
            ICommunicationCenterConnector connector = PaletteMgr.CommCenterConnector;

            if (connector == null)
            {
                mWriter = null;
                return;
            }

            try
            {
                logFilePath = connector.GetProductProfile().UserDataFilePath;

                if (!Directory.Exists(logFilePath))
                    Directory.CreateDirectory(logFilePath);

                logFilePath = Path.Combine(connector.GetProductProfile().UserDataFilePath, "InfoCenter.log");

                bool append = true;
                if (File.Exists(logFilePath))
                {
                    // "File Size > 100 Kb; Delete the file. We Do not want to use too 
                    // much client space.
                    FileInfo fi = new FileInfo(logFilePath);
                    if (fi.Length > 100 * 1000)
                        append = false;
                }

                mWriter = new StreamWriter(logFilePath, append);

            }
            catch
            {
                mWriter = null;
            }
        }

        /// <summary>
        /// Static method to append a message
        /// </summary>
        ///<param name="msg">string to append to Log. </param>
        public static void AppendMessage(string msg)
        {
            try 
            { 
                if (mInstance == null)
                    mInstance = new InfoLog();
                if (mWriter != null)
                {
                    mWriter.WriteLine(System.DateTime.Now.ToString() + ": " + msg);
                    mWriter.Flush();
                }
            }
            catch 
            {
            }
        }

        ///<summary>
        /// Disposes of the StreamWriter and kills the stream.  Needed if the user
        /// can change the log file name at runtime.
        ///</summary>
        public static void DisposeWriter()
        {
            if (mInstance != null && mWriter != null)
            {
                mWriter.Close();
                mInstance = null;
                mWriter.Dispose();
            }

        }
        
    }
}
