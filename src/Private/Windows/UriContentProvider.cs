#pragma warning disable 1591

using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Xml;
using System.Windows.Markup;
using System.Collections.Generic;
using System.IO;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{

#region UriResolver helper classes.
    /// <summary>
    /// Private internal class which can be used to resolve a Uri name into an object
    /// </summary>
    internal class UriResolver: IContentResolver
    {
        /// <summary>
        /// The Uri pointer to where the content should be retrieved from.
        /// </summary>
        private Uri mUri;

        /// <summary>
        /// The Key of where the content should be resolved to within the Uri.
        /// </summary>
        private string msKey;

        /// <summary>
        /// The actual content that was resolved from the Uri source.
        /// </summary>
        private object mContent;

        /// <summary>
        /// Indicates whether the content has been properly loaded or not.
        /// </summary>
        private bool mbContentLoaded;

        /// <summary>
        /// A static dictionary used to cache Uris that have already been resolved into ResourceDictionaries.
        /// </summary>
        private static Dictionary<Uri, ResourceDictionary> mUriToResourceDictionaryMap;

        /// <summary>
        /// Default constructor for the UriResolver class.
        /// </summary>
        public UriResolver()
        {
        }


        /// <summary>
        /// Constructor requires a Uri and a specific key in that Uri to be resolved into some content.
        /// </summary>
        /// <param name="uri">The URI key to be resolved.</param>
        /// <param name="key">The key within the URI key resource.</param>
        public UriResolver(Uri uri, string key)
        {
            Uri = uri;
            Key = key;
        }

        /// <summary>
        /// Constructor requires a Uri and a specific key in that Uri to be resolved into some content.
        /// </summary>
        /// <param name="uriKey">The specific URI key to be resolved.</param>
        public UriResolver(UriKey uriKey)
        {
            Uri = uriKey.Uri;
            Key = uriKey.Key;
        }

        /// <summary>
        /// Copy Constructor for the UriResolver class, which copies all parameters to a newly created object.
        /// </summary>
        /// <param name="uriObj">UriResolver to be copies.</param>
        public UriResolver(UriResolver uriObj)
        {
            Uri = uriObj.Uri;
            Key = uriObj.Key;
            Content = uriObj.Content;
        }

        /// <summary>
        /// Constructor takes any object to be used as the resolved content.
        /// </summary>
        /// <param name="content">Any object to be used as the content.</param>
        public UriResolver(object content)
        {
            Content = content;
        }

        /// <summary>
        /// This is the Uri pointer which will be used to resolve the specific resource Key.
        /// </summary>
        public Uri Uri
        {
            get
            {
                return (mUri);
            }

            set
            {
                mUri            = value;
                mbContentLoaded = false;
            }
        }

        /// <summary>
        /// The key within the mUri Uri resource.
        /// </summary>
        public string Key
        {
            get
            {
                return (msKey);
            }

            set
            {
                msKey           = value;
                mbContentLoaded = false;
            }
        }

        /// <summary>
        /// Content object to be returned by this resolver.  It can be set manually.
        /// </summary>
        public object Content
        {
            get 
            { 
                return (mContent); 
            }
            
            set
            {
                mContent        = value;
                mbContentLoaded = (mContent != null);
            }
        }

        /// <summary>
        /// If the content cannot be resolved from mUri, this property returns a 
        /// collection of additional Uri's to try the lookup in.
        /// </summary>
        protected virtual Collection<Uri> AdditionalUriSources
        {
            get 
            { 
                return (null);     
            }
        }
        
        /// <summary>
        /// Loads the Content from the URI mentioned and checks for any additional 
        /// sources that can be used to load the content.
        /// </summary>
        /// <returns>True if a proper resolution was initialized.</returns>
        private bool LoadContent()
        {
            if (mbContentLoaded)
            {
                return (true);
            }

            mbContentLoaded = true;

            if (Uri != null && LoadContent(Uri))
            {
                return (true);
            }

            if (!string.IsNullOrEmpty(Key))
            {
                Collection<Uri> uriSources = AdditionalUriSources;
                if (uriSources != null)
                {
                    foreach (Uri uri in uriSources)
                    {
                        if (uri != null && LoadContent(uri))
                        {
                            return (true);
                        }
                    }
                }
            }

            return (false);
        }

        /// <summary>
        /// Loads the Content from the specified URI pointer.
        /// </summary>
        /// <param name="uri">Specified URI pointer.</param>
        /// <returns>True if a proper resolution was initialized, false if not.</returns>
        private bool LoadContent(Uri uri)
        {
            if (uri == null)
            {
                return (false);
            }

            ResourceDictionary resourceDictionary = null;
            if (mUriToResourceDictionaryMap != null)
            {
                mUriToResourceDictionaryMap.TryGetValue(uri, out resourceDictionary);
            }

            bool bSuccess = false;
            if (resourceDictionary == null)
            {
                // try to attempt to load as a resource if we have not already.
                try
                {
                    object loadedContent = null;
                    if (uri.IsAbsoluteUri && uri.IsFile)
                    {
                        using (XmlTextReader reader = new XmlTextReader(uri.AbsoluteUri))
                        {
                            reader.XmlResolver   = null;
                            loadedContent        = XamlReader.Load(reader);
                        }
                    }
                    else
                    {
                        loadedContent = Application.LoadComponent(uri);
                    }

                    resourceDictionary = loadedContent as ResourceDictionary;
                    if (resourceDictionary == null)
                    {
                        // since loadedContent is not a ResourceDictionary we can assume this is loaded content.
                        Content      = loadedContent;
                        bSuccess     = true;
                    } 
                }
                catch (System.IO.IOException e)
                {
                    RibbonUtil.UnreferencedParameter(e);
                }
                catch (XamlParseException e)
                {
                    RibbonUtil.UnreferencedParameter(e);
                } 
                    
                if (resourceDictionary != null)
                {
                    if (mUriToResourceDictionaryMap == null)
                    {
                        mUriToResourceDictionaryMap = new Dictionary<Uri, ResourceDictionary>();    
                    }
                    
                    mUriToResourceDictionaryMap.Add(uri, resourceDictionary);
                }
            }
            
            if (resourceDictionary != null && !string.IsNullOrEmpty(Key) && 
                resourceDictionary.Contains(Key))
            {
                Content      = resourceDictionary[Key];
                bSuccess     = true;
            }

            return (bSuccess);
        }

        /// <summary>
        /// Interface implementation to resolve this content into some other content object.  Some
        /// of the resolution can be fairly complicated as it can also include additional Uri
        /// resolution.  Returns null if nothing is resolved.
        /// </summary>
        public object ResolvedContent 
        { 
            get
            { 
                if (!mbContentLoaded)
                {
                    LoadContent();
                }

                return (mContent);
            }
        }
    }

    /// <summary>
    /// UriResolver which resolves its Uri to ToolTip content.
    /// </summary>
    internal class ToolTipResolver : UriResolver
    {
        public ToolTipResolver()           : base()           { }
        public ToolTipResolver(Uri uri, string key) : base(uri, key) {}
        public ToolTipResolver(UriKey uriKey)       : base(uriKey)   {}
        public ToolTipResolver(UriResolver uriObj)  : base(uriObj)   {}
        public ToolTipResolver(Object content)      : base(content)  {}
        internal static IContentResolver Create(object obj)
        {
            if (obj == null)
                return null;

            IContentResolver tbc = obj as IContentResolver;

            if (tbc != null)
                return tbc;

            ToolTipResolver tbr = new ToolTipResolver();

            UriKey uriKey = obj as UriKey;

            if (uriKey != null)
            {
                tbr.Uri = uriKey.Uri;
                tbr.Key = uriKey.Key;
            }
            else
            {
                Uri uri = obj as Uri;

                if (uri != null)
                    tbr.Uri = uri;
                else
                    tbr.Content = obj;
            }

            return tbr;
        }
        /// <summary>
        /// If the content cannot be resolved from mUri, this property returns a 
        /// collection of additional Uri's to try the lookup in.
        /// </summary>
        protected override Collection<Uri> AdditionalUriSources
        {
            get 
            { 
                return (ComponentManager.ToolTipSettings.ContentSources);     
            }
        }
    }

    /// <summary>
    /// Content resolver which returns the resolved ToolTip of a RibbonItem.
    /// </summary>
    internal class RibbonItemToolTipResolver : IContentResolver
    {
        private RibbonItem mItem;

        /// <summary>
        /// Constructor for the RibbonItemToolTipResolver class which takes an item to retrieve the ToolTip of.
        /// </summary>
        /// <param name="item">Item to retrieve the ToolTip for.</param>
        public RibbonItemToolTipResolver(RibbonItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item", "item cannot be null");
            }
            
            mItem = item;
        }

        /// <summary>
        /// Returns the resolved ToolTip of the item.
        /// </summary>
        public object ResolvedContent
        {
            get
            { 
                if (mItem == null)
                    return null;

                return mItem.ResolvedToolTipInternal;
            }
        }
    }
