// Stand-in for the host's API: an exception the host throws.
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentNullException : ArgumentException
    {
        public ArgumentNullException() { }

        public ArgumentNullException(string message) : base(message) { }

        public ArgumentNullException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
