/*
 * Guards the toolbar's item list. Each of the five change checks asks Refuse first. Only when the
 * list is not frozen does a check fall through to the ToolBarSource handler.
 */
using System;
using Autodesk.Windows.ToolBars;

namespace Autodesk.Internal.InfoCenter
{
    /// <summary>
    /// The InfoCenter toolbar's source. Its items are reached by index, so once FreezeItems is
    /// set no item can be inserted, replaced, moved, removed or cleared.
    /// </summary>
    internal class InfoToolBarSource : ToolBarSource
    {
        /// <summary>
        /// Read anew on every check, so clearing it lets changes through again.
        /// </summary>
        public bool FreezeItems { get; set; }

        protected override void OnCanInsertItem(object sender, ValidateItemEventArgs e)
        {
            if (!Refuse(e)) base.OnCanInsertItem(sender, e);
        }

        protected override void OnCanSetItem(object sender, ValidateItemEventArgs e)
        {
            if (!Refuse(e)) base.OnCanSetItem(sender, e);
        }

        protected override void OnCanRemoveItem(object sender, ValidateItemEventArgs e)
        {
            if (!Refuse(e)) base.OnCanRemoveItem(sender, e);
        }

        protected override void OnCanMoveItem(object sender, ValidateItemEventArgs e)
        {
            if (!Refuse(e)) base.OnCanMoveItem(sender, e);
        }

        protected override void OnCanClearItems(object sender, ValidateItemEventArgs e)
        {
            if (!Refuse(e)) base.OnCanClearItems(sender, e);
        }

        /// <summary>
        /// Marks the request invalid and attaches the exception that explains why. Returning true
        /// tells the caller to skip the base handler, so the refusal stands as set here.
        /// </summary>
        private bool Refuse(ValidateItemEventArgs e)
        {
            if (!FreezeItems)
                return false;
            e.IsValid = false;
            e.Exception = new InvalidOperationException("The InfoCenter toolbar items cannot be changed.");
            return true;
        }
    }
}
