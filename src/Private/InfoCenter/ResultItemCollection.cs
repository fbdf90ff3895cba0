using System;
using System.Collections.ObjectModel;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// A collection of ResultItem.
    /// <b>This is a private class.  Do not use.</b>
    /// </summary>
    /// <seealso cref="Autodesk.Internal.InfoCenter.ResultItem"/>
    [Autodesk.Windows.InternalUseOnly]
    public class ResultItemCollection : Collection<ResultItem>
    {
        private string mDidYouMeanStr = null;

        private string mGroup;
        private string mCategory;
        private int mResultsPerPage;

        /// <summary>
        /// Create a ResultItem collection.
        /// <b>This is a private method.  Do not use.</b>
        /// </summary>
        /// <param name="group">the group of which the results belong to</param>
        /// <param name="category">the category of the results</param>
        [Autodesk.Windows.InternalUseOnly]
        public ResultItemCollection(String group, String category)
        {
            if (group != null)
                mGroup = group;
            else
                mGroup = "";

            if (category != null)
                mCategory = category;
            else
                mCategory = "";

            mResultsPerPage = 5;
        }

        /// <summary>
        /// Create a ResultItem collection.
        /// <b>This is a private method.  Do not use.</b>
        /// </summary>
        /// <param name="group">the group of which the results belong to</param>
        /// <param name="category">the category of the results</param>
        /// <param name="resultsPerPage">the number of results per page</param>
        [Autodesk.Windows.InternalUseOnly]
        public ResultItemCollection(String group, String category, int resultsPerPage) : this(group,category)
        {
            mResultsPerPage = resultsPerPage;
        }

        /// <summary>
        /// Gets and sets the group.
        /// <b>This is a private property.  Do not use.</b>
        /// </summary>
        [Autodesk.Windows.InternalUseOnly]
        public string Group
        {
            get { return mGroup; }
            set { mGroup = value; }
        }

        /// <summary>
        /// Gets and sets the category.
        /// <b>This is a private property.  Do not use.</b>
        /// </summary>
        [Autodesk.Windows.InternalUseOnly]
        public string Category
        {
            get { return mCategory; }
            set { mCategory = value; }
        }

        /// <summary>
        /// Gets and sets number of results per page.
        /// <b>This is a private property.  Do not use.</b>
        /// </summary>
        [Autodesk.Windows.InternalUseOnly]
        public int ResultsPerPage
        {
            get { return mResultsPerPage; }
            set { mResultsPerPage = value; }
        }

        internal string DidYouMeanStr
        {
            get { return mDidYouMeanStr; }
            set { mDidYouMeanStr = value; }
        }
    }
}
