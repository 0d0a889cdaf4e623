// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): the connector is older than its client library.
namespace Autodesk.DesktopConnector.API
{
    public class DesktopConnectorRequiresUpdateException : ApiException
    {
        public DesktopConnectorRequiresUpdateException() : base("The desktop connector requires an update.")
        {
        }
    }
}
