/*
 * Holds fill and border brushes for a toolbar's active and inactive states, plus a current fill
 * and a current border brush. Each current brush follows its active or inactive counterpart by
 * reference identity: when the brush it points at is replaced, the current brush moves to the
 * replacement. The copy constructor clones the four state brushes and points the current brushes
 * at the matching clones. Every setter that changes a value raises PropertyChanged through
 * NotifyPropertyChanged, so the bound views see each change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using Autodesk.Windows;

namespace Autodesk.Internal.Windows.ToolBars
{
    [PrivateUseOnly]
    public class ToolBarTheme : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// Backing delegate for PropertyChanged; the custom accessors combine and remove handlers
        /// on this field, and NotifyPropertyChanged reads it.
        /// </summary>
        PropertyChangedEventHandler mPropertyChanged;

        [PrivateUseOnly]
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { mPropertyChanged = (PropertyChangedEventHandler)System.Delegate.Combine(mPropertyChanged, value); }
            remove { mPropertyChanged = (PropertyChangedEventHandler)System.Delegate.Remove(mPropertyChanged, value); }
        }
        #endregion

        //-----------------------------------------------------------------------------------
        public ToolBarTheme()
        {
        }

        //-----------------------------------------------------------------------------------
        public ToolBarTheme(ToolBarTheme theme)
        {
            // The source theme and all four of its state brushes must be non-null, because Clone
            // is called on each. On this new instance, setting ActiveBrush also sets CurrentBrush,
            // since both fields start null and so match.
            this.ActiveBrush = theme.ActiveBrush.Clone();
            this.InactiveBrush = theme.InactiveBrush.Clone();

            this.ActiveBorderBrush = theme.ActiveBorderBrush.Clone();
            this.InactiveBorderBrush = theme.InactiveBorderBrush.Clone();

            // Clones are new objects, so the link is rebuilt by asking which source brush was
            // current. If the source's current brush is neither its active nor its inactive brush,
            // for example a third brush or null, the copy falls back to the inactive clone.
            this.CurrentBrush = ReferenceEquals(theme.ActiveBrush, theme.CurrentBrush) ? this.ActiveBrush : this.InactiveBrush;
            this.CurrentBorderBrush = ReferenceEquals(theme.ActiveBorderBrush, theme.CurrentBorderBrush) ? this.ActiveBorderBrush : this.InactiveBorderBrush;
        }

        //-----------------------------------------------------------------------------------
        Brush mActiveBrush;

        //-----------------------------------------------------------------------------------
        [DefaultValue(null)]
        public Brush ActiveBrush
        {
            get { return mActiveBrush; }
            set
            {
                if (ReferenceEquals(mActiveBrush, value))
                    return;

                // Checked before assignment, because afterwards the field holds the new value and
                // the comparison would be lost. On a fresh theme both fields are null, so the
                // first ActiveBrush assigned also becomes CurrentBrush.
                var lCurrentChanged = ReferenceEquals(mCurrentBrush, mActiveBrush);

                mActiveBrush = value;
                // Listeners get the ActiveBrush notification before the CurrentBrush notification
                // that the next step may raise.
                NotifyPropertyChanged("ActiveBrush");

                if (lCurrentChanged)
                    CurrentBrush = value;
            }
        }

        //-----------------------------------------------------------------------------------
        Brush mInactiveBrush;

        //-----------------------------------------------------------------------------------
        [DefaultValue(null)]
        public Brush InactiveBrush
        {
            get { return mInactiveBrush; }
            set
            {
                if (ReferenceEquals(mInactiveBrush, value))
                    return;

                // Same rule as ActiveBrush: if CurrentBrush pointed at the old inactive brush,
                // including both being null, it moves to the new one.
                var lCurrentChanged = ReferenceEquals(mCurrentBrush, mInactiveBrush);

                mInactiveBrush = value;
                NotifyPropertyChanged("InactiveBrush");

                if (lCurrentChanged)
                    CurrentBrush = value;
            }
        }

        //-----------------------------------------------------------------------------------
        Brush mCurrentBrush;

        //-----------------------------------------------------------------------------------
        [DefaultValue(null)]
        public Brush CurrentBrush
        {
            get { return mCurrentBrush; }
            set
            {
                // Identity, not colour, decides a change: two distinct brushes with equal colours
                // still replace the value and raise a notification.
                if (ReferenceEquals(mCurrentBrush, value))
                    return;

                mCurrentBrush = value;
                NotifyPropertyChanged("CurrentBrush");
            }
        }

        //-----------------------------------------------------------------------------------
        Brush mActiveBorderBrush;

        //-----------------------------------------------------------------------------------
        [DefaultValue(null)]
        public Brush ActiveBorderBrush
        {
            get { return mActiveBorderBrush; }
            set
            {
                if (ReferenceEquals(mActiveBorderBrush, value))
                    return;

                // Mirrors the fill logic for borders: the current border brush follows the active
                // border brush only if it pointed at the old one.
                var lCurrentBorderChanged = ReferenceEquals(mCurrentBorderBrush, mActiveBorderBrush);

                mActiveBorderBrush = value;
                NotifyPropertyChanged("ActiveBorderBrush");

                if (lCurrentBorderChanged)
                    CurrentBorderBrush = value;
            }
        }

        //-----------------------------------------------------------------------------------
        Brush mInactiveBorderBrush;

        //-----------------------------------------------------------------------------------
        [DefaultValue(null)]
        public Brush InactiveBorderBrush
        {
            get { return mInactiveBorderBrush; }
            set
            {
                if (ReferenceEquals(mInactiveBorderBrush, value))
                    return;

                // Assigning InactiveBorderBrush first on a fresh theme makes it the current border
                // brush, because both fields start null.
                var lCurrentBorderChanged = ReferenceEquals(mCurrentBorderBrush, mInactiveBorderBrush);

                mInactiveBorderBrush = value;
                NotifyPropertyChanged("InactiveBorderBrush");

                if (lCurrentBorderChanged)
                    CurrentBorderBrush = value;
            }
        }

        //-----------------------------------------------------------------------------------
        Brush mCurrentBorderBrush;

        //-----------------------------------------------------------------------------------
        [DefaultValue(null)]
        public Brush CurrentBorderBrush
        {
            get { return mCurrentBorderBrush; }
            set
            {
                if (ReferenceEquals(mCurrentBorderBrush, value))
                    return;

                mCurrentBorderBrush = value;
                NotifyPropertyChanged("CurrentBorderBrush");
            }
        }

        //-----------------------------------------------------------------------------------
        protected internal void NotifyPropertyChanged(string propertyName)
        {
            // Copied to a local, so that a handler removed on another thread between the null
            // check and the call cannot cause a call through null.
            var lChanged = mPropertyChanged;
            if (lChanged != null)
                lChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
