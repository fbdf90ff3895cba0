using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Autodesk.Windows
{
    /// <summary>
    /// One row of the menu browser's recent pane: a recent file, an opened file or a recent action,
    /// with the groups it falls in (by date and by file type) and the images and number it shows.
    /// </summary>
    internal class RecentRecord
    {
        internal enum RecordType
        {
            RecentFile,
            OpenFile,
            RecentAction,
        }

        public RecentRecord(object menuItem, RecordType type, string header, int index, string timeGroup,
            string fileTypeGroup, ImageSource fileImage, ImageSource pinImage, bool isActive,
            int previewSize, int previewSizeIndex)
        {
            mMenuItem = menuItem as MenuBrowserMenuItem;
            mType = type;
            msHeader = header;
            mnRecordIndex = index;
            msFileTime = timeGroup;
            msFileType = fileTypeGroup;
            FileImage = fileImage;
            PinImage = pinImage;
            mbIsActive = isActive;
            PreviewSize = previewSize;
            PreviewSizeIndex = previewSizeIndex;
            ResetNumberTextFromIndex();
        }

        public MenuBrowserMenuItem MenuItem { get { return mMenuItem; } }
        public RecordType Type { get { return mType; } }
        public string Header { get { return msHeader; } }
        public int RecordIndex { get { return mnRecordIndex; } }
        // Group names of the "group by date" and "group by type" views.
        public string FileTime { get { return msFileTime; } }
        public string FileType { get { return msFileType; } }
        public bool IsActive { get { return mbIsActive; } }
        public ImageSource FileImage { get; set; }
        public ImageSource PinImage { get; set; }
        public int PreviewSize { get; set; }
        public int PreviewSizeIndex { get; set; }
        public string NumberText { get; set; }

        /// <summary>
        /// Numbers the record by its place in the ordered list, from 1.
        /// </summary>
        public void ResetNumberTextFromIndex()
        {
            NumberText = (mnRecordIndex + 1).ToString();
        }

        private MenuBrowserMenuItem mMenuItem;
        private RecordType mType;
        private string msHeader;
        private int mnRecordIndex;
        private string msFileTime;
        private string msFileType;
        private bool mbIsActive;
    }

    internal class RecentRecordCollection : ObservableCollection<RecentRecord>
    {
    }
}
