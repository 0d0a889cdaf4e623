// Stand-in for the cloud model server's client-server library: a proxy to a service could not be made (no endpoint, bad address).
using System;

namespace Autodesk.Revit.RS.Common.ClientServer.Helper.Exceptions
{
    public class ProxyGenerationException : Exception
    {
        public ProxyGenerationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
