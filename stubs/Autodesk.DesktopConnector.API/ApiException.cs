// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): a failure of the connector's service.
using System;

namespace Autodesk.DesktopConnector.API
{
    public class ApiException : Exception
    {
        public ApiException(string message) : base(message)
        {
        }
    }
}
