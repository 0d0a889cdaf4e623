/*
 * Binds the add-in to an existing Revit command id and forwards that command's CanExecute and
 * Executed events to two abstract methods that each subclass implements.
 */
using Autodesk.Revit.UI;
using Events = Autodesk.Revit.UI.Events;

namespace Autodesk.AnalyticalAutomationTools
{
    public abstract class CommandBindingBase
    {
        protected CommandBindingBase(UIControlledApplication application, string cmdId)
        {
            // If the id string is unknown, the application is null or no binding is created, no
            // handlers are attached and CommandBinding stays null, so the overrides are never
            // called.
            var cmdid = RevitCommandId.LookupCommandId(cmdId);
            if (cmdid != null)
            {
                CommandBinding = application?.CreateAddInCommandBinding(cmdid);
                if (CommandBinding != null)
                {
                    CommandBinding.CanExecute += this.CanExecute;
                    CommandBinding.Executed += this.Execute;
                }
            }
        }

        protected AddInCommandBinding CommandBinding { get; }

        protected void CanExecute(object obj, Events.CanExecuteEventArgs args)
        {
            CanExecuteImpl(obj, args);
        }

        protected abstract void CanExecuteImpl(object obj, Events.CanExecuteEventArgs args);

        protected void Execute(object obj, Events.ExecutedEventArgs args)
        {
            ExecuteImpl(obj, args);
        }

        protected abstract void ExecuteImpl(object obj, Events.ExecutedEventArgs args);
    }
}
