// Stand-in for the maker's API gateway client library: the feature flags client (no part calls one of its members yet).
namespace Autodesk.Gateway.Client.Feature
{
    public interface IFeatureFlagsClient
    {
    }
}
