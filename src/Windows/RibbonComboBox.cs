/*
 * A WPF combo box that reports each opening and closing of its drop-down to RibbonPopupServices,
 * then passes the same event on to the associated ribbon item when that item implements
 * IRibbonPopup. The item is taken from the inheritable RibbonItem property first and from
 * DataContext second, so a combo box that only receives its item through data binding still
 * notifies it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace Autodesk.Windows
{
    public class RibbonComboBox : ComboBox
    {
        // Dependency properties
        public static readonly DependencyProperty RibbonItemProperty;
        static RibbonComboBox()
        {
            // Inherits lets elements below the combo box read the same RibbonItem without setting
            // it themselves; the layout flags make a new value re-measure and re-arrange both this
            // control and its parent.
            RibbonItemProperty = DependencyProperty.Register("RibbonItem", typeof(RibbonItem), typeof(RibbonComboBox), new FrameworkPropertyMetadata((RibbonItem)null,
                FrameworkPropertyMetadataOptions.AffectsMeasure | 
                FrameworkPropertyMetadataOptions.AffectsArrange | 
                FrameworkPropertyMetadataOptions.AffectsParentMeasure | 
                FrameworkPropertyMetadataOptions.AffectsParentArrange | 
                FrameworkPropertyMetadataOptions.Inherits));
        }

        public RibbonComboBox() :
            base()
        {

        } // RibbonComboBox

        public RibbonItem RibbonItem
        {
            get
            {
                return (RibbonItem)this.GetValue(RibbonItemProperty);
            }
            set
            {
                this.SetValue(RibbonItemProperty, value);
            }
        } // RibbonItem

        protected override void OnDropDownOpened(EventArgs e)
        {
            // The base handler runs before anyone is notified, so popup services and the item see
            // the combo box already in its opened state.
            base.OnDropDownOpened(e);

            RibbonPopupServices.FirePopupOpenedEvent(this);

            IRibbonPopup popupItem = GetIRibbonPopup();
            if (popupItem != null)
                popupItem.OnOpened(e);
        } // OnDropDownOpened

        protected override void OnDropDownClosed(EventArgs e)
        {
            // Closing follows the same order as opening: base first, then popup services, then the
            // item.
            base.OnDropDownClosed(e);

            RibbonPopupServices.FirePopupClosedEvent(this);

            IRibbonPopup popupItem = GetIRibbonPopup();
            if (popupItem != null)
                popupItem.OnClosed(e);
        } // OnDropDownClosed

        /// <summary>
        /// A RibbonItem set on this control wins over DataContext even when that item is not an
        /// IRibbonPopup; in that case null is returned and DataContext is never consulted. Null is
        /// also returned when neither source holds a RibbonItem.
        /// </summary>
        private IRibbonPopup GetIRibbonPopup()
        {
            RibbonItem item = RibbonItem;
            if (item == null)
                item = DataContext as RibbonItem;

            if (item == null)
                return null;

            return item as IRibbonPopup;
        } // GetIRibbonPopup
    } // RibbonComboBox
} // Autodesk.Windows