#endregion

#region RibbonImageSource
    /// <summary>
    /// The RibbonImageSource object is a cached helper object which contains loaded information from a Uri.  As long as the
    /// property is not read this object has not loaded the Uri.
    /// </summary>
    internal class RibbonImageSource : System.Windows.Media.Imaging.BitmapSource
    {
        /// <summary>
        /// The Uri pointer to the small image resource.
        /// </summary>
        private Uri mImageUri;

        /// <summary>
        /// The Uri pointer to the large image resource.
        /// </summary>
        private Uri mLargeImageUri;

        /// <summary>
        /// The cached small image.
        /// </summary>
        private System.Windows.Media.ImageSource mImage;

        /// <summary>
        /// The cached large image.
        /// </summary>
        private System.Windows.Media.ImageSource mLargeImage;

        /// <summary>
        /// Indicates whether the images have been loaded or not.
        /// </summary>
        private bool mbLoaded;

        /// <summary>
        /// Default constructor for the RibbonImageSource class.
        /// </summary>
        internal RibbonImageSource()
        {
        }

        /// <summary>
        /// Constructor for the RibbonImageSource object based on a Uri.
        /// </summary>
        /// <param name="uri">Uri which validly points to an image size.</param>
        internal RibbonImageSource(Uri uri)
        {
            ImageUri = uri;
        }

        /// <summary>
        /// Constructor for the RibbonImageSource object based on a valid ImageSource object.
        /// </summary>
        /// <param name="image">Valid ImageSource object to be used.</param>
        internal RibbonImageSource(System.Windows.Media.ImageSource image)
        {
            Image = image;
        }
        
        /// <summary>
        /// The Uri pointer to the location of the resource which needs to be loaded.  Setting
        /// this clears the previous cached Image and resets the loaded flag.
        /// </summary>
        internal Uri ImageUri
        {
            get 
            { 
                return (mImageUri); 
            }
            
            set 
            {
                mImageUri = value;
                Image = null;
            }
        }

        /// <summary>
        /// The Uri pointer to the location of the resource which needs to be loaded.  Setting
        /// this clears the previous cached Image and resets the loaded flag.
        /// </summary>
        internal Uri LargeImageUri
        {
            get 
            { 
                return (mLargeImageUri); 
            }
            
            set 
            {
                mLargeImageUri = value;
                LargeImage = null;
            }
        }

        /// <summary>
        /// The Image property is the actual resultant object that is cached.  Setting it to a 
        /// valid ImageSource object will force the object to attempt to use this ImageSource, 
        /// normally the ImageUri is used to determine this resultant ImageSource.
        /// </summary>
        internal System.Windows.Media.ImageSource Image
        {
            get 
            { 
                return (mImage); 
            }
            
            set 
            { 
                mImage   = value; 
                mbLoaded = (mImage != null); 
            }
        }

        /// <summary>
        /// The LoadImage property returns the mImage object if the object is already
        /// loaded otherwise it loads the object based on the Uri.
        /// </summary>
        internal System.Windows.Media.ImageSource LoadedImage
        {
            get
            {
                if (!mbLoaded)
                {
                    LoadImage();
                }
                
                return (mImage);
            }
        }

        /// <summary>
        /// The LargeImage property is the actual resultant object that is cached.  Setting it to a 
        /// valid ImageSource object will force the object to attempt to use this ImageSource, 
        /// normally the LargeImageUri is used to determine this resultant ImageSource.
        /// </summary>
        internal System.Windows.Media.ImageSource LargeImage
        {
            get 
            { 
                return (mLargeImage); 
            }
            
            set 
            { 
                mLargeImage = value; 
                mbLoaded    = (mLargeImage != null) && (mImageUri == null || mImage != null); 
            }
        }

        /// <summary>
        /// The LargeImage property returns the mImage object if the object is already
        /// loaded otherwise it loads the object based on the Uri.
        /// </summary>
        internal System.Windows.Media.ImageSource LoadedLargeImage
        {
            get
            {
                if (!mbLoaded)
                {
                    LoadImage();
                }
                
                return (mLargeImage);
            }
        }

        /// <summary>
        /// The function takes an existing imageWrapper object and sets this objects Uri and Image 
        /// to the specified ones.
        /// </summary>
        /// <param name="imageWrapper">imageWrapper source to use.</param>
        internal void MergeImage(RibbonImageSource imageWrapper)
        {
            ImageUri = imageWrapper.ImageUri;
            Image    = imageWrapper.Image;
        }

        /// <summary>
        /// The function takes an existing imageWrapper object and sets this objects LargeImageUri and LargeImage 
        /// to the specified ones.  If the specified imageWrapper object's LargeImageUri and LargeImage are null
        /// they are ignored and the ImageUri and Image are used instead.
        /// </summary>
        /// <param name="imageWrapper">imageWrapper source to use.</param>
        internal void MergeLargeImage(RibbonImageSource imageWrapper)
        {
            if (imageWrapper.LargeImageUri != null || imageWrapper.LargeImage != null)
            {
                LargeImageUri = imageWrapper.LargeImageUri;
                LargeImage    = imageWrapper.LargeImage;
            }
            else
            {
                LargeImageUri = imageWrapper.ImageUri;
                LargeImage    = imageWrapper.Image;
            }
        }

        /// <summary>
        /// The ResetImage function resets the Image object and the loaded state and 
        /// and internal ImageUri to null.
        /// </summary>
        internal void ResetImage()
        {
            ImageUri = null;
            Image    = null;
        }

        /// <summary>
        /// The ResetLargeImage function resets the LargeImage object and the loaded state and 
        /// and internal LargeImageUri to null.
        /// </summary>
        internal void ResetLargeImage()
        {
            LargeImageUri = null;
            LargeImage    = null;
        }

        /// <summary>
        /// The private internal loading workhorse of the RibbonImageSource object which resolves
        /// the Uri to an Image ImageSource object automatically based on the BitmapFrame widths.
        /// </summary>
        private void LoadImage()
        {
            // if image is already loaded there is no need to load it again.
            if (mbLoaded)
            {
                return;
            }

            // assume that both images will load.
            bool bMissingLargeImage = false;
            bool bMissingImage      = false;

            // handle loading of the Image object first.
            if (mImageUri != null)
            {
                ReadOnlyCollection<System.Windows.Media.Imaging.BitmapFrame> images = 
                    RibbonUtil.LoadImage(mImageUri);

                if (images != null && (images.Count > 1))
                {
                    // two images implies we have both image and largeImage
                    System.Windows.Media.Imaging.BitmapFrame first = images[0];
                    System.Windows.Media.Imaging.BitmapFrame last  = images[1];
                    Image                                    = first.Width < last.Width ? first : last;
                    LargeImage                               = first.Width > last.Width ? first : last;
                }
                else if (images != null && (images.Count > 0))
                {
                    // one one bitmap frame available no need to set image.
                    Image = images[0];
                    Image.Freeze();
                }
                else
                {
                    bMissingImage = true;
                    Image         = ComponentManager.MissingImage;
                }
            }
            
            // handle loading of the Large Image object second.
            if (mLargeImageUri != null)
            {
                ReadOnlyCollection<System.Windows.Media.Imaging.BitmapFrame> largeImages = 
                    RibbonUtil.LoadImage(mLargeImageUri);

                if (largeImages != null && (largeImages.Count > 1))
                {
                    // two images implies we have both image and largeImage
                    System.Windows.Media.Imaging.BitmapFrame first = largeImages[0];
                    System.Windows.Media.Imaging.BitmapFrame last  = largeImages[1];
                    
                    if (mImage == null && mImageUri == null)
                    {
                        Image = first.Width < last.Width ? first : last;
                    }
                    
                    LargeImage = first.Width > last.Width ? first : last;

                    LargeImage.Freeze();
                }
                else if (largeImages != null && (largeImages.Count > 0))
                {
                    // one one bitmap frame available that implies that the user intends the frame
                    // for the largeImage not as an application of both.
                    LargeImage = largeImages[0];
                    LargeImage.Freeze();
                }
                else
                {
                    bMissingLargeImage = true;
                    LargeImage         = ComponentManager.MissingLargeImage;
                }                
            }

            // if the image is missing and there is no large image, use the missing large image.
            if (bMissingImage && LargeImage == null)
            {
                LargeImage = ComponentManager.MissingLargeImage;
            }
            // if the large image is missing and there is no image, use the missing image.
            else if (bMissingLargeImage && Image == null)
            {
                Image = ComponentManager.MissingImage;
            }

            mbLoaded = true;
        }

        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new RibbonImageSource();
        }
    }
#endregion
}
