// Stand-in for the host's API: LinkedResourceOpeningEventArgs, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Events
{
    public class LinkedResourceOpeningEventArgs
    {
        public string LinkedResourcePathName { get; set; }
    }
}
