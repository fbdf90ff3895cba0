/*
 * The "don't show again" side of task dialogs and InfoCenter messages. Each hideable dialog or
 * message has one settings entry under its id: where it belongs (application, category), its title,
 * an optional XAML preview, and the result stored when the user hid it. A stored result of 0 means
 * the dialog is not hidden, so it is shown; any other value is returned in place of showing it.
 */
using System.Collections.Generic;

namespace Autodesk.Internal.Windows
{
    internal class HideableDialogSettings
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Category { get; set; }

        public string Application { get; set; }

        // XAML of the dialog or message, shown as its preview
        public string Preview { get; set; }

        public int Result { get; set; }
    }

    internal class HideableDialogSettingsDictionary : Dictionary<string, HideableDialogSettings>
    {
        public void Add(HideableDialogSettings settings)
        {
            Add(settings.Id, settings);
        }

        // The stored result of a hidden dialog, or 0 when the dialog is shown.
        public int GetResult(string id)
        {
            HideableDialogSettings settings;
            return TryGetValue(id, out settings) ? settings.Result : 0;
        }

        // Hides the dialog with this result (0 shows it again); an unknown id gets a new entry.
        public void SetResult(string id, int result)
        {
            HideableDialogSettings settings;
            if (!TryGetValue(id, out settings))
            {
                settings = new HideableDialogSettings();
                settings.Id = id;
                Add(settings);
            }
            settings.Result = result;
        }
    }
}
