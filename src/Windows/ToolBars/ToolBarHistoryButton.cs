using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Data;
using System.ComponentModel;

namespace Autodesk.Windows.ToolBars
{
	/// <summary>
	/// Internally used class. 
	/// </summary>
	[InternalUseOnly]
	[ContentProperty("Items")]
	public class ToolBarHistoryButton : RibbonButton
	{
		#region Public Events
		/// <summary>
		/// Raised when the drop down in opening
		/// </summary>
		[InternalUseOnly]
		public event EventHandler DropDownOpening;

		/// <summary>
		/// Raised when the drypdown is closed
		/// </summary>
		[InternalUseOnly]
		public event EventHandler DropDownClosed;
		#endregion // Public Events

		#region Private Members
		private string mItemIdRoot = "ID_HistoryItem";
		private bool mbAppendSuffixId;
		private bool mbEnableUsingCommandHandler;

		private string mSingularStackMessage = String.Empty;
		private string mPluralStackMessage = String.Empty;

		private ObservableCollection<Object> mItems = new ObservableCollection<object>();
		private RibbonItemCollection mItemsSourceWrappers = new RibbonItemCollection();
		private IEnumerable mItemsSource = null;

		private ListCollectionView mItemsView;
		private ListCollectionView mItemsSourceView;
		#endregion // Private Members

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		[InternalUseOnly]
		public ToolBarHistoryButton()
		{
			CommonInitialize();
		}

		/// <summary>
		/// Constructor which allows the user to specify the ItemRootId at creation time, as opposed to after creation
		/// </summary>
		/// <param name="itemIdRoot">The text to be appended to the start of all HistoryItems</param>
		[InternalUseOnly]
		public ToolBarHistoryButton(String itemIdRoot)
		{
			if (String.IsNullOrEmpty(itemIdRoot))
			{
				throw new ArgumentNullException("itemIdRoot");
			} // end if

			CommonInitialize();
			mItemIdRoot = itemIdRoot;
		}
		#endregion // Constructors

		#region Public Members

		#region Public Properties
		/// <summary>
		/// Collection which stores all the history items
		/// </summary>
		[InternalUseOnly]
		public ObservableCollection<Object> Items
		{
			get
			{
				return mItems;
			}
		}

		/// <summary>
		/// Sets a collection of items that this command item should use to generate a drop down list.
		/// </summary>
		[InternalUseOnly]
		[DefaultValue(null)]
		public IEnumerable ItemsSource
		{
			get
			{
				return (mItemsSource == null) ? (IEnumerable)Items : mItemsSource;
			}
			set
			{
				if (Object.ReferenceEquals(mItemsSource, value))
				{
					return;
				} // end if

				INotifyCollectionChanged inccValue = value as INotifyCollectionChanged;
				if (null == inccValue && null != value)
				{
					throw new ArgumentException("value must implement the int INotifyCollectionChangederface", "ItemsSource");
				} // end if

				if (null != mItemsSource)
				{
					INotifyCollectionChanged inccSource = mItemsSource as INotifyCollectionChanged;
					inccSource.CollectionChanged -= ItemsSource_CollectionChanged;
				} // end if

				if (null != inccValue)
				{
					inccValue.CollectionChanged += ItemsSource_CollectionChanged;
				} // end if

				mItemsSource = value;
				InitializeItemsSourceView();
				NotifyPropertyChanged("ItemsSource", "ItemsView");
			}
		}

		/// <summary>
		/// This method is used to correctly get a list of target items, useful for
		/// an external collection update.
		/// </summary>
		/// <param name="item">The pulseable item</param>
		/// <returns>The target items</returns>
		public IEnumerable GetSelectedItems(RibbonItem item)
		{
			ArrayList _items = new ArrayList();

			IEnumerator enumerator = this.ItemsSource.GetEnumerator();
			if (Object.ReferenceEquals(item, this))
			{
				if (enumerator.MoveNext())
				{
					_items.Add(GetTargetItem(enumerator.Current));
				}
			}
			else
			{
				Object target = GetTargetItem(item);
				bool found = false;
				while (enumerator.MoveNext())
				{
					Object value = GetTargetItem(enumerator.Current);
					_items.Add(value);
					if (Object.ReferenceEquals(value, target))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					_items.Clear();
				}
			}
			return _items;
		}

