/*
 * Holds a ribbon tooltip's text, content, image and help settings, and raises PropertyChanged only
 * when a setter actually changes a value, so bound views refresh. Content and CustomContent each
 * get a resolver built when the value is set. The ResolvedContent and ResolvedCustomContent
 * getters read through that resolver, so each of those setters announces both its own name and the
 * resolved name. Image keeps a RibbonImageSource wrapper and returns its loaded image. Every
 * notice goes through NotifyPropertyChanged, which reads the handler list that the synchronized
 * event accessors maintain.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using Autodesk.Private.Windows;

namespace Autodesk.Windows
{
    [PublicApi]
    [ContentProperty("Content")]
    public abstract class RibbonToolTipBase : INotifyPropertyChanged
    {

        [PrivateUseOnly]
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
            // calls do not lose handlers from the combined delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                mPropertyChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                mPropertyChanged -= value;
            }
        }

        [PublicApi]
        [DefaultValue(null)]
        public string Title
        {
            get
            {
                return msTitle;
            }
            set
            {
                // Strings compare by value, so assigning an equal string raises no notice.
                if (msTitle == value)
                {
                    return;
                }
                msTitle = value;
                NotifyPropertyChanged("Title");
            }
        }

        [PublicApi]
        [DefaultValue(null)]
        [TypeConverter(typeof(ToolTipResolverConverter))]
        public object Content
        {
            get
            {
                return mContent;
            }
            set
            {
                // Comparison is by reference: a different instance with equal contents still
                // counts as a change and rebuilds the resolver.
                if (object.ReferenceEquals(mContent, value))
                {
                    return;
                }
                mContent = value;
                // The resolver is replaced before the notices below, so a listener that reads
                // ResolvedContent sees the new value.
                mContentResolver = ToolTipResolver.Create(value);
                NotifyPropertyChanged("Content");
                NotifyPropertyChanged("ResolvedContent");
            }
        }

        [PrivateUseOnly]
        public object ResolvedContent
        {
            get
            {
                // The resolver is null until Content is first assigned, and the getter then
                // returns null instead of throwing.
                if (mContentResolver == null)
                {
                    return null;
                }
                return mContentResolver.ResolvedContent;
            }
        }

        [PublicApi]
        [DefaultValue(null)]
        [TypeConverter(typeof(RibbonImageSourceConverter))]
        public ImageSource Image
        {
            get
            {
                if (this.mImage == null)
                {
                    return null;
                }
                // Returns the wrapper's LoadedImage, so the getter need not return the same object
                // that was assigned.
                return this.mImage.LoadedImage;
            }
            set
            {
                // This matches only when the stored RibbonImageSource itself is assigned again. A
                // plain ImageSource is always wrapped anew, so it never equals the stored wrapper,
                // and each such assignment raises Image.
                if (ReferenceEquals(this.mImage, value))
                {
                    return;
                }
                if (value != null)
                {
                    // An incoming RibbonImageSource is kept as it is; any other ImageSource is
                    // wrapped in a new one.
                    this.mImage = (value as RibbonImageSource);
                    if (this.mImage == null)
                    {
                        this.mImage = new RibbonImageSource(value);
                    }
                }
                else
                {
                    this.mImage = null;
                }
                NotifyPropertyChanged("Image");
            }
        }

        [PublicApi]
        [DefaultValue(null)]
        [TypeConverter(typeof(ToolTipResolverConverter))]
        public object CustomContent
        {
            get
            {
                return mCustomContent;
            }
            set
            {
                if (object.ReferenceEquals(mCustomContent, value))
                {
                    return;
                }
                mCustomContent = value;
                // Same order as Content: the resolver is replaced before both notices go out.
                mCustomContentResolver = ToolTipResolver.Create(value);
                NotifyPropertyChanged("CustomContent");
                NotifyPropertyChanged("ResolvedCustomContent");
            }
        }

        [PrivateUseOnly]
        public object ResolvedCustomContent
        {
            get
            {
                if (mCustomContentResolver == null)
                {
                    return null;
                }
                return mCustomContentResolver.ResolvedContent;
            }
        }

        [PublicApi]
        [DefaultValue(false)]
        public bool IsHelpEnabled
        {
            get
            {
                return mbIsHelpEnabled;
            }
            set
            {
                if (mbIsHelpEnabled == value)
                {
                    return;
                }
                mbIsHelpEnabled = value;
                NotifyPropertyChanged("IsHelpEnabled");
            }
        }

        [PublicApi]
        [DefaultValue(null)]
        public Uri HelpSource
        {
            get
            {
                return mHelpSource;
            }
            set
            {
                // Uri's == operator compares addresses by value, so an equal Uri built separately
                // raises nothing.
                if (mHelpSource == value)
                {
                    return;
                }
                mHelpSource = value;
                NotifyPropertyChanged("HelpSource");
            }
        }

        [PublicApi]
        [DefaultValue(null)]
        public string HelpTopic
        {
            get
            {
                return msHelpTopic;
            }
            set
            {
                if (msHelpTopic == value)
                {
                    return;
                }
                msHelpTopic = value;
                NotifyPropertyChanged("HelpTopic");
            }
        }

        protected internal void NotifyPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // after the null check cannot leave a null to invoke.
            PropertyChangedEventHandler handler = this.mPropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private PropertyChangedEventHandler mPropertyChanged;
        private string msTitle;
        private object mContent;
        private IContentResolver mContentResolver;
        private RibbonImageSource mImage;
        private object mCustomContent;
        private IContentResolver mCustomContentResolver;
        private bool mbIsHelpEnabled;
        private Uri mHelpSource;
        private string msHelpTopic;
    }
}
