using System;
using System.Diagnostics;

namespace Autodesk.Internal.InfoCenter
{
    /// <summary>
    /// One result of a source: a link shown in the palettes, balloons and favorites. Favorites
    /// are stored by reflecting over the public properties, so every public property has a public
    /// setter and a type the registry store can convert. Two items are equal when their title,
    /// address, group and category agree.
    /// </summary>
    [Autodesk.Windows.InternalUseOnly]
    public class ResultItem
    {
        internal string mCustomIconName = "";

        public ResultItem()
        {
            Type = ResultType.WebUrl;
            Timestamp = DateTime.MinValue;
            IsLink = true;
        }

        public string Title { get; set; }
        public string TooltipText { get; set; }
        public string Group { get; set; }
        public string Category { get; set; }
        public string Keyword { get; set; }
        public Uri Uri { get; set; }
        public ResultType Type { get; set; }
        /// <summary>DateTime.MinValue means the item has no date.</summary>
        public DateTime Timestamp { get; set; }
        public bool IsNew { get; set; }
        public bool IsFavorite { get; set; }
        public bool InFavoritesPanel { get; set; }
        public bool IsLink { get; set; }

        public string CustomIconName
        {
            get { return mCustomIconName; }
            set { mCustomIconName = value; }
        }

        public event EventHandler<ResultClickEventArgs> ResultClicked;

        public virtual string GetToolTip()
        {
            return TooltipText;
        }

        /// <summary>
        /// Hands the click to the ResultClicked subscribers; with none, opens the item by its type
        /// (web address or local file through the shell, a help file through the help handler)
        /// and reports the launch.
        /// </summary>
        public void OnResultClicked(ResultClickEventArgs e)
        {
            if (ResultClicked != null)
            {
                ResultClicked(this, e);
                return;
            }
            if (Uri == null)
                return;
            switch (Type)
            {
                case ResultType.WebUrl:
                    Process.Start(Uri.AbsoluteUri);
                    PaletteMgr.OnIcLaunch((int)IcType.kWeb, Group, Category, Title, Uri.ToString());
                    break;
                case ResultType.LocalFile:
                    Process.Start(Uri.IsFile ? Uri.LocalPath : Uri.OriginalString);
                    PaletteMgr.OnIcLaunch((int)IcType.kLocal, Group, Category, Title, Uri.ToString());
                    break;
                case ResultType.ChmFile:
                    // A help topic is written after the help file as "file.chm::/topic.html".
                    string path = Uri.IsFile ? Uri.LocalPath : Uri.OriginalString;
                    int sep = path.IndexOf("::", StringComparison.Ordinal);
                    string topic = sep < 0 ? string.Empty : path.Substring(sep + 2).Replace('\\', '/').TrimStart('/');
                    PaletteMgr.OnHelpClicked(new HelpEventArgs(sep < 0 ? path : path.Substring(0, sep), topic));
                    PaletteMgr.OnIcLaunch((int)IcType.kChm, Group, Category, Title, Uri.ToString());
                    break;
            }
        }

        public override bool Equals(object obj)
        {
            ResultItem other = obj as ResultItem;
            if ((object)other == null)
                return false;
            return Title == other.Title && Uri == other.Uri && Group == other.Group && Category == other.Category;
        }

        public override int GetHashCode()
        {
            return (Title ?? "").GetHashCode() ^ (Uri == null ? 0 : Uri.GetHashCode());
        }

        public static bool operator ==(ResultItem a, ResultItem b)
        {
            return (object)a == null ? (object)b == null : a.Equals(b);
        }

        public static bool operator !=(ResultItem a, ResultItem b)
        {
            return !(a == b);
        }
    }
}
