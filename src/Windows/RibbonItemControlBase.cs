using System;
using System.Windows.Controls;

namespace Autodesk.Windows
{
  /// ----------------------------------------------------------------------------
  ///  <summary>
  ///  Base class providing functionality for custom controls used in Ribbon based applications. 
  ///  It provides the infrastructure for implementing the switching mechanism between the
  ///  large and small control formats.
  ///  </summary>
  ///  
  /// ----------------------------------------------------------------------------
  /// <remarks>
  ///  <para>
  ///  When users create custom ribbon-aware controls, they can derive from RibbonItemControlBase 
  ///  to provide additional functionality and integration into the AlneRa ribbon framework. 
  ///  When the control is initialized, a RibbonItem set as its DataContext is initialized as well.
  ///  </para>
  ///</remarks>
  //  ----------------------------------------------------------------------------
  [PublicApi]
  public class RibbonItemControlBase : ContentControl
  {
    protected override void OnInitialized(EventArgs e)
    {
      base.OnInitialized(e);
      RibbonItem dataContextRibbonItem = DataContext as RibbonItem;
      if (dataContextRibbonItem != null)
        dataContextRibbonItem.Initialize();
    }
  }
}
