/*
 * Holds the ordered toolbar sources of a tray and enforces rules on them by handling the
 * collection's validation events: each handler inspects the proposed change and, to reject it,
 * sets IsValid to false and attaches an exception that says why. Optional minimum and maximum
 * counts use -1 for no limit, and each setter checks its value against the other bound. Copying
 * re-adds the other tray's items one by one through the same validated Add path, then copies
 * counts, resize style and theme. Setters raise PropertyChanged only when the value actually
 * differs.
 */
using System;
using System.Windows.Markup;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Autodesk.Internal;
using Autodesk.Internal.Windows.ToolBars;
using Autodesk.Private.Windows;

namespace Autodesk.Windows.ToolBars
{

    // NOTE: Not visible to API programmers.
	[ContentProperty("Items")]
    [InternalUseOnly]
	public class ToolBarTraySource : ICloneable, INotifyPropertyChanged
	{
		#region Private variables.
		/// <summary>
		/// -1 means no maximum; insert validation and the minimum setter both skip their maximum
		/// check in that case.
		/// </summary>
		int mnMaximumToolBarCount = -1;
		/// <summary>
		/// -1 means no minimum, and with -1 here any maximum of -1 or above passes the maximum
		/// setter's comparison.
		/// </summary>
		int mnMinimumToolBarCount = -1;
		/// <summary>
		/// Backing delegate for PropertyChanged, invoked directly by NotifyPropertyChanged.
		/// </summary>
		PropertyChangedEventHandler cb;
		/// <summary>
		/// Items exposes only this instance, so the handlers hooked up in the constructor stay
		/// attached to the collection that callers change.
		/// </summary>
		ToolBarSourceCollection mItems = new ToolBarSourceCollection();
		ResizeStyle mResizeStyle;
		ToolBarTheme mTheme = ToolBarThemes.Default;
		ToolBarTrayType mTrayType;
		#endregion 

		#region Constructors.
		[InternalUseOnly]
        public ToolBarTraySource()
		{
			// Handlers are attached before any item is added, so every later change to Items,
			// including the adds made by CopyFrom, is validated.
			Items.CanClearItemsEvent += OnCanClearItems;
			Items.CanInsertItemEvent += OnCanInsertItem;
			Items.CanMoveItemEvent += OnCanMoveItem;
			Items.CanRemoveItemEvent += OnCanRemoveItem;
			Items.CanSetItemEvent += OnCanSetItem;
		}

        [InternalUseOnly]
        public ToolBarTraySource(int maximumToolBarCount, int minimumToolBarCount)
            : this()
		{
			// Maximum is set before minimum: for (5, 2), 5 passes against the default minimum -1,
			// then 2 passes against 5; for (2, 5) the minimum setter throws because 5 > 2.
			MaximumToolBarCount = maximumToolBarCount;
			MinimumToolBarCount = minimumToolBarCount;
		}

        [InternalUseOnly]
        protected ToolBarTraySource(ToolBarTrayType trayType, ToolBarTrayRowType rowType)
            : this()
        {
            // The tray control lays the toolbars out in one row, the only row type.
            mTrayType = trayType;
        }
        #endregion

        #region INotifyPropertyChanged Member

