// Stand-in for the host's API: the arguments of a binding's BeforeExecuted; it may cancel the command.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class BeforeExecutedEventArgs : Autodesk.Revit.DB.Events.RevitAPIEventArgs
    {
        public BeforeExecutedEventArgs(RevitCommandId commandId, Document document)
        {
            CommandId = commandId;
            ActiveDocument = document;
            Cancellable = true;
        }

        public RevitCommandId CommandId { get; }
        public Document ActiveDocument { get; }
        public bool UsingCommandData { get; set; }

        /// <summary>Set by a handler to cancel the command; once set, it stays cancelled.</summary>
        public new bool Cancel
        {
            get => IsCancelled();
            set { if (value) base.Cancel(); }
        }
    }
}
