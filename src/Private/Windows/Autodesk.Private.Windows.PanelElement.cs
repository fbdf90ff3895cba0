/*
 * Pairs a child of the panel list with the RibbonPanelControl found inside it, so the measuring
 * code can reach both without searching the visual tree again. The control is fixed at
 * construction, while the element can still be replaced.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.Private.Windows
{
    class PanelElement
    {
        private FrameworkElement mElement;
        private RibbonPanelControl mPanelControl;

        public PanelElement(FrameworkElement elem, RibbonPanelControl panelCtrl)
        {
            Element = elem;
            PanelControl = panelCtrl;
        }

        public FrameworkElement Element
        {
            get { return mElement; }
            set
            {
                mElement = value;
            }
        }

        public RibbonPanelControl PanelControl
        {
            get { return mPanelControl; }
            private set { mPanelControl = value; }
        }
    }
}
