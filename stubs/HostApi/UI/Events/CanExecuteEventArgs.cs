// Stand-in for the host's API: the arguments of a binding's CanExecute.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Events
{
    public class CanExecuteEventArgs : CommandEventArgs
    {
        public CanExecuteEventArgs(RevitCommandId commandId, Document document) : base(commandId, document) { }

        /// <summary>Enabled unless a handler says otherwise: handlers may narrow it with &=.</summary>
        public bool CanExecute { get; set; } = true;
        public bool IsAllowedInEditMode { get; set; }
        /// <summary>Whether the command's button shows checked.</summary>
        public bool IsChecked { get; set; }
    }
}
