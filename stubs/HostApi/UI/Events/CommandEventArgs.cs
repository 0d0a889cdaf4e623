// Stand-in for the host's API: the base of the arguments of a command binding's events: the command and the active document.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class CommandEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        public CommandEventArgs(RevitCommandId commandId, Document document)
        {
            CommandId = commandId;
            ActiveDocument = document;
        }

        public RevitCommandId CommandId { get; }
        public Document ActiveDocument { get; }
    }
}
