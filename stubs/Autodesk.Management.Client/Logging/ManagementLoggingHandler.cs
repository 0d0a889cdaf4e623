// Stand-in for the cloud management service's REST client library: logs each call to the management service.
using Autodesk.Http;
using Autodesk.Http.Logging;
using Microsoft.Extensions.Logging;

namespace Autodesk.Management.Client.Logging
{
    public class ManagementLoggingHandler : LoggingHandler
    {
        public ManagementLoggingHandler(ILogger logger)
            : base(new ServiceLoggerFactory(logger))
        {
        }
    }
}
