// Stand-in for the host's API: thrown when a background task is cancelled.
namespace Autodesk.Revit.DB
{
    public class BackgroundTaskCancelledException : System.Exception
    {
    }
}
