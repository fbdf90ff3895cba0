using System.ComponentModel;
using ConfigManager = Autodesk.Private.InfoCenter.ConfigManager;

namespace Autodesk.Internal.InfoCenter
{
    /// <summary>
    /// Base of the settings of one panel of the settings dialog: loaded from and saved to the
    /// panel's registry key, with a change notice per property.
    /// </summary>
    internal abstract class PanelConfiguration : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public abstract void LoadFromRegistry(ConfigManager cmr);

        public abstract void SaveToRegistry(ConfigManager cmr);
    }
}
