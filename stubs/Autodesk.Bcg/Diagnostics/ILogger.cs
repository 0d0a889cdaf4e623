// Stand-in for the maker's background-services library: the application's logger.
using System;

namespace Autodesk.Bcg.Diagnostics
{
    public interface ILogger
    {
        void Warn(string message);

        void Error(string message, Exception exception);
    }
}