		/// <summary>
		/// Specifies whether to use a CommandHandler object to handle the command...
		/// </summary>
		/// <value>True to use a CommandHandler object}; otherwise, the command will be use command pattern
		/// classes, or the Command property if the ICommandHandler is null</value>
		[InternalUseOnly]
		[DefaultValue(false)]
		public bool EnableUsingCommandHandler
		{
			get
			{
				return mbEnableUsingCommandHandler;
			}
			set
			{
				if (mbEnableUsingCommandHandler == value)
				{
					return;
				} // end if

				mbEnableUsingCommandHandler = value;
				NotifyPropertyChanged("EnableUsingCommandHandler");
			}
		}

		/// <summary>
		/// Gets the root id for the scrollable items.
		/// </summary>
		[InternalUseOnly]
		[DefaultValue("ID_HistoryItem")]
		public string ItemRootId
		{
			get
			{
				return mItemIdRoot;
			}
		}

		/// <summary>
		/// Gets or sets the ItemsCollection to support binding to a ListCollectionView object...
		/// </summary>
		[PrivateUseOnly]
		public ListCollectionView ItemsView
		{
			get
			{
				return (mItemsSource != null) ? mItemsSourceView : mItemsView;
			}
			set
			{
				if (mItemsSource != null)
				{
					if (Object.ReferenceEquals(mItemsSourceView, value))
					{
						return;
					} // end if

					mItemsSourceView = value;
				}
				else
				{
					if (Object.ReferenceEquals(mItemsView, value))
					{
						return;
					} // end if

					mItemsView = value;
				}

				NotifyPropertyChanged("ItemsView");
			}
		}

		/// <summary>
		/// Gets the count of the number of selected items in the collection...
		/// </summary>
		[InternalUseOnly]
		public uint SelectionCount
		{
			get
			{
				uint result = 0;
				if ((mItemsSource != null) && (mItemsSourceWrappers.Count > 0))
				{
					foreach (ToolBarHistoryItem itm in mItemsSourceWrappers)
					{
						if (itm.IsPreselected)
						{
							++result;
						}
					}
				}
				else
				{
					foreach (ToolBarHistoryItem itm in Items)
					{
						if (itm.IsPreselected)
						{
							++result;
						}
					}
				}

				return result;
			}
			internal set
			{
				// pulseable, just provided for changing states
				NotifyPropertyChanged("SelectionCount", "SelectionStackMessage");
			}
		}

		/// <summary>
		/// Gets the localized message that should be displayed for zero or one items, when the selection changes...
		/// </summary>
		[PrivateUseOnly]
		public string SelectionStackMessage
		{
			get
			{
				uint count = SelectionCount;
				return (count <= 1) ? SingularStackMessage : String.Format(CultureInfo.CurrentCulture, this.PluralStackMessage, count);
			} // end get
		} // end property SelectionStatckMessage

		/// <summary>
		/// Gets the message that should be popped-up when there's nothing in the Items collection...
		/// </summary>
		[PrivateUseOnly]
		public string CancelMessage
		{
			get
			{
				return ComponentManager.Resources["QAT_CancelCommand"] as string;
			}
		}
		#endregion
		#endregion // Public members

		#region Protected Members

		#region Protected Properties
		/// <summary>
		/// Specifies whether to append the ItemCount to the ItemRootId when a new item is added...
		/// </summary>
		[InternalUseOnly]
		[DefaultValue(false)]
		protected bool AppendSuffixId
		{
			get
			{
				return mbAppendSuffixId;
			}
			set
			{
				if (mbAppendSuffixId == value)
				{
					return;
				} // end if

				mbAppendSuffixId = value;
				NotifyPropertyChanged("AppendSuffixId");
			}
		}

