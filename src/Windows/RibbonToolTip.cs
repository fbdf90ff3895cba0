/*
 * A ribbon tooltip that adds an expandable section with content and image, shortcut, command and
 * mouse text, and a progressive flag. Each setter skips unchanged values and otherwise stores the
 * new one and calls the inherited NotifyPropertyChanged. Expanded content is kept raw and also
 * passed through a resolver whose output is exposed separately.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Autodesk.Private.Windows;
using Autodesk.Windows;
namespace Autodesk.Windows
{
  [PublicApi]
  public class RibbonToolTip : RibbonToolTipBase
  {
    private object mExpandedContent;
    private IContentResolver mExpandedContentResolver;
    private RibbonImageSource mExpandedImage;
    private string msShortcut;
    private string msCommand;
    private string msMouse;
    private bool mbIsProgressive = true;

    public RibbonToolTip()
    {
      this.IsHelpEnabled = true;
    }

    [TypeConverter(typeof (ToolTipResolverConverter))]
    [PublicApi]
    [DefaultValue(null)]
    public object ExpandedContent
    {
      get
      {
        return this.mExpandedContent;
      }
      set
      {
        if (object.ReferenceEquals(this.mExpandedContent, value))
          return;
        this.mExpandedContent = value;
        // The resolver is rebuilt on each change so it tracks the latest raw content; because
        // ResolvedExpandedContent is computed from it, that name gets its own notification too.
        this.mExpandedContentResolver = ToolTipResolver.Create(value);
        this.NotifyPropertyChanged("ExpandedContent");
        this.NotifyPropertyChanged("ResolvedExpandedContent");
      }
    }

    [PrivateUseOnly]
    public object ResolvedExpandedContent
    {
      get
      {
        // Before ExpandedContent is ever set there is no resolver, and this yields null.
        if (this.mExpandedContentResolver == null)
          return (object) null;
        return this.mExpandedContentResolver.ResolvedContent;
      }
    }

    [TypeConverter(typeof (RibbonImageSourceConverter))]
    [DefaultValue(null)]
    [PublicApi]
    public ImageSource ExpandedImage
    {
      get
      {
        // The image is kept wrapped; the getter hands back the wrapper's loaded image, or null
        // when nothing is set.
        if ((object) this.mExpandedImage == null)
          return (ImageSource) null;
        return this.mExpandedImage.LoadedImage;
      }
      set
      {
        // This compares against the stored wrapper: passing that same RibbonImageSource back is a
        // no-op, but a plain ImageSource never matches it, so it is wrapped anew and notifies on
        // each set.
        if (object.ReferenceEquals((object) this.mExpandedImage, (object) value))
          return;
        if ((object) value != null)
        {
          // A RibbonImageSource is stored as given; any other ImageSource is wrapped in a new one.
          this.mExpandedImage = (object) value as RibbonImageSource;
          if ((object) this.mExpandedImage == null)
            this.mExpandedImage = new RibbonImageSource(value);
        }
        else
          this.mExpandedImage = (RibbonImageSource) null;
        this.NotifyPropertyChanged("ExpandedImage");
      }
    }

    [DefaultValue(true)]
    [PublicApi]
    public bool IsProgressive
    {
      get
      {
        return this.mbIsProgressive;
      }
      set
      {
        if (this.mbIsProgressive == value)
          return;
        this.mbIsProgressive = value;
        this.NotifyPropertyChanged("IsProgressive");
      }
    }

    [PublicApi]
    [DefaultValue(null)]
    public string Shortcut
    {
      get
      {
        return this.msShortcut;
      }
      set
      {
        // Strings compare by value, so assigning an equal string from another instance does not
        // notify.
        if (this.msShortcut == value)
          return;
        this.msShortcut = value;
        this.NotifyPropertyChanged("Shortcut");
      }
    }

    [DefaultValue(null)]
    [PublicApi]
    public string Command
    {
      get
      {
        return this.msCommand;
      }
      set
      {
        if (this.msCommand == value)
          return;
        this.msCommand = value;
        this.NotifyPropertyChanged("Command");
      }
    }

    [DefaultValue(null)]
    [PublicApi]
    public string Mouse
    {
      get
      {
        return this.msMouse;
      }
      set
      {
        if (this.msMouse == value)
          return;
        this.msMouse = value;
        this.NotifyPropertyChanged("Mouse");
      }
    }
  }
}
