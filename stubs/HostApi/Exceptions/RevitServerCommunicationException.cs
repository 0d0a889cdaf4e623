// Stand-in for the host's API: an exception the host throws (the model server can't be reached).
namespace Autodesk.Revit.Exceptions
{
    public class RevitServerCommunicationException : RevitServerException
    {
        public RevitServerCommunicationException() { }

        public RevitServerCommunicationException(string message) : base(message) { }

        public RevitServerCommunicationException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
