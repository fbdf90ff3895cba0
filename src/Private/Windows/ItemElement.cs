/*
 * Wraps one child in a panel row and finds the parts that PanelView needs by searching its visual
 * descendants. If the child's DataContext is a RibbonRowPanel, it finds the nested PanelView, so
 * PanelView recurses into it. Otherwise it finds the RibbonItemControl container, which takes the
 * width limits and style flags. The separator border is found lazily on first use.
 */
using System;
using System.Diagnostics;
using System.Linq;

using System.Windows;

using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    internal class ItemElement
    {
        private FrameworkElement mElement;
        private RibbonItemControl mContainer;
        private PanelView mSubPanel;
        private SeparatorBorder mSeparatorBorder;

        /// <summary>
        /// A null element throws ArgumentNullException.
        /// </summary>
        internal ItemElement(FrameworkElement elem)
        {
            if (elem == null)
            {
                throw new ArgumentNullException("elem");
            }

            Element = elem;
        }

        internal FrameworkElement Element
        {
            get
            {
                return mElement;
            }
            // Setting a new element clears the container and then looks it up again.
            set
            {
                mElement = value;
                mContainer = null;
                mSubPanel = null;
                mSeparatorBorder = null;

                if (mElement != null)
                {
                    // If a row panel, need to unpack the panel view that is inside to 
                    // use for calcul(stored in the DataContext)
                    if (mElement.DataContext is RibbonRowPanel)
                    {
                        // A row-panel element must contain a PanelView; if none is found, this
                        // asserts and throws InvalidOperationException.
                        mSubPanel = RibbonUtil.GetDescendantByType(mElement, typeof(PanelView)) as PanelView;
                        if (mSubPanel == null)
                        {
                            Debug.Assert(false, "Unable to get PanelView from UIElement");
                            throw new InvalidOperationException("Unable to get PanelView from UIElement");
                        }
                    }
                    else
                    {
                        mContainer = RibbonUtil.GetDescendantByType(mElement, typeof(RibbonItemControl)) as RibbonItemControl;
                    }
                }
            }
        }

        internal SeparatorBorder SeparatorBorder
        {
            get
            {
                // The result is cached once found; while no border is found, the search runs again
                // on each call.
                if ((mSeparatorBorder == null) && (mElement != null))
                {
                    mSeparatorBorder = RibbonUtil.GetDescendantByType(mElement, typeof(SeparatorBorder)) as SeparatorBorder;
                }
                return mSeparatorBorder;
            }
        }

        internal RibbonItemControl Container
        {
            get
            {
                return mContainer;
            }
        }

        /// <summary>
        /// Width limits and style flags go on the container when one was found, otherwise on the
        /// element itself.
        /// </summary>
        internal FrameworkElement ContainerOrElement
        {
            get
            {
                if (mContainer == null)
                {
                    return this.mElement;
                }
                else
                {
                    return this.mContainer;
                }
            }
        }

        internal PanelView SubPanel
        {
            get
            {
                return mSubPanel;
            }
        }

        internal Boolean IsSubPanel
        {
            get
            {
                return mSubPanel != null;
            }
        }

        internal Boolean IsSeparator
        {
            get
            {
                // True when the element's DataContext is a RibbonSeparator.
                return mElement != null &&
                    mElement.DataContext is RibbonSeparator;
            }
        }
    }
}
