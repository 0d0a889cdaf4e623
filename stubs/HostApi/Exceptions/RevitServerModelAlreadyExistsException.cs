// Stand-in for the host's API: an exception the host throws.
namespace Autodesk.Revit.Exceptions
{
    public class RevitServerModelAlreadyExistsException : ApplicationException
    {
        public RevitServerModelAlreadyExistsException() { }

        public RevitServerModelAlreadyExistsException(string message) : base(message) { }

        public RevitServerModelAlreadyExistsException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
