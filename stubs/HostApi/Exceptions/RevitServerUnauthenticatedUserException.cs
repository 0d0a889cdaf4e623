// Stand-in for the host's API: an exception the host throws.
namespace Autodesk.Revit.Exceptions
{
    public class RevitServerUnauthenticatedUserException : ApplicationException
    {
        public RevitServerUnauthenticatedUserException() { }

        public RevitServerUnauthenticatedUserException(string message) : base(message) { }

        public RevitServerUnauthenticatedUserException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
