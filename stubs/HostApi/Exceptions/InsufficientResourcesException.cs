// Stand-in for the host's API: an exception the host throws (the machine lacks memory or disk space for the operation).
namespace Autodesk.Revit.Exceptions
{
    public class InsufficientResourcesException : ApplicationException
    {
        public InsufficientResourcesException() { }

        public InsufficientResourcesException(string message) : base(message) { }

        public InsufficientResourcesException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
