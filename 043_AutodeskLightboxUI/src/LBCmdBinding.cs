/*
 * Base for commands that take over a Revit command id. The constructor looks up the id, creates an
 * add-in command binding for it, and routes the binding's CanExecute and Executed events to the
 * abstract hooks that subclasses implement. If the id or binding is null, no handlers are attached
 * and the hooks never run.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace Autodesk.LightboxUI
{
    public abstract class LBCmdBinding
    {
        protected LBCmdBinding(UIControlledApplication application, string cmdId)
        {
            var cmdid = RevitCommandId.LookupCommandId(cmdId);

            if (null != cmdid)
            {
                CommandBinding = application?.CreateAddInCommandBinding(cmdid);
                if (null != CommandBinding)
                {
                    CommandBinding.CanExecute += CanExecute;
                    CommandBinding.Executed += Execute;
                }
            }
        }

        protected AddInCommandBinding CommandBinding { get; }

        protected abstract void ExecuteImpl(object obj, ExecutedEventArgs args);

        protected abstract void CanExecuteImpl(object obj, CanExecuteEventArgs args);

        protected void CanExecute(object obj, CanExecuteEventArgs args)
        {
            CanExecuteImpl(obj, args);
        }

        protected void Execute(object obj, ExecutedEventArgs args)
        {
            ExecuteImpl(obj, args);
        }
    }
}
