/*
 * Declares an inheritable bool, HiddenInEditor, that can be read and written on any dependency
 * object through static accessors that reject null targets. CopyFrom transfers the value only when
 * the source has it set locally, so defaults and inherited values are never copied onto the
 * destination as local values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace Autodesk.Windows
{
    public class RibbonProperty : DependencyObject
    {
        public static readonly DependencyProperty HiddenInEditorProperty;


        static RibbonProperty()
        {
            HiddenInEditorProperty = DependencyProperty.Register("HiddenInEditor", typeof(bool), typeof(RibbonProperty), 
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

            FrameworkPropertyMetadata metaData = new FrameworkPropertyMetadata();
            metaData.DefaultValue = false;
            metaData.AffectsMeasure = false;
            metaData.Inherits = true;

            // The extra owner registration adds DependencyObject as an owner with the same default
            // false and Inherits behavior.
            HiddenInEditorProperty.AddOwner(typeof(DependencyObject), metaData);

        } // RibbonProperty

        public static bool GetHiddenInEditor(DependencyObject depObj)
        {
            if (depObj == null)
                throw new ArgumentNullException("depObj");

            return (bool)depObj.GetValue(HiddenInEditorProperty);

        } // GetHiddenInEditor

        public static void SetHiddenInEditor(DependencyObject depObj, bool val)
        {
            if (depObj == null)
                throw new ArgumentNullException("depObj");

            depObj.SetValue(HiddenInEditorProperty, val);

        } // SetHiddenInEditor

        public static void CopyFrom(DependencyObject source, DependencyObject destination)
        {
            // A source that only inherits true from its parent returns UnsetValue here, so nothing
            // is copied and the destination keeps its own value.
            if (source.ReadLocalValue(HiddenInEditorProperty) != DependencyProperty.UnsetValue)
            {
                SetHiddenInEditor(destination, GetHiddenInEditor(source));
            }

        } // CopyFrom

    } // RibbonProperty
} // namespace Autodesk.Windows
