// Stand-in for the host's UI framework services: the visible-filter service. Its check, under the name the callers use, grants nothing
// here: no entitlement is had through the stand-in.
namespace UIFrameworkServices
{
    public static class VisibleFilterService
    {
        public static bool usingSkedpk39x2JDkngdnfll() => false;
    }
}
