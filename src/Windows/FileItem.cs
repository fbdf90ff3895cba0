/*
 * Holds one file entry for a list: its full path, an optional document title that becomes the
 * header, a pinned flag, access time, preview image and tooltip text. The file's last-write time
 * is read from disk only when ModifiedDate is first requested, then cached until PathName is set
 * again. The tooltip-loaded flag starts false in every constructor and changes only through its
 * setter.
 */
using System;
using System.IO;

namespace Autodesk.Windows
{
    internal class FileItem : ActionItem
    {
        /// <summary>
        /// Path and title stay null here, so a ModifiedDate read calls File.Exists(null), which
        /// returns false and yields the current time.
        /// </summary>
        public FileItem() { mbToolTipInfoLoaded = false; }
        /// <summary>
        /// Each of these shorter constructors passes its missing values to the four-argument one:
        /// an empty title, not pinned, and DateTime.MinValue as the access time.
        /// </summary>
        public FileItem(string fullPath)
            : this(fullPath, "", false, DateTime.MinValue)
        { }
        public FileItem(string fullPath, string docTitle)
            : this(fullPath, docTitle, false, DateTime.MinValue)
        { }
        public FileItem(string fullPath, bool pinned, DateTime accessTime)
            : this(fullPath, "", pinned, accessTime)
        { }

        public FileItem(string fullPath, string docTitle, bool pinned, DateTime accessTime)
        {
            mbPinned = pinned;
            msFullPathName = fullPath;
            msDocumentTitle = docTitle;
            // Only the exact empty string falls back to the file name with its extension, so
            // "C:\Docs\plan.txt" gives "plan.txt"; a null title is stored as a null header.
            Header = (docTitle == "" ? Path.GetFileName(msFullPathName) : docTitle);
            mAccessTime = accessTime;
            mbToolTipInfoLoaded = false;
            mbModifiedDateValid = false;
        }

        public string PathName
        {
            get { return msFullPathName; }
            // Clearing the flag makes the next ModifiedDate read query the new path instead of
            // returning the old file's time.
            set { msFullPathName = value; mbModifiedDateValid = false; }
        }
        public string DocTitle
        {
            get { return msDocumentTitle; }
        }
        public DateTime AccessTime { get { return mAccessTime; } set { mAccessTime = value; } }
        public System.Windows.Media.Imaging.BitmapSource Preview { get { return mPreview; } set { mPreview = value; } }
        public DateTime ModifiedDate
        {
            get
            {
                // The disk is hit once; later reads return the cached value even if the file
                // changes on disk.
                if (!mbModifiedDateValid)
                {
                    if (File.Exists(msFullPathName))
                    {
                        mModifiedDate = File.GetLastWriteTime(msFullPathName);
                    }
                    else
                    {
                        // A missing file reports the moment of this first read, and that time
                        // stays cached until the path is changed.
                        mModifiedDate = DateTime.Now;
                    }
                    mbModifiedDateValid = true;
                }
                return mModifiedDate;
            }
        }
        public string VersionInfo { get { return msVersionInfo; } set { msVersionInfo = value; } }
        public string LastSaveBy { get { return msLastSaveBy; } set { msLastSaveBy = value; } }
        public string CurrentlyOpenBy { get { return msCurrentlyOpenBy; } set { msCurrentlyOpenBy = value; } }
        public bool IsToolTipInfoLoaded { get { return mbToolTipInfoLoaded; } set { mbToolTipInfoLoaded = value; } }

        private string msFullPathName;
        private DateTime mAccessTime;
        private System.Windows.Media.Imaging.BitmapSource mPreview;
        private DateTime mModifiedDate;
        private string msVersionInfo;
        private string msLastSaveBy;
        private string msCurrentlyOpenBy;
        private string msDocumentTitle;
        private bool mbToolTipInfoLoaded;
        private bool mbModifiedDateValid;
    }
}
