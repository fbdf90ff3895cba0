using System;
using Xunit;

namespace AlneRa.Tests
{
    // TaskDialog is reached by name: showing needs comctl32 and loading needs WPF, neither of which
    // Mono has, so only the hidden-dialog path runs here.
    public class TaskDialogTests
    {
        // D2: once the user hid a dialog or message ("don't show again"), its stored result comes back
        // and the dialog is not shown (Show returns before it reaches comctl32); unknown ids are shown.
        [Fact]
        public void HiddenDialogReturnsStoredResultWithoutShowing()
        {
            Type taskDialog = Internals.Type("Autodesk.Windows.TaskDialog");
            object hidden = Internals.Get(taskDialog, "HideableDialogSettingsDictionary");
            object balloon = Internals.New("Autodesk.Internal.Windows.HideableDialogSettings");
            balloon.GetType().GetProperty("Id").SetValue(balloon, "Tests.Balloon");
            Internals.Call(hidden, "Add", balloon);
            Internals.Call(hidden, "SetResult", "Tests.Balloon", 1);
            Internals.Call(hidden, "SetResult", "Tests.Dialog", 7);

            Assert.Equal(1, Internals.Get(balloon, "Result"));
            Assert.Equal(0, Internals.Call(hidden, "GetResult", "Tests.Unknown"));
            object dialog = Activator.CreateInstance(taskDialog);
            taskDialog.GetProperty("Id").SetValue(dialog, "Tests.Dialog");
            Assert.Equal(7, Internals.Call(dialog, "Show", IntPtr.Zero));
        }
    }
}
