using System.Resources;

namespace Autodesk.InfoCenter
{
    internal class LocalResources
    {
        private static ResourceManager rm_ = null;

        public static string GetString(string name)
        {
            //If rm_ is null, load resource
            if (rm_ == null)
                rm_ = new ResourceManager(typeof(LocalResources));
            return rm_.GetString(name);
        }

        public static object GetObject(string name)
        {
            //If rm_ is null, load resource
            if (rm_ == null)
                rm_ = new ResourceManager(typeof(LocalResources));

            return rm_.GetObject(name);
        }
    }
}
