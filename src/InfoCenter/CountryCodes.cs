namespace Autodesk.InfoCenter
{
    class CountryCodes
    {
        private static System.Resources.ResourceManager rm_;

        //returns value of the given key from the resources for currently set locale
        public static string GetString(string name)
        {
            if (rm_ == null)
            {
                rm_ = new System.Resources.ResourceManager(typeof(Autodesk.InfoCenter.CountryCodes));
            }
            return CountryCodes.rm_.GetString(name);
        }

    }
}
