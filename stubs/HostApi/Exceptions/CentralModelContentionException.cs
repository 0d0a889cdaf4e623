// Stand-in for the host's API: an exception the host throws.
namespace Autodesk.Revit.Exceptions
{
    public class CentralModelContentionException : CentralModelException
    {
        public CentralModelContentionException() { }

        public CentralModelContentionException(string message) : base(message) { }

        public CentralModelContentionException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
