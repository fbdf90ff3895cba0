/*
 * Keeps a configuration unit collection for the "AutodeskChannels" sub key, but both registry
 * overrides have empty bodies.
 */
using Autodesk.Private.InfoCenter;

using ConfigManager = Autodesk.Private.InfoCenter.ConfigManager;


namespace Autodesk.Internal.InfoCenter
{
    class AutodeskChannelPanelConfiguration : PanelConfiguration
    {

        public ConfigurationUnitCollection mAutodeskChannelUnitCollection;
        private static string SubKey = "AutodeskChannels";

        public AutodeskChannelPanelConfiguration()
        {
            mAutodeskChannelUnitCollection = new ConfigurationUnitCollection(SubKey);
        }

        /// <summary>
        /// Nothing is read here, so the collection keeps whatever the constructor gave it.
        /// </summary>
        public override void LoadFromRegistry(ConfigManager cmr)
        {
        }

        public override void SaveToRegistry(ConfigManager cmr)
        {
        }
    }
}
