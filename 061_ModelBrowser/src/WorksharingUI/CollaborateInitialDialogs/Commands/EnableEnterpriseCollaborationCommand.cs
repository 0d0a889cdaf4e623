using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using EventArgs = System.EventArgs;

namespace ModelBrowser.WorksharingUI.CollaborateInitialDialogs.Commands
{
    /// <summary>
    /// Collaborates within the network: enables worksharing on the active model with its default worksets.
    /// </summary>
    public class EnableEnterpriseCollaborationCommand : System.Windows.Input.ICommand
    {
        private UIApplication _revitUIApplication;

        public EnableEnterpriseCollaborationCommand(UIApplication revitUIApplication)
        {
            _revitUIApplication = revitUIApplication;
        }

        public bool CanExecute(object parameter)
        {
            Document doc = _revitUIApplication?.ActiveUIDocument?.Document;
            return doc != null && !doc.IsWorkshared && doc.CanEnableWorksharing();
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            Document doc = _revitUIApplication.ActiveUIDocument.Document;
            JournalUtils.JournalInitializationStatus("EnableEnterpriseCollaborationCommand", "enabling worksharing.");
            doc.EnableWorksharing(CollaborateUIRes.DefaultWorksetNameGridsAndLevels, CollaborateUIRes.DefaultWorksetName);
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
