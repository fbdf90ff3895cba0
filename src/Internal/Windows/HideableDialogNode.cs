/*
 * Represents one entry in a tree of dialogs that users may hide, from the root through application
 * and category nodes down to single dialogs. Each node keeps its children in an observable
 * collection and shows them through a filtered view. That view is rebuilt whenever search text is
 * pushed down the tree: dialog nodes must match the text themselves, and other nodes stay visible
 * only while some dialog below them matches. Check marks move both ways: a node's new state is
 * pushed onto all of its children, and then each parent recomputes a three-state value from its
 * children. The preview is built from the settings' XAML on first read and cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml;
using System.Globalization;
using System.Collections.ObjectModel;
using System.IO;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows
{
    // A node in our Windows and Dialogs Management UI tree
    internal class HideableDialogNode : INotifyPropertyChanged
    {
        #region Constructors
        /// <summary>
        /// Field initializers run before this body, so mChildren already exists when Init builds
        /// the filtered view over it; a default node gets the Invalid type.
        /// </summary>
        public HideableDialogNode()
        {
            Init(HideableDialogItemType.Invalid);
        }
        public HideableDialogNode(HideableDialogItemType nItemType)
        {
            Init(nItemType);
        }
        #endregion

        #region Public Properties
        public HideableDialogItemType ItemType
        {
            get
            {
                return mnItemType;
            }

            set
            {
                mnItemType = value;
            }
        }

        // Display name for this item
        public string Text
        {
            get
            {
                return msText;
            }

            set
            {
                msText = value;
            }
        }

        // Filter used for the CollectionView
        public string SearchFilterText
        {
            get
            {
                return msSearchFilterText;
            }

            set
            {
                // Assigning here replaces the text on this node and on every descendant, and each
                // of them gets a new filtered view.
                SetSearchFilterTextRecursive(value);
            }
        }

        // Recursively applies the filter text to every node in the tree
        void SetSearchFilterTextRecursive(string sText)
        {
            msSearchFilterText = sText;
            // A new view is created instead of refreshing the old one, and the
            // FilteredChildrenView setter sees a different reference and raises a change
            // notification, so bound controls pick up the new filtering.
            CreateCollectionView();
            foreach (HideableDialogNode node in Children)
            {
                node.SetSearchFilterTextRecursive(sText);
            }
        }

        public Nullable<bool> IsChecked
        {
            get
            {
                return mbIsChecked;
            }

            set
            {
                // An unchanged value returns early, so no notification is raised and neither
                // children nor parents are touched.
                if(mbIsChecked == value)
                {
                    return;
                }

                mbIsChecked = value;

                NotifyPropertyChanged("IsChecked");

                // UpdateCheckState sets this flag while it assigns a value computed from the
                // children; returning here keeps that value, which may be null, from being pushed
                // back down onto every child, and leaves the walk up the tree to UpdateCheckState
                // itself.
                if (mbIgnoreIsCheckedPropertyChanged)
                {
                    return;
                }

                // Children take the new value first, so the parent's recount sees this node's
                // final state. Example: checking a category with three dialogs sets each dialog to
                // true, and each change makes the category recount; once all three are true, the
                // category reads true before its own parent recounts.
                CheckChildren(IsChecked);

                if(mParent != null)
                {
                    mParent.UpdateCheckState();
                }
            }
        }

        // true if this node is currently selected
        public bool IsSelected
        {
            get
            {
                return mbIsSelected;
            }

            set
            {
                if(mbIsSelected == value)
                {
                    return;
                }

                mbIsSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        // A preview of the dialog that this node references
        public object Preview
        {
            get
            {
                // If we already have a preview, return it
                if (mPreview != null)
                {
                    return mPreview;
                }

                // Get the xaml dialog definition
                string sPreviewXaml = mHideableDialog?.Preview;

                // Every failure caught below caches the raw XAML string as the preview, so a
                // definition that fails is shown as text and is not parsed again on later reads.
                try
                {
                    // Attempt to load the xaml into our preview object
                    if (!string.IsNullOrEmpty(sPreviewXaml))
                    {
                        object preview = null;

                        // We need to create an object which expects a string input
                        XmlTextReader reader = new XmlTextReader(sPreviewXaml, XmlNodeType.Element, null);
                        // The Element node type makes the reader treat the string as an XML
                        // fragment rather than a file name, and with no resolver set the reader
                        // loads no external resources.
                        reader.XmlResolver = null;

                        // Deserialize the xaml into memory
                        preview = System.Windows.Markup.XamlReader.Load(reader);

                        // Close the object
                        reader.Close();

                        // XamlReader.Load doesn't run the [InitializeComponent] method so we need to do it ourselves 
                        TaskDialog dialog = preview as TaskDialog;
                        if(dialog != null)
                        {
                            // A dialog whose XAML names a source but has no instruction or content
                            // text is filled in by Load with a null dictionary; a dialog that
                            // already has text is left as loaded.
                            if(dialog.Source != null 
                                && string.IsNullOrEmpty(dialog.MainInstruction) 
                                && string.IsNullOrEmpty(dialog.ContentText))
                            {
                                dialog.Load((Dictionary<string, string>)null);
                            }

                            // TaskDialogs' xaml root object is not the actual dialog. For this reason we need to set up a UI context for 
                            // the TaskDialog explicitly by creating a TaskDialogControl object along with TaskDialog
                            TaskDialogControl taskDlgControl = new TaskDialogControl();
                            // The wrapping control, not the TaskDialog itself, is what gets cached
                            // and returned as the preview.
                            taskDlgControl.IsInPreviewMode = true;
                            taskDlgControl.TaskDialog = dialog;

                            mPreview = taskDlgControl;
                        }
                        else
                        {
                            // Set our preview to this object
                            mPreview = preview;
                        }
                    }
                    else
                    {
                        // An empty or missing XAML string falls back to a shared resource, and
                        // this includes a node with no settings attached; that result is cached
                        // like any other.
                        mPreview = ComponentManager.Resources["TdNoPreview"];
                    }

                    return mPreview;
                }
                catch (XmlException)
                {
                    mPreview = sPreviewXaml;
                }
                catch (ArgumentNullException)
                {
                    mPreview = sPreviewXaml;
                }
                catch (ArgumentException)
                {
                    mPreview = sPreviewXaml;
                }
                catch (FileNotFoundException)
                {
                    mPreview = sPreviewXaml;
                }
                catch (DirectoryNotFoundException)
                {
                    mPreview = sPreviewXaml;
                }
                catch (InvalidOperationException)
                {
                    mPreview = sPreviewXaml;
                }

                return mPreview;
            }
        }

        public HideableDialogSettings HideableDialogSettings
        {
            get
            {
                return mHideableDialog;
            }

            set
            {
                mHideableDialog = value;
            }
        }

        // Child nodes of this tree element
        public ObservableCollection<HideableDialogNode> Children
        {
            get
            {
                return mChildren;
            }

            set
            {
                mChildren = value;
                CreateCollectionView();
            }
        }

        // CollectionView containing filtered child nodes
        public ICollectionView FilteredChildrenView
        {
            get
            {
                return mFilteredChildrenView;
            }

            set
            {
                // The reference check skips the notification when the same view is assigned again,
                // and CreateCollectionView always supplies a new view, so every rebuild notifies.
                if (object.ReferenceEquals(mFilteredChildrenView, value))
                {
                    return;
                }

                mFilteredChildrenView = value;
                NotifyPropertyChanged("FilteredChildrenView");
            }
        }

        // Filters menu items to the search filter text property
        bool SearchFilter(object de)
        {
            // Items that are not nodes are never hidden.
            HideableDialogNode node = de as HideableDialogNode;
            if (node == null)
            {
                return true;
            }

            // Always match if no search filter has been entered
            if (string.IsNullOrEmpty(msSearchFilterText))
            {
                return true;
            }

            // Both sides are lowered with the current culture, so matching ignores case; for
            // example the filter "Save" matches a dialog named "Unsaved changes".
            string sSearchFilter = msSearchFilterText.ToLower(CultureInfo.CurrentCulture);
            // Dialog nodes match only on their own text, and an empty name never matches. Any
            // other kind is kept only when FindText finds a matching dialog somewhere below it;
            // its own text is never compared.
            if (node.ItemType == HideableDialogNode.HideableDialogItemType.Dialog)
            {
                string sText = node.Text;
                if (string.IsNullOrEmpty(sText))
                {
                    return false;
                }

                sText = sText.ToLower(CultureInfo.CurrentCulture);
                return sText.Contains(sSearchFilter);
            }

            // Always show the node if one of its children contain the search text
            return node.FindText(sSearchFilter) != null;
        }

        #endregion

        public HideableDialogNode Parent
        {
            get {
                return mParent;
            }

            set {
                mParent = value;
            }
        }

        /// <summary>
        /// Looks only at direct children and compares whole names while ignoring case, returning
        /// the first equal child or null; unlike FindText, it neither descends nor matches
        /// substrings.
        /// </summary>
        public HideableDialogNode Find(string sText)
        {
            foreach (HideableDialogNode child in mChildren)
            {
                if (string.Compare(child.Text, sText, true, CultureInfo.CurrentCulture) == 0)
                {
                    return child;
                }
            }
            return null;
        }

        // Search this node's descendants and return the first node whose text contains sText
        public HideableDialogNode FindText(string sText)
        {
            // Empty search text finds nothing rather than everything.
            if (string.IsNullOrEmpty(sText))
            {
                return null;
            }

            string sLowerText = sText.ToLower(CultureInfo.CurrentCulture);

            // The walk is depth-first in child order. A dialog child is tested only on its text
            // and never searched below, while any other child is searched recursively, and the
            // first hit ends the walk. The text passed down is already lowered, so lowering it
            // again has no effect.
            foreach (HideableDialogNode child in mChildren)
            {
                if (child.ItemType == HideableDialogItemType.Dialog)
                {
                    string sChildText = child.Text;
                    if (string.IsNullOrEmpty(sChildText))
                    {
                        continue;
                    }

                    sChildText = sChildText.ToLower(CultureInfo.CurrentCulture);
                    if (!sChildText.Contains(sLowerText))
                        continue;

                    return child;
                }

                // Recurse through the children with the search string
                HideableDialogNode bc = child.FindText(sLowerText);
                if (bc != null)
                {
                    return bc;
                }
            }

            return null;
        }

        private void Init(HideableDialogItemType nType)
        {
            mnItemType = nType;

            CreateCollectionView();
        }

        /// <summary>
        /// Setting Source makes CollectionViewSource create its View. The filter is this node's
        /// SearchFilter, which reads msSearchFilterText each time the view evaluates a child.
        /// </summary>
        private void CreateCollectionView()
        {
            CollectionViewSource collectionViewSource = new CollectionViewSource();
            collectionViewSource.Source = mChildren;
            collectionViewSource.View.Filter = SearchFilter;
            FilteredChildrenView = collectionViewSource.View;
        }

        private void CheckChildren(Nullable<bool> bCheck)
        {
            foreach(HideableDialogNode node in mChildren)
            {
                // Each assignment goes through the IsChecked setter, so the value spreads through
                // the whole subtree, and each child also asks this node to recount.
                node.IsChecked = bCheck;
            }
        }

        private void UpdateCheckState()
        {
            // Takes the first child's value and switches to null, the mixed state, at the first
            // child that differs. Example: children true, true, false give null; children that are
            // all false give false; a node with no children gets false.
            bool bFirst = true;
            Nullable<bool> c = false;
            foreach(HideableDialogNode node in mChildren)
            {
                if(bFirst)
                {
                    c = node.IsChecked;
                    bFirst = false;
                }
                else
                {
                    Nullable<bool> t = node.IsChecked;
                    if(c != t)
                    {
                        c = null;
                        break;
                    }
                }
            }

            // The flag makes the setter only store and notify, so the computed state is not pushed
            // back onto children that disagree.
            mbIgnoreIsCheckedPropertyChanged = true;
            IsChecked = c;
            mbIgnoreIsCheckedPropertyChanged = false;

            // Recounting continues up to the root, because a change here can alter every
            // ancestor's mixed state.
            if (mParent != null)
            {
                mParent.UpdateCheckState();
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string msText = "";

        private ObservableCollection<HideableDialogNode> mChildren = new ObservableCollection<HideableDialogNode>();
        /// <summary>
        /// Starts unchecked; null is the mixed state used when children differ.
        /// </summary>
        private Nullable<bool> mbIsChecked = false;
        private HideableDialogItemType mnItemType;

        // The search filter
        private string msSearchFilterText;

        /// <summary>
        /// True only during UpdateCheckState's own assignment to IsChecked.
        /// </summary>
        private bool mbIgnoreIsCheckedPropertyChanged;
        private HideableDialogSettings mHideableDialog;
        private HideableDialogNode mParent;
        /// <summary>
        /// Once this is non-null, Preview returns it unchanged on every later read.
        /// </summary>
        private object mPreview;
        private bool mbIsSelected;

        // This the view shown to the user
        ICollectionView mFilteredChildrenView;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #region HideableDialogNode Enumerations
        /// <summary>
        /// Only Dialog changes how SearchFilter and FindText test a node; the other kinds are all
        /// treated alike.
        /// </summary>
        public enum HideableDialogItemType
        {
            Invalid,
            Root,
            Application,
            Category,
            Dialog
        }

        #endregion

    }
}
