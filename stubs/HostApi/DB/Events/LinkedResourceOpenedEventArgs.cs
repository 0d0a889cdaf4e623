// Stand-in for the host's API: LinkedResourceOpenedEventArgs, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Events
{
    public class LinkedResourceOpenedEventArgs
    {
        public dynamic Status { get; set; }
        public global::Autodesk.Revit.DB.Document Document { get; set; }
        public string LinkedResourcePathName { get; set; }
    }
}
