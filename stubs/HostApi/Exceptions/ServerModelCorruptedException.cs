// Stand-in for the host's API: an exception the host throws (the model on the server is corrupt).
namespace Autodesk.Revit.Exceptions
{
    public class ServerModelCorruptedException : RevitServerException
    {
        public ServerModelCorruptedException() { }

        public ServerModelCorruptedException(string message) : base(message) { }

        public ServerModelCorruptedException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
