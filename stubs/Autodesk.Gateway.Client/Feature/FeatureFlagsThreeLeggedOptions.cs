// Stand-in for the maker's API gateway client library: the options of the feature flags client.
using Autodesk.Gateway.Client.Shared;

namespace Autodesk.Gateway.Client.Feature
{
    public class FeatureFlagsThreeLeggedOptions : ThreeLeggedOptions
    {
    }
}
