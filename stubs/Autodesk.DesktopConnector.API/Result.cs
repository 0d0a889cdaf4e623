// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): what a call on one item ended with.
namespace Autodesk.DesktopConnector.API
{
    public enum Result
    {
        Success,
        NotFound,
        Failure,
    }
}
