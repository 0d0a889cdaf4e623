// Stand-in for the host's API: an exception the host throws (the base of the model server's failures).
namespace Autodesk.Revit.Exceptions
{
    public class RevitServerException : ApplicationException
    {
        public RevitServerException() { }

        public RevitServerException(string message) : base(message) { }

        public RevitServerException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
