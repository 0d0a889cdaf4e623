// Stand-in for the maker's API gateway client library: logs each gateway call.
using Autodesk.Http;
using Autodesk.Http.Logging;
using Microsoft.Extensions.Logging;

namespace Autodesk.Gateway.Client.Logging
{
    public class GatewayLoggingHandler : LoggingHandler
    {
        public GatewayLoggingHandler(ILogger logger)
            : base(new ServiceLoggerFactory(logger))
        {
        }
    }
}
