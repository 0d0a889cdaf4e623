// Stand-in for the maker's API gateway client library: the options of a gateway client that acts for the signed-in user.
using Autodesk.Http;

namespace Autodesk.Gateway.Client.Shared
{
    public abstract class ThreeLeggedOptions : RestServiceOptions
    {
    }
}
