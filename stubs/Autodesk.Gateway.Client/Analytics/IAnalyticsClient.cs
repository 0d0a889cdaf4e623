// Stand-in for the maker's API gateway client library: the analytics client (no part calls one of its members yet).
namespace Autodesk.Gateway.Client.Analytics
{
    public interface IAnalyticsClient
    {
    }
}
