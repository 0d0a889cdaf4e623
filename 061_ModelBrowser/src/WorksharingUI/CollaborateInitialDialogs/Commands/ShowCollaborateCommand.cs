/*
 * Runs the collaborate flow: it saves the document first, then shows the collaborate window, then
 * follows the chosen route. That route is either a cloud save-as or enterprise worksharing.
 */
using System;
using Autodesk.Revit.UI;
using EventArgs = System.EventArgs;

namespace ModelBrowser.WorksharingUI.CollaborateInitialDialogs.Commands
{
    public class ShowCollaborateCommand : System.Windows.Input.ICommand
    {
        private UIApplication _revitUIApplication;

        public ShowCollaborateCommand(UIApplication app)
        {
            _revitUIApplication = app;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            SaveLocalFileCommand saveFileCommand = new SaveLocalFileCommand(_revitUIApplication);
            saveFileCommand.Execute(null);
            // The save counts as done only when the save command no longer needs to run. If the
            // user declined or the save failed, the flow stops here.
            if (saveFileCommand.CanExecute(_revitUIApplication))
            {
                return;
            }

            // A null result means the window was dismissed; true leads to a cloud save-as, and
            // false enables enterprise collaboration.
            bool? useCloudCollaboration = ShowCollaborateWindow();
            if (useCloudCollaboration == null)
            {
                return;
            }

            if (useCloudCollaboration == true)
            {
                ModelBrowserApplication.SaveAsCloudModel(_revitUIApplication, true);
            }
            else
            {
                var enableWSCommand = new EnableEnterpriseCollaborationCommand(_revitUIApplication);
                enableWSCommand.Execute(null);
            }
        }

        /// <summary>
        /// The collaborate window (WPF), in a method of its own so that the save before it runs where WPF can't load:
        /// whether the user chose the cloud, or null when the window was not confirmed.
        /// </summary>
        private bool? ShowCollaborateWindow()
        {
            CollaborateWindow collaborateWindow = new CollaborateWindow(_revitUIApplication);
            collaborateWindow.SetParent(_revitUIApplication.MainWindowHandle);
            collaborateWindow.ShowDialog();

            // Both false and null dialog results count as not confirmed. After a confirmed window,
            // a null UseCloudCollaboration counts as false and leads to the enterprise route.
            if(collaborateWindow.DialogResult != true )
            {
                return null;
            }

            return collaborateWindow.UseCloudCollaboration == true;
        }

        /// <summary>
        /// Unlike SaveLocalFileCommand, this raises the event whenever there are subscribers,
        /// whatever CanExecute returns.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
