// Stand-in for the host's API: an exception the host throws.
namespace Autodesk.Revit.Exceptions
{
    public class RevitServerUnauthorizedException : ApplicationException
    {
        public RevitServerUnauthorizedException() { }

        public RevitServerUnauthorizedException(string message) : base(message) { }

        public RevitServerUnauthorizedException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