		/// <summary>
		/// Gets or sets the message to e.g. format "1 item selected...
		/// </summary>
		[InternalUseOnly]
		[DefaultValue("")]
		protected string SingularStackMessage
		{
			get
			{
				return mSingularStackMessage;
			}
			set
			{
				SetStackMessageProperty(ref mSingularStackMessage, value, "SingularStackMessage");
			}
		}

		/// <summary>
		/// Gets or sets the message to e.g. format "2 items selected...
		/// </summary>
		[InternalUseOnly]
		[DefaultValue("")]
		protected string PluralStackMessage
		{
			get
			{
				return mPluralStackMessage;
			}
			set
			{
				SetStackMessageProperty(ref mPluralStackMessage, value, "PluralStackMessage");
			}
		}
		#endregion // Protected Properties

		#region Protected Methods
		/// <summary>
		/// Provides a method to add an item to the history list
		/// </summary>
		/// <param name="item">The item to add</param>
		[InternalUseOnly]
		public void Push(Object item)
		{
			if (mItemsSource != null)
			{
				throw new System.InvalidOperationException("ItemsSource must be null");
			} // end if

			Items.Insert(0, CreateHistoryItem(item));
			SetDefaultSelection();
			IsEnabled = true;
		}

		/// <summary>
		/// Provides a method to pop a specified item from the history list
		/// </summary>
		/// <param name="item">The item to pop</param>
		[InternalUseOnly]
		public void Pop(Object item)
		{
			if (mItemsSource != null)
			{
				throw new System.InvalidOperationException("ItemsSource must be null");
			} // end if

			if (Items.Count == 0)
			{
				throw new System.IndexOutOfRangeException("The history list is empty");
			} // end if
			if (!Object.ReferenceEquals(Items[0], item))
			{
				ToolBarHistoryItem ti = Items[0] as ToolBarHistoryItem;
				if (ti == null || !Object.ReferenceEquals(ti.TargetItem, item))
				{
					throw new System.ArgumentException("specified item is not at the top of the history list", "item");
				} // end if
			} // end if

			Items.RemoveAt(0);
			SetDefaultSelection();
		}

		/// <summary>
		/// Provides a method to pop one or more items from the top of the history list
		/// </summary>
		/// <param name="numberOfItems">The number of items to remove from the top of the list</param>
		[InternalUseOnly]
		public void Pop(uint numberOfItems)
		{
			if (mItemsSource != null)
			{
				throw new System.InvalidOperationException("ItemsSource must be null");
			} // end if

			if (Items.Count == 0)
			{
				throw new System.IndexOutOfRangeException("The history list is empty");
			} // end if
			if (Items.Count < numberOfItems)
			{
				throw new System.IndexOutOfRangeException("the history list contains less than the specified number of items");
			} // end if

			for (int i = 0; i < numberOfItems; i++)
			{
				Items.RemoveAt(0);
			} // end for (int i = 0; i < numberOfItems; i++)
			SetDefaultSelection();
		} // end method Pop

		/// <summary>
		/// Remove all items from the pop-up menu
		/// </summary>
		[InternalUseOnly]
		public void PopAll()
		{
			if (Items.Count > 0)
			{
				Pop((uint)Items.Count);
			} // end if
		} // end method PopAll

