// Stand-in for the maker's API gateway client library: logs each gateway call.
using Autodesk.Http;
using Microsoft.Extensions.Logging;

namespace Autodesk.Gateway.Client.Logging
{
    public class GatewayLoggingHandler : ServiceLoggingHandler
    {
        public GatewayLoggingHandler(ILogger logger)
            : base(logger)
        {
        }
    }
}
