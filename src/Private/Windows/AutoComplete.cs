/*
 * Adds a drop-down autocomplete to WPF text boxes. The popup draws on a per-box history of entered
 * strings. AutoCompleteManager validates the caller's key, builds an AutoComplete control and
 * places it in the nearest ancestor panel of the text box. It then records the control's history
 * collection under that key, so GetStrings returns the same list the control keeps adding to. Once
 * its template is applied, the control listens to the text box: typed input recomputes matches,
 * while arrow, Return and Escape keys drive the popup. Leaving the box, pressing Return or
 * clicking an entry appends the text to the history. Entries are marked as "current" through a
 * local IsTabStop value rather than ListBox selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;

namespace Autodesk.Private.Windows
{
    [Autodesk.Windows.PrivateUseOnly]
    static public class AutoCompleteManager
    {
        /// <summary>
        /// Maps each caller-supplied key to the history collection of the control created for it.
        /// The collection is stored by reference, so later additions made by the control are
        /// visible through GetStrings. The dictionary is static, so entries live until
        /// DeleteTextBox removes them.
        /// </summary>
        static Dictionary<object, Collection<string>> mObjectDictionary = new Dictionary<object, Collection<string>>();

        /// <summary>
        /// Add AutoComplete into TextBox
        /// </summary>
        /// <param name="textBox">TextBox</param>
        /// <param name="mode">Mode</param>
        static public void AddTextBox(TextBox textBox, object key, AutoCompleteModeType mode)
        {
            AddTextBox(textBox, key, mode, null, null);
        }

        /// <summary>
        /// Add AutoComplete into TextBox
        /// </summary>
        /// <param name="textBox">TextBox</param>
        /// <param name="mode">Mode</param>
        /// <param name="strings">initial group of strings</param>
        static public void AddTextBox(TextBox textBox, object key, AutoCompleteModeType mode, Collection<string> strings)
        {
            AddTextBox(textBox, key, mode, strings, null);
        }

        /// <summary>
        /// Add AutoComplete into TextBox
        /// </summary>
        /// <param name="textBox">TextBox</param>
        /// <param name="mode">Mode</param>
        /// <param name="strings">initial group of strings</param>
        /// <param name="handler">The way to get matched items</param>
        static public void AddTextBox(TextBox textBox, object key, AutoCompleteModeType mode, Collection<string> strings, IAutoCompleteHandler handler)
        {
            if (textBox == null)
            {
                throw new ArgumentNullException("textBox", "Parameter can't be  null");
            }

            if (key == null)
            {
                throw new ArgumentNullException("key", "Parameter can't be null");
            }

            // Keys must be unique. Registering the same key twice throws here, before any control
            // is created or inserted.
            if (mObjectDictionary.ContainsKey(key))
            {
                throw new ArgumentException("This object exists in AutoComplete objects", "key");
            }

            AutoComplete temp = new AutoComplete();

            // The control must be in the visual tree next to the text box for its template and
            // popup to work. If no ancestor can take a child, the call fails here and nothing is
            // recorded under the key.
            if (!InsertAutoComplete(textBox, temp))
            {
                throw new InvalidOperationException("No precedent of textbox can host AutoComplete object");
            }

            temp.TextBox = textBox;
            temp.AutoCompleteMode = mode;
            temp.BorderBrush = Brushes.Black;
            temp.BorderThickness = new Thickness(1, 1, 1, 1);
            temp.Width = textBox.ActualWidth;

            if (strings != null)
            {
                // Passing a collection makes the control use that very instance as its history.
                // Strings added while the user types therefore appear in the caller's collection
                // too.
                temp.HistoryStringList = strings;
            }

            if (handler != null)
            {
                temp.MatchHandler = handler;
            }

            // Added last, so the stored reference is whichever history list the control ended up
            // with: the caller's or the control's own empty default.
            mObjectDictionary.Add(key, temp.HistoryStringList);
        }

        /// <summary>
        /// Remove AutoComplete items from dictionary
        /// </summary>
        /// <param name="key">removed key</param>
        static public void DeleteTextBox(object key)
        {
            if (mObjectDictionary.ContainsKey(key))
            {
                // Only the key mapping is dropped. The AutoComplete control stays where it was
                // inserted and keeps its text box handlers. An unknown key is ignored.
                mObjectDictionary.Remove(key);
            }
        }

        /// <summary>
        /// Get strings from dictionary
        /// </summary>
        /// <param name="key">key</param>
        static public Collection<string> GetStrings(object key)
        {
            // Uses the dictionary indexer, so a key that was never added, or was already deleted,
            // throws KeyNotFoundException instead of returning null.
            return mObjectDictionary[key];
        }

        /// <summary>
        /// Walks up the logical Parent chain from the text box. It looks for the first element
        /// whose type has a public "Children" property, read by reflection, and adds the control to
        /// that collection. Returns false once the chain ends without such an element.
        /// </summary>
        private static bool InsertAutoComplete(FrameworkElement element, AutoComplete obj)
        {
            if (element == null)
            {
                return false;
            }

            if (element.GetType().GetProperty("Children") != null)
            {
                // The value is cast with "as", so this relies on the found Children property being
                // a UIElementCollection, as it is on standard panels.
                UIElementCollection children = element.GetType().InvokeMember("Children", System.Reflection.BindingFlags.GetProperty, null, element, null, null) as UIElementCollection;
                children.Add(obj);
                return true;
            }

            FrameworkElement temp = element.Parent as FrameworkElement;
            return InsertAutoComplete(temp, obj);
        }
    }

    [Autodesk.Windows.PrivateUseOnly]
    class AutoComplete : Control
    {
        /// <summary>
        /// The next two fields are filled from named template parts in OnApplyTemplate and are used
        /// by every input handler afterwards.
        /// </summary>
        private ListBox mListBox;
        private Popup mPopup;
        /// <summary>
        /// Starts as an empty list owned by the control. AddTextBox may replace it with a caller's
        /// collection.
        /// </summary>
        private Collection<string> mHistoryStringList = new Collection<string>();
        /// <summary>
        /// When set, this replaces the built-in prefix matching in GetMatches for both the typing
        /// path and the Down-key path.
        /// </summary>
        private IAutoCompleteHandler mMatchHandler;

        public static readonly DependencyProperty StringItemsProperty;
        public static readonly DependencyProperty AutoCompleteProperty;
        public static readonly DependencyProperty TextBoxProperty;

        static AutoComplete()
        {
            // StringItems holds the current match list. It is marked AffectsMeasure and
            // AffectsArrange, so each new list assigned by the handlers triggers a new layout
            // pass.
            StringItemsProperty = DependencyProperty.Register("StringItems", typeof(ObservableCollection<string>), typeof(AutoComplete), new FrameworkPropertyMetadata((ObservableCollection<string>)null, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, null));
            AutoCompleteProperty = DependencyProperty.Register("AutoComplete", typeof(AutoCompleteModeType), typeof(AutoComplete), new FrameworkPropertyMetadata(AutoCompleteModeType.Append, FrameworkPropertyMetadataOptions.None, null));
            TextBoxProperty = DependencyProperty.Register("TextBox", typeof(TextBox), typeof(AutoComplete), new FrameworkPropertyMetadata((TextBox)null));

            // Makes the control look up its default style, and so its template with the PART_
            // names used below, by its own type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoComplete), new FrameworkPropertyMetadata(typeof(AutoComplete)));
        }

        public AutoComplete()
        {
            // Gives every instance its own list. The metadata default is null, and a shared
            // default would be a single object across all instances.
            this.StringItems = new ObservableCollection<string>();
        }

        public ObservableCollection<string> StringItems
        {
            get { return (ObservableCollection<string>)GetValue(StringItemsProperty); }
            set { SetValue(StringItemsProperty, value); }
        }

        public AutoCompleteModeType AutoCompleteMode
        {
            get { return (AutoCompleteModeType)GetValue(AutoCompleteProperty); }
            set { SetValue(AutoCompleteProperty, value); }
        }

        public TextBox TextBox
        {
            get { return (TextBox)GetValue(TextBoxProperty); }
            set { SetValue(TextBoxProperty, value); }
        }

        public Collection<string> HistoryStringList
        {
            get { return mHistoryStringList; }
            set { mHistoryStringList = value; }
        }

        public IAutoCompleteHandler MatchHandler
        {
            set { mMatchHandler = value; }
            get { return mMatchHandler; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both parts are required. A template lacking either name leaves the field null and
            // the next lines throw. TextBox must also already be set, since handlers are attached
            // to it here.
            this.mListBox = this.Template.FindName("PART_TextList", this) as ListBox;
            this.mPopup = this.Template.FindName("PART_TextBoxPopup", this) as Popup;

            // Registered with handledEventsToo so clicks on list entries still reach
            // OnTextListMouseDown even when the list or its items mark the press as handled.
            this.mListBox.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(OnTextListMouseDown), true);
            this.mListBox.MouseMove += new MouseEventHandler(OnTextListMouseMove);

            //events of TextBox
            TextBox.LostFocus += new RoutedEventHandler(OnTextBoxLostFocus);
            this.TextBox.KeyUp += new KeyEventHandler(OnTextBoxKeyUp);

            //receive text input even when already handled
            this.TextBox.AddHandler(UIElement.TextInputEvent, new TextCompositionEventHandler(OnTextBoxTextInput), true);

            //set popup properites
            this.mPopup.PlacementTarget = this.TextBox;
            // Anchors the popup directly under the text box it serves.
            this.mPopup.Placement = PlacementMode.Bottom;
        }

        /// <summary>
        /// An item counts as current only if its container exists and IsTabStop was set locally to
        /// true by SelectItem. Default or style values are ignored because ReadLocalValue is used.
        /// Items whose containers are not generated never count.
        /// </summary>
        private bool IsItemSelected(object item)
        {
            ListBoxItem listItem = this.mListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
            return listItem != null && true.Equals(listItem.ReadLocalValue(Control.IsTabStopProperty));
        }

        private void SelectItem(object item)
        {
            // Clears the marker on every generated container first, so at most one item carries a
            // local IsTabStop of true.
            foreach (object cur in this.mListBox.Items)
            {
                ListBoxItem tItem = this.mListBox.ItemContainerGenerator.ContainerFromItem(cur) as ListBoxItem;
                if (tItem != null)
                {
                    tItem.IsTabStop = false;
                }
            }

            // Scrolling and then forcing layout makes sure the target's container is generated
            // before it is looked up. Otherwise a virtualized, off-screen item would have no
            // container and could not be marked.
            this.mListBox.ScrollIntoView(item);
            this.mListBox.UpdateLayout();
            ListBoxItem listItem = this.mListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
            if (listItem != null)
            {
                listItem.IsTabStop = true;
            }
        }

        private void OnTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Return commits the current text to history, at most once per distinct
                    // string, and hides the popup.
                    if (!this.mHistoryStringList.Contains(this.TextBox.Text))
                    {
                        this.mHistoryStringList.Add(this.TextBox.Text);
                    }
                    this.mPopup.IsOpen = false;
                    break;
                case Key.Up:
                    if (this.mPopup.IsOpen)
                    {
                        foreach (object item in this.mListBox.Items)
                        {
                            if (IsItemSelected(item))
                            {
                                int index = this.mListBox.Items.IndexOf(item);
                                // At the first entry (index 0) Up does nothing, so the marker and
                                // text stay put. Each move also copies the new entry into the text
                                // box.
                                if (index > 0)
                                {
                                    SelectItem(this.mListBox.Items[index - 1]);
                                    this.TextBox.Text = this.mListBox.Items[index - 1] as string;
                                }

                                break;
                            }
                        }
                    }
                    break;
                case Key.Down:
                    if (this.mPopup.IsOpen)
                    {
                        // Tracks whether a marked item was found. If none was, the first Down
                        // press marks entry 0. If the last entry is already marked, the press
                        // changes nothing but still counts as found.
                        bool isChanged = false;
                        foreach (object item in this.mListBox.Items)
                        {
                            if (this.IsItemSelected(item))
                            {
                                int index = this.mListBox.Items.IndexOf(item);
                                if (index < this.mListBox.Items.Count - 1)
                                {
                                    SelectItem(this.mListBox.Items[index + 1]);
                                    this.TextBox.Text = this.mListBox.Items[index + 1] as string;
                                }

                                isChanged = true;

                                break;
                            }
                        }

                        if (!isChanged)
                        {
                            SelectItem(this.mListBox.Items[0]);
                            this.TextBox.Text = this.mListBox.Items[0] as string;
                        }
                    }
                    else
                    {
                        // With the popup closed, Down on an empty box in Suggest mode opens the
                        // full suggestion list. An empty prefix matches every history string, for
                        // example history {"beta", "alpha"} gives "alpha", "beta".
                        if (this.TextBox.Text.Length == 0)
                        {
                            if (this.AutoCompleteMode.Equals(AutoCompleteModeType.Suggest))
                            {
                                if (this.mMatchHandler == null)
                                {
                                    this.StringItems = GetItemCollection(this.GetMatches(this.TextBox.Text, this.AutoCompleteMode));
                                }
                                else
                                {
                                    this.StringItems = GetItemCollection(this.mMatchHandler.GetMatches(this.TextBox.Text, this.AutoCompleteMode));
                                }

                                if (this.StringItems.Count == 0)
                                {
                                    return;
                                }

                                this.mPopup.IsOpen = true;
                                this.mPopup.StaysOpen = false;
                            }
                        }
                    }
                    break;
                case Key.Escape:
                    this.mPopup.IsOpen = false;
                    break;
                case Key.Right:
                    // Returns before the switch ends, which has the same effect as break here. Any
                    // other key falls through with no action.
                    return;
            }
        }

        /// <summary>
        /// Copies the matches into a new ObservableCollection. Assigning a fresh instance to
        /// StringItems each time makes the dependency property register a change.
        /// </summary>
        private static ObservableCollection<string> GetItemCollection(ICollection<string> strings)
        {
            ObservableCollection<string> temp = new ObservableCollection<string>();

            foreach (string cur in strings)
            {
                temp.Add(cur);
            }
            return temp;
        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // Empty text is never stored. Otherwise the text is added only if the history does not
            // already contain it.
            if (!string.IsNullOrEmpty(this.TextBox.Text))
            {
                if (!this.mHistoryStringList.Contains(this.TextBox.Text))
                {
                    this.mHistoryStringList.Add(this.TextBox.Text);
                }
            }
        }

        /// <summary>
        /// Runs on every text input event, including ones the TextBox has already handled, and
        /// rebuilds the match list from the box's current Text.
        /// </summary>
        private void OnTextBoxTextInput(object sender, TextCompositionEventArgs e)
        {
            if (this.mMatchHandler == null)
            {
                this.StringItems = GetItemCollection(this.GetMatches(this.TextBox.Text, this.AutoCompleteMode));
            }
            else
            {
                this.StringItems = GetItemCollection(this.mMatchHandler.GetMatches(this.TextBox.Text, this.AutoCompleteMode));
            }

            // With no matches the popup is hidden, and in Append mode the text is left as typed.
            if (this.StringItems.Count == 0)
            {
                this.mPopup.IsOpen = false;
                return;
            }

            if (this.TextBox.Text.Length != 0)
            {
                // Append mode completes inline. For example, typed "ap" with match "apple" sets
                // the text to "apple" and selects the 3 added characters from index 2, so the next
                // keystroke replaces the suggestion.
                if (this.AutoCompleteMode.Equals(AutoCompleteModeType.Append))
                {
                    string acutalString = this.TextBox.Text;
                    this.TextBox.Text = this.StringItems[0];
                    this.TextBox.Select(acutalString.Length, this.TextBox.Text.Length - acutalString.Length);
                }
                else
                {
                    // Other modes show the popup instead. It opens only if it is not already open,
                    // and StaysOpen false lets a click elsewhere close it.
                    if (!this.AutoCompleteMode.Equals(AutoCompleteModeType.Append) && !this.mPopup.IsOpen)
                    {
                        this.mPopup.IsOpen = true;
                        this.mPopup.StaysOpen = false;
                    }
                }
            }
        }

        private ListBoxItem GetItem(MouseEventArgs args)
        {
            ListBoxItem item = null;

            // Hit-tests at the pointer. If the element hit is a child inside an entry, such as its
            // text, ContainerFromElement climbs to the enclosing ListBoxItem. Returns null when
            // the pointer is over no entry.
            DependencyObject depObj = this.mListBox.InputHitTest(args.GetPosition(this.mListBox)) as DependencyObject;

            if (depObj != null)
            {
                item = depObj as ListBoxItem;
                if (item == null)
                {
                    item = this.mListBox.ContainerFromElement(depObj) as ListBoxItem;
                }
            }

            return item;
        }

        private void OnTextListMouseMove(object sender, MouseEventArgs e)
        {
            ListBoxItem item = GetItem(e);

            if (item != null)
            {
                // Hovering moves the current-item marker, so a later Up or Down press continues
                // from the hovered entry.
                this.SelectItem(item.Content);
            }
        }

        private void OnTextListMouseDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = GetItem(e);

            if (item != null)
            {
                // Clicking an entry copies it into the text box, closes the popup and records the
                // string in history if it is new.
                this.TextBox.Text = item.Content as string;
                this.mPopup.IsOpen = false;
                if (!this.mHistoryStringList.Contains(this.TextBox.Text))
                {
                    this.mHistoryStringList.Add(this.TextBox.Text);
                }
            }
        }

        /// <summary>
        /// Default matcher: keeps history strings that start with the text. The comparison uses the
        /// current culture and is case-sensitive, and the results are sorted with string.Compare.
        /// </summary>
        private List<string> GetMatches(string text, AutoCompleteModeType mode)
        {
            List<string> matches = new List<string>();

            foreach (string cur in this.mHistoryStringList)
            {
                if (cur.StartsWith(text, StringComparison.CurrentCulture))
                {
                    matches.Add(cur);
                }
            }

            matches.Sort(string.Compare);

            // Append mode needs only one candidate, so all but the first sorted match are dropped.
            // For example, "ap" over {"apricot", "apple"} yields just "apple".
            if (mode.Equals(AutoCompleteModeType.Append))
            {
                if (matches.Count > 1)
                {
                    matches.RemoveRange(1, matches.Count - 1);
                }
            }

            return matches;
        }
    }
}
