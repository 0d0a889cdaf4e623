// Stand-in for the cloud model versioning service's REST client library: logs each call to the versioning service.
using Autodesk.Http;
using Microsoft.Extensions.Logging;

namespace Autodesk.C4R.Versioning.Client.Logging
{
    public class VersioningLoggingHandler : ServiceLoggingHandler
    {
        public VersioningLoggingHandler(ILogger logger)
            : base(logger)
        {
        }
    }
}
