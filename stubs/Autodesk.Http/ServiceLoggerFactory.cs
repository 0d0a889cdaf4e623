// Stand-in for the maker's REST client library: the logger factory that a service client's logging handler hands
// to the REST logging handler (part 008); every category gets the one logger the client was given.
using Microsoft.Extensions.Logging;

namespace Autodesk.Http
{
    public class ServiceLoggerFactory : ILoggerFactory
    {
        private readonly ILogger m_logger;

        public ServiceLoggerFactory(ILogger logger)
        {
            m_logger = logger;
        }

        public ILogger CreateLogger(string categoryName) => m_logger;

        public void AddProvider(ILoggerProvider provider)
        {
        }

        public void Dispose()
        {
        }
    }
}
