/*
 * Attaches history-based suggestions to a TextBox by placing a templated AutoComplete control in
 * the nearest ancestor panel. The control hooks the TextBox's key, text-input and focus events.
 * Typed text is prefix-matched against the history, either by the built-in GetMatches or by a
 * supplied IAutoCompleteHandler. In AutoAppend mode the first match is filled in inline, and in
 * the other mode the matches are listed in a popup that arrow keys and the mouse move through.
 * Entered values are added to the history list, and AutoCompleteManager keeps a reference to that
 * same list per key so callers can read it back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Windows.Markup;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Documents;
using System.Linq;




namespace Autodesk.Windows
{
    public static class AutoCompleteManager
    {
        /// <summary>
        /// Maps each caller key to the very list instance its AutoComplete appends to, so
        /// GetStrings returns the live history, including values entered after registration.
        /// </summary>
        private static Dictionary<object, List<string>> mObjectDictionary = new Dictionary<object, List<string>>();

        /// <summary>
        ///  Add a TextBox
        /// </summary>
        /// <param name="tb"> TextBox </param>
        public static void AddTextBox(TextBox tb, object key,AutoCompleteModeType mode)
        {
            AddTextBox(tb, key, mode,null as List<string>, null as IAutoCompleteHandler);
        }


       
        /// <summary>
        ///  Add a TextBox and intial AutoComplete History string list
        /// </summary>
        /// <param name="tb"> target TextBox </param>
        /// <param name="key">  the key for the history string list(unique) </param>
        /// <param name="strings"> initial history string list</param>
        public static void AddTextBox(TextBox tb, object key, AutoCompleteModeType mode, List<string> strings)
        {
            AddTextBox(tb, key, mode, strings,null as IAutoCompleteHandler);
        }
       

        /// <summary>
        ///  Add a TextBox and intial AutoComplete History string list
        /// </summary>
        /// <param name="tb"> target TextBox </param>
        /// <param name="key">  the key for the history string list(unique) </param>
        /// <param name="mode"> AutoComplete mode for TextBox</param>
        /// <param name="strings"> initial history string list</param>
        /// <param name="handler"> user defined match strategy </param>
        
        public static void AddTextBox(TextBox tb, object key,AutoCompleteModeType mode, List<string> strings, IAutoCompleteHandler handler)
        {
            if (tb == null)
            {
                throw new ArgumentNullException("tb", "Parameter can't be  null");
            }
            if (key == null)
            {
                throw new ArgumentNullException("key", "Parameter can't be null");
            }
            // Duplicate keys are rejected before any control is created, so a failed call leaves
            // the dictionary and the visual tree unchanged.
            if (mObjectDictionary.ContainsKey(key))
            {
                throw new ArgumentException("This object exists in AutoComplete objects", "key");
            }
            AutoComplete auto = new AutoComplete();
            // The AutoComplete must sit in the visual tree for its template to be applied; without
            // a hosting panel above the TextBox the call fails here before any state is recorded.
            if (!InsertAutoComplete(tb, auto))
            {
                throw new ApplicationException("No precedent of textbox can host AutoComplete object");
            }
            // TextBox must be assigned before the template is applied, because OnApplyTemplate
            // subscribes to its events.
            auto.TextBox = tb;
            auto.AutoCompleteMode = mode;
            auto.BorderBrush = Brushes.Black;
            auto.BorderThickness = new Thickness(1, 1, 1, 1);
            auto.Width = tb.ActualWidth;

            if (strings != null)
            {
                // The caller's list is stored by reference, not copied, so later entries are
                // appended to that same list.
                auto.HistoryStringList = strings;
            }
            if (handler != null)
            {
                auto.MatchHandler = handler;
            }
            mObjectDictionary.Add(key, auto.HistoryStringList);
        }

        /// <summary>
        ///  Get A Autocomplete History string list
        /// </summary>
        /// <param name="key"> the key for the history string list(unique)</param>
        /// <returns> Autocomplete History string list </returns>
        public static List<string> GetStrings(object key)
        {
           // The Dictionary indexer throws KeyNotFoundException for a key never passed to
           // AddTextBox.
           return mObjectDictionary[key];
        }

        /// <summary>
        /// Walks up the logical Parent chain from the element until it finds one exposing a
        /// "Children" property, found by reflection, and adds the control to that collection;
        /// returns false once the chain runs out.
        /// </summary>
        private static bool InsertAutoComplete(FrameworkElement element, AutoComplete obj)
        {
            if (element == null)
            {
                return false;
            }

            if (element.GetType().GetProperty("Children") != null)
            {
                UIElementCollection collection = element.GetType().InvokeMember("Children", BindingFlags.GetProperty, null, element, null) as UIElementCollection;
                collection.Add(obj);
                return true;
            }
            else
            {
                FrameworkElement parent = element.Parent as FrameworkElement;
                return InsertAutoComplete(parent, obj);  
            }
        }
    }

    /// <summary>
    /// Holds the history, computes matches into StringItems and drives the popup list. Which list
    /// entry is highlighted is tracked through each ListBoxItem's IsTabStop flag rather than
    /// ListBox selection: exactly one container has it set to true.
    /// </summary>
    internal class AutoComplete : Control
    {
        public static readonly DependencyProperty StringItemsProperty;
        public static readonly DependencyProperty AutoCompleteProperty;
        public static readonly DependencyProperty TextBoxProperty;
       

        private List<string> mHistoryStringList = new List<string>();
        private ListBox mListBox;
        private Popup mPopup;
        private IAutoCompleteHandler mMatchHandler;

        static AutoComplete()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoComplete), new FrameworkPropertyMetadata(typeof(AutoComplete)));

            FrameworkPropertyMetadata itemsMetadata = new FrameworkPropertyMetadata();
            // Dependency property metadata needs a default instance; each match pass replaces
            // StringItems with a new collection instead of editing this one.
            itemsMetadata.DefaultValue = new ObservableCollection<string>();
            itemsMetadata.AffectsArrange = true;
            itemsMetadata.AffectsMeasure = true;
            itemsMetadata.AffectsRender = true;

            StringItemsProperty = DependencyProperty.Register("StringItems",
                typeof(ObservableCollection<string>), typeof(AutoComplete), itemsMetadata);

            AutoCompleteProperty = DependencyProperty.Register("AutoComplete", typeof(AutoCompleteModeType),
                typeof(AutoComplete), new PropertyMetadata(AutoCompleteModeType.AutoAppend));

            TextBoxProperty = DependencyProperty.Register("TextBox", typeof(TextBox),
               typeof(AutoComplete),new PropertyMetadata(null));


            
            
        }
        public ObservableCollection<string> StringItems
        {
            get { return (ObservableCollection<string>)GetValue(StringItemsProperty);}
            set { SetValue(StringItemsProperty, value); }

        }  

        public AutoCompleteModeType AutoCompleteMode
        {
            get { return (AutoCompleteModeType)GetValue(AutoCompleteProperty);}
            set { SetValue(AutoCompleteProperty , value); }
        }

        public TextBox TextBox
        {
            get { return (TextBox)GetValue(TextBoxProperty); }
            set { SetValue(TextBoxProperty,value); }
        }

        public List<string> HistoryStringList
        {
            get { return mHistoryStringList; }
            set { mHistoryStringList = value; }
        }

        public IAutoCompleteHandler MatchHandler
        {
            get{ return mMatchHandler;}
            set { mMatchHandler = value; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The style found through DefaultStyleKey must provide a ListBox named PART_TextList
            // and a Popup named PART_TextBoxPopup, since both are used without null checks.
            mListBox = Template.FindName("PART_TextList", this) as ListBox;
            mPopup = Template.FindName("PART_TextBoxPopup", this) as Popup;

            // Registered with handledEventsToo so the press still reaches this handler after the
            // list or its items have marked it handled.
            mListBox.AddHandler(MouseDownEvent, new MouseButtonEventHandler(OnTextListMouseDown), true);
            mListBox.MouseMove += new MouseEventHandler(OnTextListMouseMove);
            TextBox.LostFocus += new RoutedEventHandler(OnTextBoxLostFocus);
            TextBox.KeyUp += new KeyEventHandler(OnTextBoxKeyUp);
            // Also registered for handled events, because the TextBox consumes text input itself;
            // by the time this runs, Text includes the typed character.
            TextBox.AddHandler(TextBoxBase.TextInputEvent, new TextCompositionEventHandler(OnTextBoxTextInput), true);

            mPopup.PlacementTarget = TextBox;
            mPopup.Placement = PlacementMode.Bottom;
        }

        private bool IsItemSelected(object item)
        {
            // Reads the IsTabStop marker set by SelectItem; this needs the item's container to
            // have been generated.
            ListBoxItem selectedItem = mListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
            return true.Equals(selectedItem.ReadLocalValue(Control.IsTabStopProperty));
        }

        /// <summary>
        /// Clears the marker on every generated container, then sets it on the target, so at most
        /// one item counts as highlighted.
        /// </summary>
        private void SelectItem(object item)
        {
            foreach (object obj in mListBox.Items)
            {
                ListBoxItem unselectedItem = mListBox.ItemContainerGenerator.ContainerFromItem(obj) as ListBoxItem;
                unselectedItem.IsTabStop = false;
            }

            ListBoxItem selectedItem = mListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
            selectedItem.IsTabStop = true;    
        }


        private void OnTextBoxKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Enter commits the current text to the history (once only) and closes the popup.
                case Key.Return:
                    ///add textbox text into history string list if not exist
                    if (!mHistoryStringList.Contains(TextBox.Text))
                    {
                        mHistoryStringList.Add(TextBox.Text);
                    }
                    mPopup.IsOpen = false;
                    break;
                // Up moves the highlight one item earlier and copies that item into the TextBox.
                // At the first item, or with nothing highlighted, nothing changes.
                case Key.Up:
                    if (mPopup.IsOpen)
                    {
                        foreach (object item in mListBox.Items)
                        {
                            if (IsItemSelected(item))
                            {
                                int index = mListBox.Items.IndexOf(item);
                                if (index <= 0)
                                {
                                    break;
                                }
                                SelectItem(mListBox.Items[index - 1]);
                                // Setting Text in code does not raise TextInput, so moving through
                                // the list does not recompute the matches underneath it.
                                TextBox.Text = mListBox.Items[index - 1] as string;
                                break;
                            }
                        }
                    }
                    break;
                // Down moves the highlight one item later and stops at the last item. With nothing
                // highlighted yet, it jumps to the first item.
                case Key.Down:
                    if (mPopup.IsOpen)
                    {
                        bool notfound = true;
                        foreach (object item in mListBox.Items)
                        {
                            if (IsItemSelected(item))
                            {
                                int index = mListBox.Items.IndexOf(item);
                                if (index < mListBox.Items.Count - 1)
                                {
                                    SelectItem(mListBox.Items[index + 1]);
                                    TextBox.Text = mListBox.Items[index + 1] as string;
                                }
                                notfound = false;
                                break;
                            }
                        }
                        if (notfound)
                        {
                            SelectItem(mListBox.Items[0]);
                            TextBox.Text = mListBox.Items[0] as string;
                        }
                    }
                    else
                    {
                        // With the popup closed, Down on an empty box in AutoSuggest mode opens
                        // the full history. Every history entry starts with the empty text, so all
                        // entries match, sorted.
                        if (TextBox.Text.Length == 0 && AutoCompleteMode.Equals(AutoCompleteModeType.AutoSuggest))
                        {
                            if (mMatchHandler == null)
                            {
                                StringItems = GetItemCollection(GetMatches(TextBox.Text, AutoCompleteMode));
                            }
                            else
                            {
                                StringItems = GetItemCollection(mMatchHandler.GetMatches(TextBox.Text, AutoCompleteMode));
                            }
                            if (StringItems.Count == 0)
                            {
                                break;
                            }
                            mPopup.IsOpen = true;
                            // StaysOpen false lets a click outside the popup close it.
                            mPopup.StaysOpen = false;
                        }
                    }
                    break;
                case Key.Right:
                    break;
                case Key.Escape:
                    mPopup.IsOpen = false;
                    break;

            }
        }

        
        private ObservableCollection<string> GetItemCollection(List<string> strings)
        {
            ObservableCollection<string> collection = new ObservableCollection<string>();
            foreach (string item in strings)
            {
                collection.Add(item);
            }
            return collection;
        }

        /// <summary>
        /// Leaving the box stores non-empty text in the history once, so values typed without
        /// pressing Enter are still remembered.
        /// </summary>
        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            ///add textbox text into history string list if not exist
            if ((!string.IsNullOrEmpty(TextBox.Text)) && !mHistoryStringList.Contains(TextBox.Text))
            {
                mHistoryStringList.Add(TextBox.Text);
            }
        }

        /// <summary>
        /// Recomputes matches after every typed character. No match closes the popup. Empty text
        /// leaves the popup and the text as they are.
        /// </summary>
        private void OnTextBoxTextInput(object sender, TextCompositionEventArgs e)
        {
            if (mMatchHandler == null)
            {
                StringItems = GetItemCollection(GetMatches(TextBox.Text, AutoCompleteMode));
            }
            else
            {
                StringItems = GetItemCollection(mMatchHandler.GetMatches(TextBox.Text, AutoCompleteMode));
            }
            if (StringItems.Count == 0)
            {
                mPopup.IsOpen = false;
                return;
            }

            if (TextBox.Text.Length != 0)
            {

                if (AutoCompleteMode.Equals(AutoCompleteModeType.AutoAppend))
                {
                    // Inline completion: typing "ab" with history "abd", "abc" gives the match
                    // "abc". The box becomes "abc" and Select(2, 1) highlights the appended "c",
                    // so the next keystroke replaces it.
                    string textBoxText = TextBox.Text;
                    TextBox.Text = StringItems[0];
                    TextBox.Select(textBoxText.Length, TextBox.Text.Length - textBoxText.Length);
                }
                else
                {
                    // In the suggest mode the popup is opened only if it is not already open, so
                    // typing more characters only refreshes StringItems.
                    if (!AutoCompleteMode.Equals(AutoCompleteModeType.AutoAppend) && !mPopup.IsOpen)
                    {
                        mPopup.IsOpen = true;
                        mPopup.StaysOpen = false;
                    }
                }

            }
        }

        /// <summary>
        /// Hit-tests at the mouse position inside the list. When the hit element is a child of an
        /// item, such as its text, ContainerFromElement walks up to the owning ListBoxItem. Returns
        /// null over empty space.
        /// </summary>
        private ListBoxItem GetItem(MouseEventArgs args)
        {
            ListBoxItem container = null;
            DependencyObject obj = mListBox.InputHitTest(args.GetPosition(mListBox)) as DependencyObject;
            if (obj != null)
            {

                container = obj as ListBoxItem;
                if (container == null)
                {
                    container = mListBox.ContainerFromElement(obj) as ListBoxItem;
                }
            }
            return container;
        }

        /// <summary>
        /// Hovering only moves the highlight; the TextBox changes only on a click.
        /// </summary>
        private void OnTextListMouseMove(object sender, MouseEventArgs e)
        {
            ListBoxItem item = GetItem(e);
            if (item != null)
            {
                SelectItem(item.Content);
            }
        }

        /// <summary>
        /// A click copies the item's text into the box, closes the popup and records the text in
        /// history if it is new.
        /// </summary>
        private void OnTextListMouseDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem item = GetItem(e);
            if (item != null)
            {
                TextBox.Text = item.Content as string;
                mPopup.IsOpen = false;
                ///add textbox text into history string list if not exist
                if(!mHistoryStringList.Contains(TextBox.Text))
                {
                    mHistoryStringList.Add(TextBox.Text); 
                }
            }
           
        }



        /// <summary>
        /// Uses the culture-sensitive, case-sensitive StartsWith, so "Ab" does not match "abc".
        /// Results are sorted with string.Compare. In AutoAppend mode only the first sorted match
        /// is kept, because only one string can be appended inline.
        /// </summary>
        private List<string> GetMatches(string text, AutoCompleteModeType mode)
        {
            List<string> matchStrings = new List<string>();
            foreach (string s in mHistoryStringList)
            {
                if (s.StartsWith(text))
                {
                    matchStrings.Add(s);
                }
            }
            matchStrings.Sort(string.Compare);
            if (mode.Equals(AutoCompleteModeType.AutoAppend) && matchStrings.Count > 1)
            {
                matchStrings.RemoveRange(1, matchStrings.Count - 1);
            }
            return matchStrings;
        }

    }

}