        [InternalUseOnly]
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Synchronized locks on the instance, so concurrent subscribe and unsubscribe calls do
            // not lose handlers when they update cb.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                cb += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                cb -= value;
            }
        }
        #endregion

        #region ICloneable Members
        [InternalUseOnly]
        public ToolBarTraySource Clone()
        {
            // Goes through the explicit ICloneable implementation so the result has this object's
            // runtime type.
            return (ToolBarTraySource)((ICloneable)this).Clone();
        }

        [InternalUseOnly]
        public virtual void CopyFrom(ToolBarTraySource toolBarTraySource)
        {
            // A null source leaves this tray unchanged.
            if (toolBarTraySource == null)
                return;

            // Counts are copied before the items. The minimum is reset first so the copied maximum
            // is not checked against this tray's old minimum; the copied minimum is then checked
            // against the copied maximum.
            MinimumToolBarCount = -1;
            MaximumToolBarCount = toolBarTraySource.MaximumToolBarCount;
            MinimumToolBarCount = toolBarTraySource.MinimumToolBarCount;

            // The clear handler in this class accepts every request, so the existing items are
            // removed before copying.
            Items.Clear();
            ToolBarSourceCollection oItems = toolBarTraySource.Items.Clone() as ToolBarSourceCollection;
            // If the clone is not a ToolBarSourceCollection, the tray ends up with no items.
            if (oItems != null)
            {
                // Each Add is validated by OnCanInsertItem against the maximum copied above.
                foreach (ToolBarSource source in oItems)
                    Items.Add(source);
            }

            ResizeStyle = toolBarTraySource.ResizeStyle;
            Theme = toolBarTraySource.Theme;
        }

        object ICloneable.Clone()
        {
            // Activator.CreateInstance needs a parameterless constructor on the runtime type, and
            // because CopyFrom is virtual a subclass can copy its own state as well.
            ToolBarTraySource obj = (ToolBarTraySource)Activator.CreateInstance(this.GetType());
            obj.CopyFrom(this);
            return obj;
        }
        #endregion

        // Handles event ToolBarTraySource.Items.CanInsertItem.
        // Validates inserting a ToolBarSource into the collection
        // Note: ToolBar with same ToolBarId already exists. 
        // ToolBar count will exceed maximum toolBar count {0}
        [InternalUseOnly]
        protected virtual void OnCanInsertItem(object sender, ValidateItemEventArgs e)
        {
            // check argument.
            if (e.Item == null)
            {
                // Returns at once so the later checks never read the Id of a missing item.
                HandleNullItemException(e);
                return;
            }
            ToolBarSource toolBarSource = e.Item as ToolBarSource;
            if (toolBarSource == null)
            {
                HandleNotAToolBarSourceException(e);
                return;
            }
            // can not have two toolbars with the same guid. 
            if (Items.Find(toolBarSource.Id) != null)
                HandleItemExistsException(toolBarSource, e);

            // Count + 1 is the size after the insert: a maximum of 3 with 3 items gives 4 > 3 and
            // the insert is rejected. This check runs even after a duplicate is found, so its
            // exception then replaces the duplicate one.
            if ((MaximumToolBarCount != -1) && ((Items.Count + 1) > MaximumToolBarCount))
                HandleMaximumCountException(e);
        }

        // Handles event ToolBarTraySource.Items.CanSetItem.
        // Validates setting a ToolBarSource into the collection
        // Note: ToolBar with same ToolBarId already exists. ... 
        [InternalUseOnly]
        protected virtual void OnCanSetItem(object sender, ValidateItemEventArgs e)
        {
            // check argument.
            if (e.Item == null)
            {
                HandleNullItemException(e);
                return;
            }
            ToolBarSource toolBarSource = e.Item as ToolBarSource;
            if (toolBarSource == null)
            {
                HandleNotAToolBarSourceException(e);
                return;
            }
            // can not have two toolbars with the same guid. 
            if (Items.Find(toolBarSource.Id) != null && string.CompareOrdinal(toolBarSource.Id, Items[e.Index].Id) != 0)
            {
                // Reached only when the Id exists and differs from the Id at e.Index, so replacing
                // a slot with an item carrying that same Id is allowed; the count is unchanged by
                // a set, so no count check is made.
                HandleItemExistsException(toolBarSource, e);
            }
        }

        // Handles event ToolBarTraySource.Items.CanRemoveItem.
        // Validates removing a ToolBarSource from the collection
        [InternalUseOnly]
        protected virtual void OnCanRemoveItem(object sender, ValidateItemEventArgs e)
        {
            // check argument.
            if (e.Item == null)
            {
                HandleNullItemException(e);
                return;
            }
            ToolBarSource toolBarSource = e.Item as ToolBarSource;
            if (toolBarSource == null)
            {
                HandleNotAToolBarSourceException(e);
                return;
            }
            // Removal is rejected when no item with that Id is present.
            if (Items.Find(toolBarSource.Id) == null)
                HandleItemNotFoundException(toolBarSource, e);

            // Count - 1 is the size after removal: a minimum of 2 with 2 items gives 1 < 2 and the
            // removal is rejected; this exception replaces a not-found one.
            if ((MinimumToolBarCount != -1) && ((Items.Count - 1) < MinimumToolBarCount))
                HandleMinimumCountException(e);
        }

        // Handles event ToolBarTraySource.Items.CanMoveItem.
        [InternalUseOnly]
        protected virtual void OnCanMoveItem(object sender, ValidateItemEventArgs e)
        {
            // Moves and clears are never rejected here; e is left untouched, so rules for them
            // belong in a subclass override.
            RibbonUtil.UnreferencedParameter(sender);
            RibbonUtil.UnreferencedParameter(e);
        }

        // Handles event ToolBarTraySource.Items.CanClearItems.
        [InternalUseOnly]
        protected virtual void OnCanClearItems(object sender, ValidateItemEventArgs e)
        {
            RibbonUtil.UnreferencedParameter(sender);
            RibbonUtil.UnreferencedParameter(e);
        }

        [InternalUseOnly]
        protected void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers nothing is raised.
            if (cb != null)
            {
                cb(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [InternalUseOnly]
        protected void HandleNullItemException(ValidateItemEventArgs e)
        {
            // Like the other Handle helpers, this only marks e as invalid and stores an exception;
            // it does not throw.
            e.IsValid = false;
            e.Exception = new ArgumentNullException("e", "item can not be null");
        }

        [InternalUseOnly]
        protected void HandleNotAToolBarSourceException(ValidateItemEventArgs e)
        {
            e.IsValid = false;
            e.Exception = new ArgumentException("Item is not a ToolBarSource.");
        }

        [InternalUseOnly]
        protected void HandleItemExistsException(ToolBarSource item, ValidateItemEventArgs e)
        {
            e.IsValid = false;
            e.Exception = new ArgumentException(string.Format("A toolbar tray source with the Id [{0}] already exists in the collection!", item.Id));
        }

        [InternalUseOnly]
        protected void HandleItemNotFoundException(ToolBarSource item, ValidateItemEventArgs e)
        {
            e.IsValid = false;
            e.Exception = new ArgumentException(string.Format("Cannot find a toolbar tray source with Id {0} in the collection!", item.Id));
        }

        [InternalUseOnly]
        protected void HandleMaximumCountException(ValidateItemEventArgs e)
        {
            e.IsValid = false;
            e.Exception = new ArgumentException(string.Format("ToolBar count will exceed maximum toolBar count {0}.", MaximumToolBarCount));
        }

        [InternalUseOnly]
        protected void HandleMinimumCountException(ValidateItemEventArgs e)
        {
            e.IsValid = false;
            e.Exception = new ArgumentException(string.Format("ToolBar count will be less than the mimumum toolBar count {0}.", MinimumToolBarCount));
        }

        #region ToolBarTraySource Members
        // Set once by the constructor of the tray kind; the tray control picks its toolbar
        // control from it.
        internal ToolBarTrayType TrayType
        {
            get { return mTrayType; }
        }

        [InternalUseOnly]
        public ToolBarSourceCollection Items
        {
            get
            {
                return mItems;
            }
        }

        [InternalUseOnly]
		[DefaultValue(-1)]
        public int MaximumToolBarCount
		{
			get 
			{ 
				return mnMaximumToolBarCount; 
			}
			set 
			{ 
				// An unchanged value returns early, skipping both the range check and the
				// notification.
				if (mnMaximumToolBarCount == value) return; 

				// -1 means no maximum and skips the comparison; any other value below the
				// minimum throws.
				if (value != -1 && value < MinimumToolBarCount)
				{
					throw new ArgumentException(string.Format("The maximum toolbar count cannot be less than the minimum toolbar count [{0}]", MinimumToolBarCount));
				}

				mnMaximumToolBarCount = value;
				NotifyPropertyChanged("MaximumToolBarCount");
			}
		}

        [InternalUseOnly]
		[DefaultValue(-1)]
        public int MinimumToolBarCount
		{
			get 
			{ 
				return mnMinimumToolBarCount; 
			}
			set
			{
                if (mnMinimumToolBarCount == value) return; 

                // A -1 maximum skips the check, so any minimum is accepted.
                if (MaximumToolBarCount != -1)
                {
                    if (value > MaximumToolBarCount)
                    {
                        throw new ArgumentException(string.Format("The minimum toolbar count cannot be greater than the maximum toolbar count [{0}]", MaximumToolBarCount));
                    }

                }

				mnMinimumToolBarCount = value;
                NotifyPropertyChanged("MinimumToolBarCount");
			}
		}

        [InternalUseOnly]
        [DefaultValue(ResizeStyle.ResizeEqually)]
        public ResizeStyle ResizeStyle
        {
            get { return mResizeStyle; }
            set
            {
                // An unchanged style returns early and raises no notification.
                if (mResizeStyle == value)
                    return;

                mResizeStyle = value;
                NotifyPropertyChanged("ResizeStyle");
            }
        }

        [InternalUseOnly]
        public ToolBarTheme Theme
        {
            get { return mTheme;}
            set
            {
                // Compared by reference, so a different theme object with equal content still
                // counts as a change and is announced.
                if (Object.ReferenceEquals(mTheme, value) == true)
                    return;

                mTheme = value;
                NotifyPropertyChanged("Theme");
            }
        }
        #endregion
    }
}
