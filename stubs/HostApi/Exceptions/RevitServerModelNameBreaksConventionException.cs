// Stand-in for the host's API: an exception the host throws.
namespace Autodesk.Revit.Exceptions
{
    public class RevitServerModelNameBreaksConventionException : ApplicationException
    {
        public RevitServerModelNameBreaksConventionException() { }

        public RevitServerModelNameBreaksConventionException(string message) : base(message) { }

        public RevitServerModelNameBreaksConventionException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
