// Stand-in for the maker's API gateway client library: the options of the analytics client.
using Autodesk.Gateway.Client.Shared;

namespace Autodesk.Gateway.Client.Analytics
{
    public class AnalyticsThreeLeggedOptions : ThreeLeggedOptions
    {
    }
}
