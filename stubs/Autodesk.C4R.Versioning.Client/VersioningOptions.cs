// Stand-in for the cloud model versioning service's REST client library: the options of the versioning client.
using Autodesk.Http;

namespace Autodesk.C4R.Versioning.Client
{
    public class VersioningOptions : RestServiceOptions
    {
    }
}
