// Stand-in for the host's API: an exception the host throws.
namespace Autodesk.Revit.Exceptions
{
    public class CentralModelException : ApplicationException
    {
        public CentralModelException() { }

        public CentralModelException(string message) : base(message) { }

        public CentralModelException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
