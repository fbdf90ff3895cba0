using System;
using System.Collections;
using System.Collections.Generic;
using Xunit;

namespace AlneRa.Tests
{
    public class ToolBarsMenusTests
    {
        readonly List<object> mChanges = new List<object>();

        void Record(object sender, EventArgs args) { mChanges.Add(args); }

        // Gallery selection: the selected-item collection tells its listener which single item
        // was added or removed, and a clear comes as a reset with neither, so the gallery can
        // update only the containers concerned.
        [Fact]
        public void SelectedItemCollectionReportsAddRemoveAndReset()
        {
            IList items = (IList)Internals.New("Autodesk.Windows.SelectedItemCollection");
            var ev = items.GetType().GetEvent("CollectionChangedEvent");
            ev.AddEventHandler(items, Delegate.CreateDelegate(ev.EventHandlerType, this, GetType().GetMethod("Record", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)));

            items.Add("a");
            items.Add("b");
            items.RemoveAt(0);
            items.Clear();

            Assert.Equal(4, mChanges.Count);
            Assert.Equal("b", Internals.Get(mChanges[1], "ItemAdded"));
            Assert.Null(Internals.Get(mChanges[1], "ItemRemoved"));
            Assert.Equal("a", Internals.Get(mChanges[2], "ItemRemoved"));
            Assert.False((bool)Internals.Get(mChanges[2], "IsReset"));
            Assert.True((bool)Internals.Get(mChanges[3], "IsReset"));
            Assert.Null(Internals.Get(mChanges[3], "ItemAdded"));
            Assert.Empty(items);

            // Replacing an entry reports the old one removed, then the new one added; removing an
            // entry that isn't there reports nothing.
            items.Add("c");
            mChanges.Clear();
            items[0] = "d";
            items.Remove("x");
            Assert.Equal(2, mChanges.Count);
            Assert.Equal("c", Internals.Get(mChanges[0], "ItemRemoved"));
            Assert.Equal("d", Internals.Get(mChanges[1], "ItemAdded"));
        }
    }
}
