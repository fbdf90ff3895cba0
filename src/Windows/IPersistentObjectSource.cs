namespace Autodesk.Windows
{
    /// <summary>
    /// A source of objects that can be saved as a cookie and found again from it
    /// (see ComponentManager.AddPersistentObjectSource).
    /// </summary>
    [PublicApi]
    public interface IPersistentObjectSource
    {
        /// <summary>
        /// Returns the cookie of the object, or null if the object does not belong to this source.
        /// </summary>
        string GetCookieForObject(object obj);

        /// <summary>
        /// Returns the object saved as the cookie, or null if the cookie does not belong to this source.
        /// </summary>
        object GetObjectFromCookie(string cookie);
    }
}
