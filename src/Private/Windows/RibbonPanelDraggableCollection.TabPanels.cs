using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;
using Autodesk.Windows;
using Autodesk.Internal.Windows;
using Autodesk.Internal;
using Autodesk.Private.Windows;

namespace Autodesk.Private.Windows
{
	/// <summary>
    /// Represents the collection of panels in a RibbonTab that behaves in a special way when dragged.
    /// </summary>
    internal partial class RibbonPanelDraggableCollection : RibbonPanelCollection
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the RibbonPanelDraggableCollection class with the specific IRibbonControl and RibbonTab.
        /// </summary>
        /// <param name="ribbon">The control which hosts the tab.</param>
        /// <param name="tab">The tab associated with this collection.</param>
        internal RibbonPanelDraggableCollection(RibbonControl ribbon, RibbonTab tab)
            : base(tab)
        {
            if (ribbon == null)
            {
                throw new ArgumentNullException("ribbon", "ribbon cannot be null");
            }

            Ribbon = ribbon;
            Tab = tab;
        }

        #endregion Constructors
        #region Overrides
        /// <summary>
        /// Updates this collection so that it contains all the panels in the corresponding tab
        /// that have Tab.Name as their GroupTag.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// The source collection has no RibbonTab.
        /// </exception>
        protected override void InitializeHelper()
        {
            if (this.Tab == null)
            {
                throw new ArgumentOutOfRangeException("Collection's RibbonTab system property (Collection.Tab) is null");
            }

            string groupTag = this.Tab.Name;
            Predicate<RibbonPanel> pred = delegate(RibbonPanel panel)
            {
                if(!StringComparer.InvariantCultureIgnoreCase.Equals(panel.GroupTag, groupTag))
                {
                    return false;
                }
                if (panel.IsFloating)
                {
                    System.Diagnostics.Debug.Assert(
                       this.FloatingFrame == null ||
                       ReferenceEquals(this.FloatingFrame, panel.FloatingFrame));

                    if (this.FloatingFrame == null)
                    {
                        this.mFloatingFrame = panel.FloatingFrame;
                    }
                    return this.FloatingFrame == null || ReferenceEquals(this.FloatingFrame, panel.FloatingFrame);
                }
                return true;
            };
            RibbonUtil.CopyCollectionIf(this.Ribbon.Panels, this, pred);
        }


        #endregion

    }

}