		/// <summary>
		/// Copies the properties of a ToolBarHistoryButton to another...
		/// </summary>
		/// <param name="source">The source object</param>
		[InternalUseOnly]
		public override void CopyFrom(RibbonItem source)
		{
			base.CopyFrom(source);

			ToolBarHistoryButton sourceItem = source as ToolBarHistoryButton;
			if (sourceItem == null)
			{
				return;
			}

			// synchronize Items collection
			Items.Clear();
			foreach (object o in sourceItem.Items)
			{
				Items.Add(o);
			}
			this.ItemsView = new ListCollectionView(Items);

			this.ItemsSource = sourceItem.mItemsSource;
			InitializeItemsSourceView();

			this.mItemIdRoot = sourceItem.ItemRootId;
			this.AppendSuffixId = sourceItem.AppendSuffixId;
			this.EnableUsingCommandHandler = sourceItem.EnableUsingCommandHandler;
			this.SingularStackMessage = sourceItem.SingularStackMessage;
			this.PluralStackMessage = sourceItem.PluralStackMessage;
		}
		#endregion // Protected Methods
		#endregion // Protected Members

		#region Internal Members

		#region Internal Methods
		/// <summary>
		/// Sets the default pre-select item in a pop-up collection.
		/// </summary>
		/// <param name="collection">Pop-up menu item collection...</param>
		[PrivateUseOnly]
		protected void SetDefaultSelection(IEnumerable collection)
		{
			IEnumerator enumerator = collection.GetEnumerator();
			bool found = false;
			while (enumerator.MoveNext())
			{
				ToolBarHistoryItem item = enumerator.Current as ToolBarHistoryItem;
				if (!found)
				{
					found = true;
					item.IsPreselected = true;
				} // end if
				else if (item.IsPreselected)
				{
					item.IsPreselected = false;
				} // end if
			} // end while (enumerator.MoveNext())
		} // end method SetDefaultSelection

		/// <summary>
		/// Sets the default pre-select item for either collection...
		/// </summary>
		private void SetDefaultSelection()
		{
			SetDefaultSelection(Items);
			if (!EnableUsingCommandHandler)
			{
				IsEnabled = Items.Count > 0;
			} // end if
		} // end method SetDefaultSelection

