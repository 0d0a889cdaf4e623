/*
 * Lets a subclass take over an existing Revit command. Register looks up the command by its string
 * id and creates an add-in binding. It then routes the binding's Executed and CanExecute events to
 * the subclass's ExecuteCommand and CanExecuteCommand. Unregister removes the binding only if
 * Register left m_rvtCmdId set; a failed lookup or binding clears it.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System.Diagnostics.CodeAnalysis;

namespace Autodesk.SiteUI.Handlers
{
    /// <summary>
    /// Base command handler
    /// </summary>
    public abstract class BaseCommandHandler
    {
        public BaseCommandHandler(string id)
        {
            m_id = id;
        }

        /// <summary>
        /// Register command binding, CanExecute and Executed events
        /// </summary>
        public void Register(UIControlledApplication application)
        {
            m_rvtCmdId = RevitCommandId.LookupCommandId(m_id);
            // An unknown id gives null, and commands that cannot take a binding are skipped. In
            // both cases the handler never receives events.
            if (m_rvtCmdId != null && m_rvtCmdId.CanHaveBinding)
            {
                AddInCommandBinding? cmdBinding = null;
                try
                {
                    cmdBinding = application.CreateAddInCommandBinding(m_rvtCmdId);
                }
                catch
                {
                    // Any exception from creating the binding is swallowed, so startup carries on
                    // without this command.
                    cmdBinding = null;
                }

                if (cmdBinding != null)
                {
                    cmdBinding.Executed += Executed;
                    cmdBinding.CanExecute += CanExecute;
                }
                else
                {
                    // Clearing the id makes Unregister skip removing a binding that was never
                    // created.
                    m_rvtCmdId = null;
                }
            }
        }

        /// <summary>
        /// Un-register events and clean map
        /// </summary>
        public void Unregister(UIControlledApplication application)
        {
            if (m_rvtCmdId != null)
            {
                application.RemoveAddInCommandBinding(m_rvtCmdId);
            }
        }

        /// <summary>
        /// Execute the command
        /// </summary>
        protected abstract void ExecuteCommand(UIApplication uiApp);

        /// <summary>
        /// Determine if the command can be executed
        /// </summary>
        protected virtual bool CanExecuteCommand(UIApplication uiApp) => true;

        private void Executed(object sender, ExecutedEventArgs e)
        {
            // Only a UIApplication sender can be passed on; any other sender is ignored.
            if (!(sender is UIApplication))
                return;

            ExecuteCommand(sender as UIApplication);
        }

        private void CanExecute(object sender, CanExecuteEventArgs e)
        {
            UIApplication uiApp = sender as UIApplication;
            // The command is disabled when there is no active UI document. Subclasses add their
            // own conditions through CanExecuteCommand.
            e.CanExecute = uiApp != null && uiApp.ActiveUIDocument != null && CanExecuteCommand(uiApp);
            // Keeps the command available even while an edit mode is active.
            e.IsAllowedInEditMode = true;
        }

        private RevitCommandId m_rvtCmdId;
        private string m_id;
    }
}
