// Stand-in for the host's API: an exception the host throws.
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentOutOfRangeException : ArgumentException
    {
        public ArgumentOutOfRangeException() { }

        public ArgumentOutOfRangeException(string message) : base(message) { }

        public ArgumentOutOfRangeException(string message, System.Exception innerException) : base(message, innerException) { }
        public ArgumentOutOfRangeException(string parameterName, string message) : base(message) { }
    }
}
