// Stand-in for the host's API: an exception the host throws.
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentsInconsistentException : ArgumentException
    {
        public ArgumentsInconsistentException() { }

        public ArgumentsInconsistentException(string message) : base(message) { }

        public ArgumentsInconsistentException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
