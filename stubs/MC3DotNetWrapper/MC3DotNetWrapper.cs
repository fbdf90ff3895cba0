/*
 * Stand-in for MC3DotNetWrapper, the host's usage-reporting (waypoint) service, which is not part of
 * this library and is not rebuilt. It holds only the members the library calls. The service is never
 * initialized or active and the user has not opted in, so the library reports nothing.
 */
namespace MC3DotNetWrapper
{
    public static class mgMLStaticUtil
    {
        public static bool IsMC3Initialized() { return false; }

        public static bool IsOptedIn(bool defaultValue) { return false; }

        public static string GetCIPUserID() { return null; }
    }

    public static class mgMLFacade
    {
        public static bool IsMC3Initialized() { return false; }

        public static bool IsMC3Active() { return false; }

        public static void WaypointReached(mgMLWaypoint waypoint) { }

        public static void UpdateSubscriptionStatus(int status) { }
    }

    public class mgMLWaypoint
    {
        public mgMLWaypoint(string name) { }

        public void AddState(mgMLState state) { }
    }

    public class mgMLState
    {
        public mgMLState(string name) { }

        public void AddAttribute(mgMLAttribute attribute) { }
    }

    public class mgMLAttribute
    {
        public mgMLAttribute(string name, object value) { }
    }
}
