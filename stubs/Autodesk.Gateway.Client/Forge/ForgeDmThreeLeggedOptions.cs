// Stand-in for the maker's API gateway client library: the options of the document-management client.
using Autodesk.Gateway.Client.Shared;

namespace Autodesk.Gateway.Client.Forge
{
    public class ForgeDmThreeLeggedOptions : ThreeLeggedOptions
    {
    }
}
