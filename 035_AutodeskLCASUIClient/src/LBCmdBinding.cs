using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace Autodesk.LCASUIClient
{
    /// <summary>
    /// Command for LightBox UI
    /// </summary>
    public abstract class LBCmdBinding
    {
        /// <summary>
        /// Protected ExecuteImpl method to be overridden by children
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        protected abstract void ExecuteImpl(object obj, ExecutedEventArgs args);

        /// <summary>
        /// Protected can execute method to be overrided by children
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        protected abstract void CanExecuteImpl(object obj, CanExecuteEventArgs args);

        /// <summary>
        /// Protected property for the UI command binding
        /// </summary>
        protected AddInCommandBinding CommandBinding { get; }

        /// <summary>
        /// Constructor using the UIControlElement
        /// </summary>
        /// <param name="application">The UI controlled app</param>
        /// <param name="cmdId">Command ID</param>
        protected LBCmdBinding(UIControlledApplication application, string cmdId)
        {
            // If the command id cannot be found, or the application is null, CommandBinding stays
            // null and no handlers are attached.
            RevitCommandId ribbonPlaneCmd = RevitCommandId.LookupCommandId(cmdId);
            if (ribbonPlaneCmd != null)
            {
                this.CommandBinding = application?.CreateAddInCommandBinding(ribbonPlaneCmd);
                if (this.CommandBinding != null)
                {
                    // Both handlers are attached only after the binding exists, so derived classes
                    // receive events only for a command that was found.
                    this.CommandBinding.CanExecute += CanExecute;
                    this.CommandBinding.Executed += Execute;
                }
            }
        }

        /// <summary>
        /// Invokes the CanExecuteImpl handler to check som can execute states
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        protected void CanExecute(object obj, CanExecuteEventArgs args)
        {
            // Routes the binding's event to the derived class so each command supplies its own
            // rule for when it is enabled.
            this.CanExecuteImpl(obj, args);
        }

        /// <summary>
        /// Invokes the ExecuteImpl handler to execute somen methods
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="args"></param>
        protected void Execute(object obj, ExecutedEventArgs args)
        {
            this.ExecuteImpl(obj, args);
        }
    }
}
