// Stand-in for the host's API: an exception the host throws.
namespace Autodesk.Revit.Exceptions
{
    public class CentralModelMissingException : CentralModelException
    {
        public CentralModelMissingException() { }

        public CentralModelMissingException(string message) : base(message) { }

        public CentralModelMissingException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
