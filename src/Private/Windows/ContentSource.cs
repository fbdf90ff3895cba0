/*
 * Fills a content control from a compiled or loose XAML interface file when the control loads.
 * UriSource is tried first, then each non-null entry of AdditionalUriSources, and the first source
 * that yields content wins. A file whose root is not a ResourceDictionary becomes the content as a
 * whole. A file whose root is a ResourceDictionary is cached per URI in a static map shared by
 * every instance, and the entry named by SourceKey becomes the content. Before content is set
 * locally, any binding on the Content property is saved, and RestoreContentBinding puts it back
 * when a later load fails. An element that is still the content of another ContentSource is
 * detached from it first, so it never has two logical parents.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Interop;
using System.Collections.ObjectModel;
using System.Xml;
using Autodesk.Internal.Windows;
using Autodesk.Windows;

namespace Autodesk.Private.Windows
{
    /// <summary>
    /// This control provides content from a UI file.
    /// Used by AcRibbonToolTip (currently internal).
    /// </summary>
    [PrivateUseOnly]
    public class ContentSource : ContentControl
    {
        /// <summary>
        /// Inherits lets a value set on an enclosing element reach nested elements, and
        /// AffectsMeasure asks for a new measure pass. No change callback is registered, so
        /// changing the value does not reload content; only the Loaded handler or an explicit
        /// LoadContent call does.
        /// </summary>
        public static readonly DependencyProperty UriSourceProperty =
                DependencyProperty.Register("UriSource",
                typeof(Uri), typeof(ContentSource),
                new FrameworkPropertyMetadata((Uri)null,
                    FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Tried in collection order, and only after UriSource has failed or is null.
        /// </summary>
        public static readonly DependencyProperty AdditionalUriSourcesProperty =
            DependencyProperty.Register("AdditionalUriSources",
            typeof(Collection<Uri>), typeof(ContentSource),
            new FrameworkPropertyMetadata((Collection<Uri>)null,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The key is used only when a source's root is a ResourceDictionary; it is ignored when a
        /// file's root is used directly as content.
        /// </summary>
        public static readonly DependencyProperty SourceKeyProperty =
            DependencyProperty.Register("SourceKey",
            typeof(string), typeof(ContentSource),
            new FrameworkPropertyMetadata((string)null,
                FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits));

        public ContentSource()
        {
            Initialize();
        }

        /// <summary>
        /// Together with the next field, records which source and key produced the current content,
        /// so a repeat load with the same pair can reuse it without reading anything.
        /// </summary>
        Uri mUriSourceForCurrentContent;
        string msSourceKeyForCurrentContent;
        /// <summary>
        /// Holds the Content binding that was displaced when loaded content was set locally; it is
        /// non-null only between a successful load that replaced a binding and the next failed
        /// load.
        /// </summary>
        Binding mBindingForCurrentContent;

        /// <summary>
        /// Created on first use and shared by all instances. Only dictionaries are stored, never
        /// directly used file content, and entries are never removed.
        /// </summary>
        static Dictionary<Uri, ResourceDictionary> mUriToResourceDictionaryMap;

        private void Initialize()
        {
            // Loaded can fire again when the control is re-parented, and each time the content is
            // loaded again through the reuse path.
            Loaded += new RoutedEventHandler(ToolTipContentSource_Loaded);
        }

        private void ToolTipContentSource_Loaded(object sender, RoutedEventArgs e)
        {
            LoadContent();
            // Runs whether or not loading succeeded; the as-cast passes null when Content is not a
            // DependencyObject.
            Autodesk.Internal.Windows.ToolTip.WrapText(Content as DependencyObject);
        }

        /// <summary>
        /// This is an integrated application programming interface intended for use
        /// exclusively by the UI platform and by Autodesk. Integrators and customers
        /// should not use this property in normal application development.
        /// 
        /// Obtains and sets the URI source for this object
        /// </summary>
        [InternalUseOnly]
        public Uri UriSource
        {
            get
            {
                return (Uri)GetValue(UriSourceProperty);
            }
            set
            {
                SetValue(UriSourceProperty, value);
            }
        }

        /// <summary>
        /// This is an integrated application programming interface intended for use
        /// exclusively by the UI platform and by Autodesk. Integrators and customers
        /// should not use this property in normal application development.
        /// 
        /// Obtains and sets an ObjectModel.Collection of Uri objects to use as additional sources
        /// </summary>
        [InternalUseOnly]
        public Collection<Uri> AdditionalUriSources
        {
            get
            {
                return (Collection<Uri>)GetValue(AdditionalUriSourcesProperty);
            }
            set
            {
                SetValue(AdditionalUriSourcesProperty, value);
            }
        }

        /// <summary>
        /// This is an integrated application programming interface intended for use
        /// exclusively by the UI platform and by Autodesk. Integrators and customers
        /// should not use this property in normal application development.
        /// 
        /// Obtains and sets the source key for the control
        /// </summary>
        [InternalUseOnly]
        public string SourceKey
        {
            get
            {
                return (string)GetValue(SourceKeyProperty);
            }
            set
            {
                SetValue(SourceKeyProperty, value);
            }
        }

        /// <summary>
        /// This method loads and displays the content, and for subsequent re-use
        /// </summary>
        /// <returns>true if successful</returns>
        public bool LoadContent()
        {
            return LoadContent(false);
        }

        /// <summary>
        /// This method loads and displays the content, optionally ignoring any cached content
        /// </summary>
        /// <param name="reload">if true, ignores any cached content</param>
        /// <returns>true if successful</returns>
        public bool LoadContent(bool reload)
        {
            // Stops at the first source that loads. For example, if UriSource fails but the second
            // additional URI succeeds, the third is never read.
            Uri uriSource = UriSource;

            if (uriSource != null)
            {
                if (LoadContent(uriSource, reload))
                {
                    return true;
                }
            }

            Collection<Uri> additionalUriSources = AdditionalUriSources;
            if (additionalUriSources != null)
            {
                foreach (Uri uri in additionalUriSources)
                {
                    if (uri == null)
                    {
                        continue;
                    }

                    if (LoadContent(uri, reload))
                    {
                        return true;
                    }
                }
            }

            // Every source failed, so the failure is recorded against UriSource, even when an
            // additional URI was the last one tried.
            mUriSourceForCurrentContent = uriSource;
            msSourceKeyForCurrentContent = SourceKey;
            RestoreContentBinding();

            return false;
        }

        /// <summary>
        /// Do the actual work of loading the content, with optional caching for re-use
        /// </summary>
        /// <param name="source">IUri of the @Application="your.dll" XAML file</param>
        /// <param name="bReload">if true, ignores any previously cached content</param>
        /// <returns>true if successful</returns>
        private bool LoadContent(Uri source, bool bReload)
        {
            // Kept in a local variable because it is cleared when a whole file becomes the
            // content, and the cleared value is what gets recorded.
            string sSourceKey = SourceKey;

            if (source == null)
            {
                mUriSourceForCurrentContent = source;
                msSourceKeyForCurrentContent = sSourceKey;
                RestoreContentBinding();

                return false;
            }

            // Reuse path: the same source and key already produced the current content. Setting
            // Content to null and then back to the same object removes it and adds it again, so it
            // is shown again without reading the file.
            if (!bReload && Content != null &&
                source == mUriSourceForCurrentContent && sSourceKey == msSourceKeyForCurrentContent)
            {
                object Content_ = Content;
                Content = null;
                Content = Content_;
                return true;
            }

            bool bLoaded = false;
            Binding binding = null;
            ResourceDictionary resourceDictionary = null;

            // A dictionary already parsed for this URI by any instance is reused, so the file is
            // read only once per URI.
            if (mUriToResourceDictionaryMap != null)
            {
                mUriToResourceDictionaryMap.TryGetValue(source, out resourceDictionary);
            }

            if (resourceDictionary == null)
            {
                try
                {
                    object loadedContent = null;

                    // Absolute file URIs are parsed from disk, and a null XmlResolver stops the
                    // reader from resolving external references. All other URIs go through
                    // Application.LoadComponent, which loads a compiled component.
                    if (source.IsAbsoluteUri && source.IsFile)
                    {
                        // We would prefer to load localized resources
                        using (XmlTextReader xrdr = new XmlTextReader(source.AbsoluteUri))
                        {
                            xrdr.XmlResolver = null;
                            loadedContent = XamlReader.Load(xrdr);
                        }
                    }
                    else
                    {
                        // LoadComponent is also given relative URIs, which IsAbsoluteUri rules out
                        // of the branch above.
                        loadedContent = Application.LoadComponent(source);
                    }


                    // The type of the root decides the mode: a dictionary is looked up by key
                    // below, and anything else becomes the content directly.
                    resourceDictionary = loadedContent as ResourceDictionary;
                    if (resourceDictionary == null)
                    {
                        //
                        // We need to grab the binding expression before setting
                        // the content and we need to do it here since we need
                        // to know what loaded the resourceDictionary as content.
                        // If the sourceKey pulls an item out of a separant
                        // resourceDictionary, then the sourceKey dictionary will
                        // be the ContentSource to restore at the end of this
                        // function.
                        //
                        binding = BindingOperations.GetBinding(this, ContentProperty);
                        // A parsed element with a ContentSource as its logical parent already
                        // belongs to another control. Clearing that control's Content frees the
                        // element, and restoring its binding returns that control to its bound
                        // state.
                        DependencyObject dObject = loadedContent as DependencyObject;
                        ContentSource existingContentSource = null;
                        if (dObject != null)
                        {
                            existingContentSource = LogicalTreeHelper.GetParent(dObject) as ContentSource;
                        }

                        if (existingContentSource != null && existingContentSource != this)
                        {
                            existingContentSource.Content = null;
                            existingContentSource.RestoreContentBinding();
                        }

                        Content = loadedContent;
                        // Recording a null key means a later call with a non-null SourceKey misses
                        // the reuse path. For example, with SourceKey "Tip" and a file whose root
                        // is a Grid, the next load compares "Tip" with null and reads the file
                        // again.
                        sSourceKey = null;
                        bLoaded = true;
                    }
                }

                catch (IOException)
                {
                }

                catch (XamlParseException)
                {
                }

                // Only dictionaries are cached. After an IOException or XamlParseException nothing
                // is stored, so the next call retries the file.
                if (resourceDictionary != null)
                {
                    if (mUriToResourceDictionaryMap == null)
                    {
                        mUriToResourceDictionaryMap = new Dictionary<Uri, ResourceDictionary>();
                    }

                    // The lookup above missed for this URI, so Add does not meet a duplicate key.
                    mUriToResourceDictionaryMap.Add(source, resourceDictionary);
                }
            }

            // A null or empty key, or a key the dictionary lacks, leaves bLoaded false, so the
            // load fails even though the dictionary was found.
            if (resourceDictionary != null && !string.IsNullOrEmpty(sSourceKey))
            {
                if (resourceDictionary.Contains(sSourceKey))
                {
                    //
                    // We need to grab the binding expression before setting
                    // the content for the same reason mentioned above
                    // about checking for the generic empty key "".
                    //
                    binding = BindingOperations.GetBinding(this, ContentProperty);

                    // A dictionary returns the same instance for a key unless it is marked not
                    // shared, so several ContentSource controls asking for one key compete for one
                    // element, hence the detach step below.
                    object cachedContent = resourceDictionary[sSourceKey];
                    DependencyObject dObject = cachedContent as DependencyObject;
                    ContentSource existingContentSource = null;
                    if (dObject != null)
                    {
                        existingContentSource = LogicalTreeHelper.GetParent(dObject) as ContentSource;
                    }

                    if (existingContentSource != null && existingContentSource != this)
                    {
                        existingContentSource.Content = null;
                        existingContentSource.RestoreContentBinding();
                    }

                    Content = cachedContent;
                    bLoaded = true;
                }
            }

            // Recorded even on failure, so the next call compares against what was last attempted.
            mUriSourceForCurrentContent = source;
            msSourceKeyForCurrentContent = sSourceKey;

            // After the first successful load Content is set locally, so GetBinding returns null
            // on later loads, and this keeps the binding saved first instead of overwriting it.
            if (bLoaded && binding != null)
            {
                mBindingForCurrentContent = binding;
            }
            else if (!bLoaded)
            {
                RestoreContentBinding();
            }

            return bLoaded;
        }

        /// <summary>
        /// If the resourceDictionary that loaded Content also contained one or more
        /// binding expressions, restore them now as we'll need them to be accurate in
        /// the event the user calls LoadContent again
        /// </summary>
        private void RestoreContentBinding()
        {
            // The field is cleared after use, so a saved binding is restored at most once.
            if (mBindingForCurrentContent != null)
            {
                BindingOperations.SetBinding(this, ContentProperty, mBindingForCurrentContent);
                mBindingForCurrentContent = null;
            }
        }
    }
}
