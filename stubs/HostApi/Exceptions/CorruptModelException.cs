// Stand-in for the host's API: an exception the host throws.
namespace Autodesk.Revit.Exceptions
{
    public class CorruptModelException : ApplicationException
    {
        public CorruptModelException() { }

        public CorruptModelException(string message) : base(message) { }

        public CorruptModelException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
