/*
 * Revit add-in that takes over Revit's built-in Add-In Manager command. At startup it binds that
 * command to its own handlers. When the command runs, it opens a modal WPF manager window owned by
 * Revit's main window. Failures during startup, failures while opening the window, and errors
 * raised by the window through its static exception event all go to one handler, which posts a
 * debug warning and shows a modal error box. The window field keeps the last window opened so that
 * the error box can be parented to it.
 */
using AddInManagerDB.UI;
using AddInManagerDB.Utilities;
using AddInManagerDB.ViewModel;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

using System;
using System.Windows;
using System.Windows.Interop;

namespace Autodesk.Revit.Addin.AddInManager
{
    public class Application : IExternalApplication
    {
        // Kept as an object: the window is a WPF window, and a runtime without WPF could not load this class otherwise.
        object m_addInsManagerWindow;
        /// <summary>
        /// The getter casts on every read. The setter stores the new window so OnException can use
        /// it as the error box's owner.
        /// </summary>
        AddInManagerWindow addInsManagerWindow { get => (AddInManagerWindow)m_addInsManagerWindow; set => m_addInsManagerWindow = value; }

        public Result OnShutdown(UIControlledApplication application)
        {

            return Result.Succeeded;
        }

        public Result OnStartup(UIControlledApplication application)
        {
            try
            {
                // The binding routes the built-in command to the Executed and CanExecute handlers
                // below. If the lookup or binding throws, startup reports the error and returns
                // Failed.
                var commandId = RevitCommandId.LookupCommandId("ID_ADD_IN_MANAGER");
                var commandBinding = application.CreateAddInCommandBinding(commandId);
                commandBinding.Executed += executeAddInsManager;
                commandBinding.CanExecute += canExecuteAddInsManagerCmd;

                // This is a static event subscribed once here, so errors raised inside any manager
                // window instance reach OnException.
                AddInManagerWindow.HandleException += OnException;

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                OnException(ex);
                return Result.Failed;
            }
        }

        private void executeAddInsManager(object sender, ExecutedEventArgs e)
        {
            if (sender is not UIApplication revitApplication)
            {
                return;
            }

            // During journal playback, the folder of the journal file is stored in RevitHelper
            // before the window opens.
            if (revitApplication.Application.IsJournalPlaying())
            {
                RevitHelper.JournalPlaybackDirectory = System.IO.Path.GetDirectoryName(revitApplication.Application.RecordingJournalFilename);
            }

            try
            {
                // A new window is built on each run, and ShowDialog blocks until the user closes
                // it.
                addInsManagerWindow = new AddInManagerWindow(advanceMode: false);
                addInsManagerWindow.OnLaunchLink += OnLoadHelpLink;
                addInsManagerWindow.SetParent(revitApplication.MainWindowHandle);
                addInsManagerWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                OnException(ex);
            }

        }

        private void OnException(Exception ex)
        {
                // With no inner exception the text just ends with " Error: ", e.g. "Bad path
                // Error: ".
                var text = ex.Message + " Error: " + ex.InnerException?.Message;

                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(
                    text, "Alex Sample", "2024/07/16",
                    65, "F:\\Ship26.4\\2026_px64\\RevitAdditions\\Source\\Addins\\AddInManager\\AddInManagerAddIn\\Application.cs"
                                    );

                var vm = new NotificationMessageViewModel()
                {
                    Title = AddInManagerDB.Properties.Resources.ErrorWindowTitle,
                    Message = ex.Message
                    
                };

            // Without a manager window the error box gets a zero owner handle.
            nint ownerWindow = IntPtr.Zero;
            if (addInsManagerWindow != null)
            {
                ownerWindow = new WindowInteropHelper(addInsManagerWindow).Handle;
            }

            var errorWindow = new NotificationMessageBox(vm, ownerWindow, useNotificationBar: false);
            errorWindow.ShowDialog();
        }


        private void canExecuteAddInsManagerCmd(object sender, CanExecuteEventArgs e)
        {
            // The command is enabled only when the sender is a UIApplication, the same check
            // executeAddInsManager makes before acting.
            e.CanExecute = sender is UIApplication;
        }

 
        /// <summary>
        /// Opens the link id as a URL through Revit's contextual help. It ignores languageCode and
        /// returns true.
        /// </summary>
        private bool OnLoadHelpLink(string linkId, string languageCode)
        {
            var contextualHelp = new ContextualHelp(ContextualHelpType.Url, linkId);
            contextualHelp.Launch();

            return true;
        }


    }
}
