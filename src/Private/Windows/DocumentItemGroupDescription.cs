/*
 * Groups DocumentItem objects in a collection view by a mode fixed at construction, either a group
 * from the last access time or a group from the file extension.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Autodesk.Private.Windows
{
    internal class DocumentItemGroupDescription : GroupDescription
    {
        private Autodesk.Windows.DocumentGroupBy mDocumentGroupByType;

        public DocumentItemGroupDescription()
        {
            // With no argument, items are grouped by date.
            this.mDocumentGroupByType = Autodesk.Windows.DocumentGroupBy.Date;
        }

        public DocumentItemGroupDescription(Autodesk.Windows.DocumentGroupBy documentGroupByType)
        {
            this.mDocumentGroupByType = documentGroupByType;
        }

        public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
        {
            Autodesk.Windows.DocumentItem doc = item as Autodesk.Windows.DocumentItem;
            if (null != doc)
            {
                switch (this.mDocumentGroupByType)
                {
                    case Autodesk.Windows.DocumentGroupBy.Date:
                        return RibbonUtil.GetTimeGroup(doc.LastAccessTime);

                    case Autodesk.Windows.DocumentGroupBy.Type:
                        return RibbonUtil.GetFileTypeGroup(System.IO.Path.GetExtension(doc.FullName));
                }
            }

            // Non-DocumentItem items, and any mode other than Date or Type, get a null group name.
            return null;
        }
    }
}
