/*
 * A ribbon item that holds an arbitrary Content object, which CopyFrom carries over.
 */
using System.Windows;
using Autodesk.Windows;
using System.Windows.Controls.Primitives;

namespace Autodesk.Internal.Windows
{
    public class RibbonCompositeItem : RibbonItem
    {
        public RibbonCompositeItem()
        {
        }

        public object Content { get; set; }

        /// <summary>
        /// Base properties are copied from any source, but Content only when the source is also a
        /// composite; otherwise Content is left unchanged.
        /// </summary>
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);

            RibbonCompositeItem composite = source as RibbonCompositeItem;
            if (composite == null)
            {
                return;
            }

            Content = composite.Content;
        }
    }
}
