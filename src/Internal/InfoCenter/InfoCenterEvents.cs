/*
 * Event argument types for help requests, profile changes and info-center launches. HelpEventArgs
 * takes one of two shapes chosen by its constructor, while the other two types simply carry values
 * set by whoever raises the event.
 */
using System;
using System.Windows.Forms;

namespace Autodesk.Internal.InfoCenter
{
    [Autodesk.Windows.InternalUseOnly]
    public class HelpEventArgs : EventArgs
    {
        string mUri;
        string mChmFilename;
        string mTopic;
        bool bIsChmFile;

        /// <summary>
        /// CHM form: IsChmFile is true and Uri is set to the empty string.
        /// </summary>
        internal HelpEventArgs(string filename, string topic)
        {
            mTopic = topic;
            mChmFilename = filename;
            bIsChmFile = true;
            mUri = string.Empty;
        }
        /// <summary>
        /// URI form: IsChmFile is false and both CHM fields are empty strings, so readers should
        /// branch on IsChmFile rather than test for null.
        /// </summary>
        internal HelpEventArgs(string uri)
        {
            mUri = uri;
            bIsChmFile = false;
            mTopic = string.Empty;
            mChmFilename = string.Empty;
        }
        [Autodesk.Windows.InternalUseOnly]
        public string ChmFilename { get { return mChmFilename; } }
        [Autodesk.Windows.InternalUseOnly]
        public string Topic { get { return mTopic; } }
        [Autodesk.Windows.InternalUseOnly]
        public string Uri { get { return mUri; } }
        [Autodesk.Windows.InternalUseOnly]
        public bool IsChmFile { get { return bIsChmFile; } }
    }
    [Autodesk.Windows.InternalUseOnly]
    public class ProfileChangedEventArgs : EventArgs
    {
        string mNewProfileRegKey;
        [Autodesk.Windows.InternalUseOnly]
        public ProfileChangedEventArgs(string newProfileRegKey)
        {
            mNewProfileRegKey = newProfileRegKey;
        }
        [Autodesk.Windows.InternalUseOnly]
        public string ProfileRegKey 
        { 
            get 
            {
                // Returns a new string instance on each read; string.Copy throws
                // ArgumentNullException if the key given to the constructor was null.
                return string.Copy(mNewProfileRegKey); 
            }
        }
    }
    [Autodesk.Windows.InternalUseOnly]
    public class IcLaunchEventArgs : EventArgs
    {
        [Autodesk.Windows.InternalUseOnly]
        public int mIcType;
        [Autodesk.Windows.InternalUseOnly]
        public string mGroup;
        [Autodesk.Windows.InternalUseOnly]
        public string mCategory;
        [Autodesk.Windows.InternalUseOnly]
        public string mTitle;
        [Autodesk.Windows.InternalUseOnly]
        public string mUrl;
    }
}
