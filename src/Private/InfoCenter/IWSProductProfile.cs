using System.Runtime.InteropServices;

namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// The Communication Center server's product profile, which the product fills in once it has
    /// the manager. The interface id is a placeholder for the one in the server's type library.
    /// </summary>
    [ComImport, Guid("6A3F0C52-8E1D-4B7A-9C25-3D4E7F1A2B60"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    internal interface IWSProductProfile
    {
        string HKCUPath { set; }
        string HKLMPath { set; }
        string UserDataFilePath { set; }
        string ProductNameVersion { set; }
        string Locale { set; }
        string ProductMsiGUID { set; }
        string ProductPath { set; }
        string SubscriptionID { set; }
        string SubscriptionMacID { set; }
    }
}
