namespace Autodesk.Private.InfoCenter
{
    /// <summary>
    /// The subscription link kinds, passed to the host as the resource request id.
    /// </summary>
    internal enum SubAwareLinkType
    {
        Unknown = -1,
        Catalog = 1,
        ResourceRequest = 2,
        Tracking = 3,
        ContactProfile = 4,
        LmsLaunch = 5,
    }

    /// <summary>
    /// Requests of the subscription palette itself.
    /// </summary>
    internal static class SubAwareUI
    {
        internal enum ResRequest
        {
            /// <summary>The subscription status check.</summary>
            Status = 0,
        }
    }
}
