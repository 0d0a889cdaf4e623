// Stand-in for the host's API: an add-in's handlers for one of the host's commands; the host raises them.
using System;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class AddInCommandBinding
    {
        internal AddInCommandBinding(RevitCommandId commandId)
        {
            RevitCommandId = commandId;
        }

        public RevitCommandId RevitCommandId { get; }

        /// <summary>Stand-in plumbing: the add-in that made the binding, when the host knows it.</summary>
        public Autodesk.Revit.DB.AddInId AddInId { get; internal set; }

        public event EventHandler<CanExecuteEventArgs> CanExecute;
        public event EventHandler<BeforeExecutedEventArgs> BeforeExecuted;
        public event EventHandler<ExecutedEventArgs> Executed;

        /// <summary>Stand-in plumbing: asks the add-in whether the command is enabled; with no handler it is.</summary>
        public bool RaiseCanExecute(UIApplication sender)
        {
            var args = new CanExecuteEventArgs(RevitCommandId, sender.ActiveUIDocument?.Document);
            CanExecute?.Invoke(sender, args);
            return CanExecute == null || args.CanExecute;
        }

        /// <summary>Stand-in plumbing: runs the command as the host does, BeforeExecuted first (which may cancel it); the add-in's
        /// Executed, else the host's own command (which changes nothing here).</summary>
        public bool RaiseExecuted(UIApplication sender)
        {
            var document = sender.ActiveUIDocument?.Document;
            var before = new BeforeExecutedEventArgs(RevitCommandId, document);
            BeforeExecuted?.Invoke(sender, before);
            if (before.IsCancelled())
            {
                return false;
            }
            Executed?.Invoke(sender, new ExecutedEventArgs(RevitCommandId, document));
            return true;
        }
    }
}
