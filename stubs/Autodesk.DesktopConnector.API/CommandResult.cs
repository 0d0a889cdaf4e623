// Stand-in for the desktop connector client library (Autodesk.DesktopConnector.API): what a command on items ended with.
namespace Autodesk.DesktopConnector.API
{
    public class CommandResult
    {
        public bool IsSuccess { get; set; }
    }
}
