/*
 * Exposes the key-tip-active state attached through RibbonItemStyle as a plain property, reading
 * and writing that attached value on this control.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace Autodesk.Private.Windows
{
    internal class RibbonItemsControl : ItemsControl
    {
        public bool IsItemKeyTipActive
        {
            get
            {
                return RibbonItemStyle.GetIsItemKeyTipActive(this);
            }
            set
            {
                RibbonItemStyle.SetIsItemKeyTipActive(this, value);
            }
        }
    }
}
