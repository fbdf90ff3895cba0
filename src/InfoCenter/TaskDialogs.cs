/*
 * Shows a task dialog, chosen by key from a XAML resource file, with text variables filled in from
 * a map. The dialog is owned by the given window handle, or by the host application's window when
 * none is given. The constants are the keys that callers pass as dictionaryKey.
 */
using System;
using System.Windows;
using Autodesk.Windows;
using System.Collections.Generic;
using Autodesk.Private.InfoCenter;

namespace Autodesk.InfoCenter
{
    internal class TaskDialogs
    {
        private static Uri mSource;

        private static Uri Source
        {
            get
            {
                // The URI is built on first use and then reused by every later call.
                if (mSource == null)
                    mSource = new Uri("/AlneRa;component/InfoCenter/InfoCenterTaskDialogs.xaml", UriKind.RelativeOrAbsolute);
                return mSource;
            }
        }

        public static int ShowTaskDialog(string dictionaryKey, Dictionary<string, string> varMap, IntPtr owner)
        {
            TaskDialog task = TaskDialog.CreateFromFile(Source, dictionaryKey, varMap);
            
            if (owner == IntPtr.Zero)
            {
                owner = HostApplicationWindow.Window.Handle;
            }

            // If no dialog was created from the key, Cancel is returned and nothing is shown.
            return task != null ? task.Show(owner) : (int)TaskDialogResult.Cancel;
        }
    
		public const string CanNotFindFile = "InfoCenter.CanNotFindFile";
		public const string SearchIndex = "InfoCenter.SearchIndex";
		public const string RemoveListItem = "InfoCenter.RemoveListItem";
		public const string RSSFeedNotFound = "InfoCenter.RSSFeedNotFound";
		public const string RSSFeedConfirmation = "InfoCenter.RSSFeedConfirmation";
		public const string SearchLocationExists = "InfoCenter.SearchLocationExists";
		public const string RSSFeedExists = "InfoCenter.RSSFeedExists";
    }
}
