/*
 * Models a document entry as a ribbon command item that holds file details, plus an observable
 * collection of such entries. Each property setter ignores a value equal to the stored one;
 * otherwise it stores the value and raises a change notification. The setters for values shown in
 * the default tooltip (name, write time, version, saved-by, open-by and preview image) also
 * discard that tooltip, and ToolTipOverride rebuilds it from the current values on its next read.
 */
using System;

namespace Autodesk.Windows
{
  //-----------------------------------------------------------

  [PublicApi]
  public class DocumentItem : RibbonCommandItem
  {
    string msFullName;
    DateTime mLastAccessTime;
    DateTime mLastWriteTime;
    string msLastSavedBy;
    string msCurrentlyOpenBy;
    string msVersion;
    ulong mFileSize;
    bool mbIsPinned;
    Autodesk.Private.Windows.RibbonImageSource mPreviewImage;
    /// <summary>
    /// Set only by ToolTipOverride when it builds the default tooltip; non-null means ToolTip holds
    /// this generated tooltip rather than one assigned by a caller.
    /// </summary>
    PreviewToolTip mDefaultToolTip;

    [InternalUseOnly]
    [System.ComponentModel.DefaultValue(null)]
    public string FullName
    {
      get
      {
        return msFullName;
      }
      set
      {
        if (msFullName == value)
          return;

        msFullName = value;
        this.ResetDefaultToolTip();
        this.NotifyPropertyChanged("FullName");
      }
    }

    [InternalUseOnly]
    [System.ComponentModel.DefaultValue(null)]
    public DateTime LastAccessTime
    {
      get
      {
        return mLastAccessTime;
      }
      set
      {
        if (mLastAccessTime == value)
          return;
        
        // Not shown in the default tooltip, so this setter does not reset it; the same holds for
        // FileSize and IsPinned.
        mLastAccessTime = value;
        this.NotifyPropertyChanged("LastAccessTime");
      }
    }

    [InternalUseOnly]
    [System.ComponentModel.DefaultValue(null)]
    public DateTime LastWriteTime
    {
      get
      {
        return mLastWriteTime;
      }
      set
      {
        if (mLastWriteTime == value)
          return;
        
        mLastWriteTime = value;
        this.ResetDefaultToolTip();
        this.NotifyPropertyChanged("LastWriteTime");
      }
    }

    [InternalUseOnly]
    [System.ComponentModel.DefaultValue(null)]
    public string LastSavedBy
    {
      get
      {
        return msLastSavedBy;
      }
      set
      {
        if (msLastSavedBy == value)
          return;
        
        msLastSavedBy = value;
        this.ResetDefaultToolTip();
        this.NotifyPropertyChanged("LastSavedBy");
      }
    }

    [InternalUseOnly]
    [System.ComponentModel.DefaultValue(null)]
    public string CurrentlyOpenBy
    {
      get
      {
        return msCurrentlyOpenBy;
      }
      set
      {
        if (msCurrentlyOpenBy == value)
          return;

        msCurrentlyOpenBy = value;
        this.ResetDefaultToolTip();
        this.NotifyPropertyChanged("CurrentlyOpenBy");
      }
    }

    [InternalUseOnly]
    [System.ComponentModel.DefaultValue(0)]
    public ulong FileSize
    {
      get
      {
        return mFileSize;
      }
      set
      {
        if (mFileSize == value)
          return;
        
        mFileSize = value;
        this.NotifyPropertyChanged("FileSize");
      }
    }

    [InternalUseOnly]
    [System.ComponentModel.DefaultValue(null)]
    public string Version
    {
      get
      {
        return msVersion;
      }
      set
      {
        if (msVersion == value)
          return;
        
        msVersion = value;
        this.ResetDefaultToolTip();
        this.NotifyPropertyChanged("Version");
      }
    }

    [InternalUseOnly]
    [System.ComponentModel.DefaultValue(false)]
    public bool IsPinned
    {
      get
      {
        return mbIsPinned;
      }
      set
      {
        if (mbIsPinned == value)
          return;

        mbIsPinned = value;
        this.NotifyPropertyChanged("IsPinned");
      }
    }

    [PublicApi]
    [System.ComponentModel.TypeConverter(typeof(Autodesk.Private.Windows.RibbonImageSourceConverter))]
    [System.ComponentModel.DefaultValue(null)]
    public System.Windows.Media.ImageSource PreviewImage
    {
      get
      {
        // Returns the wrapper's loaded image, which can differ from the object that was assigned.
        return (mPreviewImage == null) ? null : mPreviewImage.LoadedImage;
      }
      set
      {
        // Compares against the stored wrapper, so assigning the same plain ImageSource again (one
        // that is not a RibbonImageSource) never matches: it is wrapped again and the
        // notifications fire again.
        if (object.ReferenceEquals(mPreviewImage, value))
          return;

        if (value != null)
        {
          mPreviewImage = value as Autodesk.Private.Windows.RibbonImageSource;
          if (mPreviewImage == null)
          {
            mPreviewImage = new Autodesk.Private.Windows.RibbonImageSource(value);
          }
        }
        else
        {
          mPreviewImage = null;
        }

        this.ResetDefaultToolTip();

        this.NotifyPropertyChanged("PreviewImage");
        // PreviewImageOverride returns PreviewImage by default, so its listeners are told as well.
        this.NotifyPropertyChanged("PreviewImageOverride");
      }
    }

    [InternalUseOnly]
    public virtual System.Windows.Media.ImageSource PreviewImageOverride
    {
      get
      {
        return PreviewImage;
      }
    }

    [PrivateUseOnly]
    public override object ToolTipOverride
    {
      get
      {
        // Builds the default tooltip only when no tooltip is set and none has been built yet; a
        // tooltip assigned by a caller is returned as it is. Example: after Version changes,
        // ResetDefaultToolTip clears both fields, so the next read rebuilds the tooltip with the
        // new Version.
        if ((ToolTip == null) && (mDefaultToolTip == null))
        {
          PreviewToolTip toolTip = new PreviewToolTip();

          toolTip.Image = PreviewImageOverride;
          toolTip.Title = FullName;

          // Labels come from ComponentManager.Resources by key, and the values are the property
          // values at build time, so later changes show only after a reset.
          toolTip.Items.Add(new PropertyValuePair(ComponentManager.Resources["DocPropDateModified"], LastWriteTime));
          toolTip.Items.Add(new PropertyValuePair(ComponentManager.Resources["DocPropVersionInfo"], Version));
          toolTip.Items.Add(new PropertyValuePair(ComponentManager.Resources["DocPropLastSavedBy"], LastSavedBy));
          toolTip.Items.Add(new PropertyValuePair(ComponentManager.Resources["DocPropCurrentlyOpenBy"], CurrentlyOpenBy));

          ToolTip = toolTip;
          mDefaultToolTip = toolTip;
        }

        return ToolTip;
      }
    }

    void ResetDefaultToolTip()
    {
      // Clears ToolTip only when this class generated it, so a tooltip assigned while no default
      // exists is kept.
      if (mDefaultToolTip != null)
      {
        mDefaultToolTip = null;
        ToolTip = null;
      }
    }
  }

  //-------------------------------------------------------

  [PublicApi]
  public class DocumentItemCollection : System.Collections.ObjectModel.ObservableCollection<DocumentItem>
  {
  }
}
