// Stand-in for the maker's background-services library: the application's context, which hands out its logger.
using Autodesk.Bcg.Diagnostics;

namespace Autodesk.Bcg
{
    public class ApplicationContext
    {
        private readonly ILogger _logger = new TextLogger(System.Console.Error);

        public ILogger GetLogger() => _logger;
    }
}
