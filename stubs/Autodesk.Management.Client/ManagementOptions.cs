// Stand-in for the cloud management service's REST client library: the options of the management client.
using Autodesk.Http;

namespace Autodesk.Management.Client
{
    public class ManagementOptions : RestServiceOptions
    {
    }
}
