// Stand-in for the host's API: an exception the host throws.
namespace Autodesk.Revit.Exceptions
{
    public class ArgumentException : ApplicationException
    {
        public ArgumentException() { }

        public ArgumentException(string message) : base(message) { }

        public ArgumentException(string message, System.Exception innerException) : base(message, innerException) { }

        public ArgumentException(string message, string paramName) : base(message)
        {
            ParamName = paramName;
        }

        public string ParamName { get; }
    }
}
