/*
 * A command item that carries a path string and may be hosted in every kind of ribbon host
 * control; Path raises a change notification only when given a different value.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

using Autodesk.Windows;
using Autodesk.Private.Windows;

namespace Autodesk.Internal.Windows
{
  [InternalUseOnly]
  public class SearchResult : RibbonCommandItem
  {
    string msPath;
    public SearchResult()
    {
      SupportedHostControls = RibbonItemHostControls.All;
    }

    [InternalUseOnly]
    [DefaultValue(null)]
    public string Path
    {
      get
      {
        return msPath;
      }
      set
      {
        if (msPath == value)
          return;

        msPath = value;
        NotifyPropertyChanged("Path");
      }
    }
  }
}
