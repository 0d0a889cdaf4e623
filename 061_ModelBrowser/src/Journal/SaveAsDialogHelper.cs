/*
 * Finishes the cloud save-as dialog from any control inside it. The enclosing
 * SaveAsCloudModelWindow is found by walking up the visual tree. OnOK copies six destination
 * values from a dictionary onto the window, raises the save journal event on its browser, and
 * closes it with a true result. OnCancel raises the cancel event and closes it with false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Autodesk.Revit.DB;
using System.Windows.Controls;
using System.Windows.Media;
using Newtonsoft.Json;
using ModelBrowser.Helpers;

namespace ModelBrowser.Journal
{
    class SaveAsDialogHelper
    {
        /// <summary>
        /// Dictionary keys do not always match the property they fill: "foldId" fills FolderId and
        /// "fileName" fills ModelName.
        /// </summary>
        internal static readonly string accountIdKey = "accountId";
        internal static readonly string modelNameKey = "fileName";
        internal static readonly string folderIdKey = "foldId";
        internal static readonly string projectIdKey = "projectId";
        internal static readonly string projectNameKey = "projectName";
        internal static readonly string regionNameKey = "region";

        /// <summary>
        /// Returns the control itself when it is the window; otherwise it recurses on its visual
        /// parent and returns null once the top of the tree is passed without a match.
        /// </summary>
        private static SaveAsCloudModelWindow GetSaveAsCloudModelWindow(DependencyObject control)
        {
            if (control == null)
            {
                return null;
            }

            var saveAsCloudModelWindow = control as SaveAsCloudModelWindow;
            if (saveAsCloudModelWindow != null)
            {
                return saveAsCloudModelWindow;
            }

            var parent = VisualTreeHelper.GetParent(control);
            return GetSaveAsCloudModelWindow(parent);
        }

        public static void OnOK(System.Windows.Controls.Control control, IDictionary<string, string> modelPathJson)
        {
            var saveAsCloudModelWindow = GetSaveAsCloudModelWindow(control);
            if (saveAsCloudModelWindow != null)
            {
                try
                {
                    // A missing key throws KeyNotFoundException, which is caught below. Properties
                    // set before that point stay set, no event is raised and the dialog stays
                    // open.
                    saveAsCloudModelWindow.AccountId = modelPathJson[accountIdKey];
                    saveAsCloudModelWindow.ProjectId = modelPathJson[projectIdKey];
                    saveAsCloudModelWindow.ProjectName = modelPathJson[projectNameKey];
                    saveAsCloudModelWindow.FolderId = modelPathJson[folderIdKey];
                    saveAsCloudModelWindow.ModelName = modelPathJson[modelNameKey];
                    saveAsCloudModelWindow.Region = modelPathJson[regionNameKey];

                    // The event is built from the values just assigned and raised before
                    // DialogResult closes the window.
                    saveAsCloudModelWindow.browser.RaiseBrowserJournalEvent(new BrowserSaveRoutedEventArgs(SaveAsCloudModelBrowser.BrowserJournalEvent,
                        saveAsCloudModelWindow.AccountId, saveAsCloudModelWindow.Region, saveAsCloudModelWindow.ProjectId,
                        saveAsCloudModelWindow.ProjectName, saveAsCloudModelWindow.FolderId, saveAsCloudModelWindow.ModelName));
                    saveAsCloudModelWindow.DialogResult = true;

                }
                catch (Exception e)
                {
                    // Only the exception message reaches the journal; the dialog result is left
                    // unset.
                    UIFrameworkServices.JournalService.outputComment(e.Message);
                }
            }
        }

        public static void OnCancel(System.Windows.Controls.Control control)
        {
            // With no enclosing window nothing happens, not even the journal event.
            var saveAsCloudModelWindow = GetSaveAsCloudModelWindow(control);
            if (saveAsCloudModelWindow != null)
            {
                saveAsCloudModelWindow.browser.RaiseBrowserJournalEvent(new BrowserCancelRoutedEventArgs(SaveAsCloudModelBrowser.BrowserJournalEvent));
                saveAsCloudModelWindow.DialogResult = false;
            }
        }
    }
}