		/// <summary>
		/// Propagate changes in the ICommandHandler...
		/// </summary>
		/// <param name="propertyName">The name of the property changed...</param>
		[PrivateUseOnly]
		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);
			if (propertyName == "CommandHandler")
			{
				ICommand commHandler = CommandHandler;
				IEnumerator enumerator = Items.GetEnumerator();
				while (enumerator.MoveNext())
				{
					ToolBarHistoryItem item = enumerator.Current as ToolBarHistoryItem;
					item.CommandHandler = commHandler;
				} // end while (enumerator.MoveNext())

				enumerator = mItemsSourceWrappers.GetEnumerator();
				while (enumerator.MoveNext())
				{
					ToolBarHistoryItem item = enumerator.Current as ToolBarHistoryItem;
					item.CommandHandler = commHandler;
				} // end while (enumerator.MoveNext())
			} // end if (propertyName == "CommandHandler")
		} // end method OnPropertyChanged

		internal void RaiseDropDownOpening()
		{
			// allow the user to have any chehcks before the PopUp becomes open
			if (DropDownOpening != null)
			{
				DropDownOpening(this, new EventArgs());
			}
		}

		internal void RaiseDropDownClosed()
		{
			// allow the user to react after the PopUp is closed
			if (DropDownClosed != null)
			{
				DropDownClosed(this, new EventArgs());
			}
		}
		#endregion // Internal methods
		#endregion // Internal members

		#region Private Members
		/// <summary>
		/// Code to perform the set-up operations from the own constructor...
		/// </summary>
		private void CommonInitialize()
		{
			mItemsView = new ListCollectionView(mItems);
			Items.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Items_CollectionChanged);
			mItemsSourceView = new ListCollectionView(mItemsSourceWrappers);
		}

		/// <summary>
		/// Handles the changes in the collection...
		/// </summary>
		/// <param name="sender">The object raising the CollectionChanged event</param>
		/// <param name="e">The NotifyCollectionChangedEventArgs object</param>
		private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			SelectionCount = 0;
		}

		/// <summary>
		/// Handles the changes in the ItemsSource...
		/// </summary>
		/// <param name="sender">The object raising the CollectionChanged event</param>
		/// <param name="e">The NotifyCollectionChangedEventArgs object</param>
		private void ItemsSource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					{
						foreach (object item in e.NewItems)
						{
							mItemsSourceWrappers.Insert(e.NewStartingIndex, CreateHistoryItem(item));
						}
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					{
						foreach (object item in e.OldItems)
						{
							foreach (ToolBarHistoryItem tbhi in mItemsSourceWrappers)
							{
								if (Object.ReferenceEquals(tbhi.TargetItem, item))
								{
									mItemsSourceWrappers.Remove(tbhi);
									break;
								} // end if
							} // end foreach (HistoryItem tbhi in mItemsSourceWrappers)
						} // end foreach (object item in e.OldItems)
					} // end case NotifyCollectionChangedAction.Remove:
					break;
				case NotifyCollectionChangedAction.Replace:
					{
						for (int i = 0; i < e.NewItems.Count; i++)
						{
							mItemsSourceWrappers.RemoveAt(e.NewStartingIndex + i);
							mItemsSourceWrappers.Insert(e.NewStartingIndex + i, CreateHistoryItem(e.NewItems[i]));
						}
					}
					break;
				case NotifyCollectionChangedAction.Move:
					{
						for (int i = 0; i < e.OldItems.Count; i++)
						{
							var moved = mItemsSourceWrappers[e.OldStartingIndex];
							mItemsSourceWrappers.RemoveAt(e.OldStartingIndex);
							mItemsSourceWrappers.Insert(e.NewStartingIndex + i, moved);
						}
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					{
						mItemsSourceWrappers.Clear();
					}
					break;
			} // end switch (NotifyCollectionChangedAction)
			SelectionCount = 0;
		} // end method ItemsSource_CollectionChanged

		/// <summary>
		/// Common code to set the SingularStackMessage and PluralStackMessage, and notify changes...
		/// </summary>
		/// <param name="target">The variable to be assigned, either mSingularStackMessage or mPluralStackMessage...</param>
		/// <param name="newValue">The new value...</param>
		/// <param name="propertyName">Either "SingularStackMessage" or "PluralStackMessage"...</param>
		private void SetStackMessageProperty(ref String target, String newValue, String propertyName)
		{
			if (target == newValue)
			{
				return;
			} // end if

			if (String.IsNullOrEmpty(newValue))
			{
				throw new ArgumentNullException(propertyName);
			} // end if

			target = newValue;
			NotifyPropertyChanged(propertyName, "SelectionStackMessage");
		} // end method SetStackMessageProperty

		protected ToolBarHistoryItem CreateHistoryItem(object item)
		{
			ToolBarHistoryItem result = new ToolBarHistoryItem(item);
			if (this.AppendSuffixId)
			{
				result.Id = String.Format("{0}{1}", mItemIdRoot, (mItemsSource != null) ? mItemsSourceWrappers.Count : Items.Count);
			} // end if
			else
			{
				result.Id = mItemIdRoot;
			} // end if

			result.CommandHandler = CommandHandler;
			return result;
		} // end method CreateHistoryItem

		private object GetTargetItem(Object item)
		{
			if (item is ToolBarHistoryItem)
			{
				ToolBarHistoryItem historyItem = item as ToolBarHistoryItem;
				return historyItem.TargetItem;
			}
			return item;
		}

		private void InitializeItemsSourceView()
		{
			mItemsSourceWrappers.Clear();

			// wrap the items with a ToolBarHistoryItem...
			IEnumerator enumerator = ItemsSource.GetEnumerator();
			while (enumerator.MoveNext())
			{
				mItemsSourceWrappers.Add(CreateHistoryItem(enumerator.Current));
			}

			// renew the ListCollectionView
			mItemsSourceView = new ListCollectionView(mItemsSourceWrappers);
		}
		#endregion // Private Members
	}
}
