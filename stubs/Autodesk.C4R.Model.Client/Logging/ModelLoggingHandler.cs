// Stand-in for the cloud model service client: logs each call to the model service.
using Autodesk.Http;
using Autodesk.Http.Logging;
using Microsoft.Extensions.Logging;

namespace Autodesk.C4R.Model.Client.Logging
{
    public class ModelLoggingHandler : LoggingHandler
    {
        public ModelLoggingHandler(ILogger logger)
            : base(new ServiceLoggerFactory(logger))
        {
        }
    }
}
