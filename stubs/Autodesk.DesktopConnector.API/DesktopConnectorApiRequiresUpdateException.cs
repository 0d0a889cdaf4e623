// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): the client library is older than the connector.
namespace Autodesk.DesktopConnector.API
{
    public class DesktopConnectorApiRequiresUpdateException : ApiException
    {
        public DesktopConnectorApiRequiresUpdateException() : base("The desktop connector API requires an update.")
        {
        }
    }
}
