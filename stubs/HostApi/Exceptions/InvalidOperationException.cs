// Stand-in for the host's API: an exception the host throws.
namespace Autodesk.Revit.Exceptions
{
    public class InvalidOperationException : ApplicationException
    {
        public InvalidOperationException() { }

        public InvalidOperationException(string message) : base(message) { }

        public InvalidOperationException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
