// Stand-in for the cloud model versioning service's REST client library: logs each call to the versioning service.
using Autodesk.Http;
using Autodesk.Http.Logging;
using Microsoft.Extensions.Logging;

namespace Autodesk.C4R.Versioning.Client.Logging
{
    public class VersioningLoggingHandler : LoggingHandler
    {
        public VersioningLoggingHandler(ILogger logger)
            : base(new ServiceLoggerFactory(logger))
        {
        }
    }
}
