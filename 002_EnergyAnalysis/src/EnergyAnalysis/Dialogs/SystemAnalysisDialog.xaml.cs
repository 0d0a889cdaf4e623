/*
 * Lets the user pick a systems-analysis workflow and a report name, then starts that analysis on
 * the Revit document and creates a report view for it. The constructor fills the workflow list
 * from the application and restores the last workflow name and report name from user settings.
 * When Run is clicked, the settings are stored and the dialog closes. The handler then prepares a
 * cleaned temporary output folder and a cached or freshly downloaded weather file, finds the
 * workflow file, and starts the analysis inside a transaction. Every failure along that path shows
 * a task dialog and stops the run.
 */
using System;
using System.IO;
using System.Windows;
using System.Reflection;
using System.Windows.Controls;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Analysis;

using Autodesk.UI.Windows;
using EnergyAnalysis.Properties;

namespace EnergyAnalysis.Dialogs
{
    /// <summary>
    /// Dialog class for showing the Systems Analysis dialog
    /// </summary>
    public partial class SystemAnalysisDialog : ChildWindow
    {
        #region Private variable
        private string m_prevPath;
        /// <summary>
        /// Name of the chosen workflow. It is seeded from settings, updated whenever the selection
        /// changes, and used as the key to look up the workflow file.
        /// </summary>
        private string m_prevName;
        private Document m_doc;
        /// <summary>
        /// Last valid index in SimulationList; -1 means no workflow is selected.
        /// </summary>
        private int m_selectedIndex = -1;
        #endregion

        #region API
        /// <summary>
        /// Initialize the binding and doucment
        /// </summary>
        /// <param name="doc"></param>
        public SystemAnalysisDialog(Document doc)
        {
            // Controls such as ReportName and SimulationList only exist after InitializeComponent,
            // so this must run before anything that touches them.
            InitializeComponent();

            UIApplication uiApplication = new UIApplication(doc.Application);

            SetParent(uiApplication.MainWindowHandle);

            m_prevPath = doc.Application.SystemsAnalysisWorkfilesRootPath;
            m_prevName = EnergyAnalysis.Properties.Settings.Default.OSWLastName;

            // If the configured workfiles root is missing, the folder of the running assembly is
            // used instead, so m_prevPath stays non-empty for refreshSimulationList.
            if (!Directory.Exists(m_prevPath))
            {
                m_prevPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }

            // m_doc must be set before refreshSimulationList, which reads the workflow names
            // through m_doc.Application.
            m_doc = doc;

            refreshSimulationList();

            ReportName.Text = EnergyAnalysis.Properties.Settings.Default.SAReportName;
            // A blank or whitespace-only saved name falls back to the resource default rather than
            // leaving an empty box.
            if (string.IsNullOrEmpty(ReportName.Text.Trim())) // this actually isn't a valid Report name to try to use, so give a better one.
            {
               ReportName.Text = EnergyAnalysis.Properties.Resources.StringAnalysisReportDefaultName;
            }

            refreshReportsFolderPath();
        }

        /// <summary>
        /// Show the help content from HotDoc.
        /// </summary>
        protected override bool OnContextHelp()
        {
            ContextualHelp contextualHelp = new ContextualHelp(ContextualHelpType.ChmFile, "HDialog_SystemAnalysis");
            contextualHelp.Launch();
            return true;
        }
        #endregion

        #region Helpers

        private void displayError(string title, string errorMsg, string msgDetails)
        {
            // TitleAutoPrefix is turned off, so the title shows exactly the given resource string.
            TaskDialog taskDialog = new TaskDialog(title) { MainInstruction = errorMsg, TitleAutoPrefix=false };

            // The details text becomes MainContent only when one is supplied; otherwise only the
            // main instruction is shown.
            if (!string.IsNullOrEmpty(msgDetails))
            {
                taskDialog.MainContent = msgDetails;
            }
            taskDialog.Show();
        }

        private void refreshReportsFolderPath()
        {
            // If the document yields no energy settings, the folder text is left as it was.
            EnergyDataSettings energyDataSettings = EnergyDataSettings.GetFromDocument(m_doc);
            if (energyDataSettings != null)
            {
               ReportsFolder.Text = energyDataSettings.GetReportsFolderParsed(); // expand any meta-parameters in the requested path.
            }
        }

        private void refreshSimulationList()
        {
            // Only emptiness of m_prevPath is checked here; the workflow names themselves come
            // from the application.
            if (string.IsNullOrEmpty(m_prevPath))
            {
                this.displayError(EnergyAnalysis.Properties.Resources.StringSystemsAnalysis, EnergyAnalysis.Properties.Resources.StringInvalidPath, null);
                return;
            }

            // The existing bound list is reused and cleared when there is one, otherwise a new
            // list is made.
            List<Simulation> simulations = SimulationList.ItemsSource as List<Simulation>;
            if (simulations == null)
            {
                simulations = new List<Simulation>();
            }
            simulations.Clear();

            // prevIndex stays 0 unless a name matches, so with no match the first workflow is
            // selected.
            int prevIndex = 0;
            var strSimulations = m_doc.Application.GetSystemsAnalysisWorkflowNames();

            foreach (var strSimulation in strSimulations)
            {
                Simulation simulation = new Simulation(strSimulation);
                simulations.Add(simulation);

                // The match ignores case, and a later match overwrites an earlier one. For names
                // A, B, C and a saved name "b", prevIndex becomes 1 and m_prevName is then
                // rewritten as "B".
                if (string.Compare(m_prevName, simulation.Name, true) == 0)
                {
                    prevIndex = simulations.Count - 1;
                }
            }

            bool enabled = true;
            // With no workflows, Run and the list are disabled, so the handler cannot run without
            // a selection.
            if (simulations.Count == 0)
            {
                enabled = false;
                m_selectedIndex = -1;
            }

            RunAnalysis.IsEnabled = enabled;
            SimulationList.IsEnabled = enabled;

            // Setting ItemsSource to null first makes the control re-read the list even when the
            // same instance is assigned again.
            SimulationList.ItemsSource = null;
            SimulationList.ItemsSource = simulations;

            if (enabled)
            {
                SimulationList.SelectedIndex = prevIndex;
                m_selectedIndex = prevIndex;
                m_prevName = simulations[prevIndex].Name;
            }
        }

        /// <summary>
        /// Generate an output folder
        /// </summary>
        /// <returns>c:\TempPath\SystemsAnalysis folder path</returns>
        string GetOutputFolderPath()
        {
            // Always the same folder under the user's temp path, so each run reuses it.
            string tempPath = System.IO.Path.GetTempPath();
            tempPath = System.IO.Path.Combine(tempPath, "RevitSystemsAnalysis");

            try
            {
                if (!System.IO.Directory.Exists(tempPath))
                {
                    System.IO.Directory.CreateDirectory(tempPath);
                }
                else
                {
                    // An existing folder is emptied so outputs from an earlier run do not mix with
                    // the new one.
                    CleanupFolder(tempPath);
                }
            }
            catch (Exception ex)
            {
                // Any failure to create or clean the folder is reported, and an empty string tells
                // the caller to stop.
                displayError(EnergyAnalysis.Properties.Resources.StringAnalysisCancelled, ex.Message, null);
                return string.Empty;
            }
            return tempPath;
        }

        /// <summary>
        /// Get the textual name of the report being requested to run.
        /// </summary>
        /// <returns></returns>
        string GetAnalysisReportName()
        {
            return ReportName.Text.Trim();
        }

        /// <summary>
        /// Clear the folder and all subfolders
        /// </summary>
        /// <param name="folderPath">The folder path</param>
        void CleanupFolder(string folderPath)
        {
            if (!System.IO.Directory.Exists(folderPath))
            {
                return;
            }

            System.IO.DirectoryInfo cacheFolder = new System.IO.DirectoryInfo(folderPath);
            // Files are removed first and then each subfolder recursively; the folder itself is
            // kept.
            foreach (System.IO.FileInfo file in cacheFolder.EnumerateFiles())
            {
                file.Delete();
            }

            foreach (System.IO.DirectoryInfo dir in cacheFolder.EnumerateDirectories())
            {
                dir.Delete(true);  //Deletes a directory and its contents.
            }
        }

        /// <summary>
        /// Download weather file, this might take a while if the weather file is not cached
        /// </summary>
        /// <returns>Path points to the weather file</returns>
        string GetWeatherFile()
        {
            // The weather cache lives in its own temp folder, apart from the output folder that is
            // cleaned on every run.
            string tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "RevitWeatherFilesCache");
            if (!System.IO.Directory.Exists(tempPath))
            {
                System.IO.Directory.CreateDirectory(tempPath);
            }

            SiteLocation siteLocation = m_doc.SiteLocation;
            // One cache subfolder per weather station name, so changing the site location points
            // to a different folder.
            string historyFolder = siteLocation.WeatherStationName;
            tempPath = System.IO.Path.Combine(tempPath, historyFolder);

            if (System.IO.Directory.Exists(tempPath))
            {
                System.IO.DirectoryInfo cacheFolder = new System.IO.DirectoryInfo(tempPath);
                foreach (System.IO.FileInfo file in cacheFolder.EnumerateFiles())
                {
                    // The extension test is an exact, case-sensitive match on ".epw"; the first
                    // matching file is reused and nothing is downloaded.
                    if (file.Extension == ".epw")
                    {
                        tempPath = file.FullName;
                        return tempPath;
                    }
                }

                // A station folder without an .epw file is emptied before a fresh download into
                // it.
                CleanupFolder(tempPath);
            }

            // CreateDirectory does nothing if the folder already exists, so this covers both the
            // new and the emptied case.
            System.IO.Directory.CreateDirectory(tempPath);

            try
            {
                // Note that this could take some time.
                siteLocation.DownloadWeatherFile(tempPath);
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException ex)
            {
                // Each Revit exception type maps to its own message; all of them return an empty
                // string so the caller stops.
                displayError(EnergyAnalysis.Properties.Resources.StringAnalysisCancelled, EnergyAnalysis.Properties.Resources.StringNetworkConnectionError, ex.Message);
                return string.Empty;
            }
            catch (ArgumentsInconsistentException)
            {
                displayError(EnergyAnalysis.Properties.Resources.StringAnalysisCancelled, EnergyAnalysis.Properties.Resources.StringDownloadWeatherError, null);
                return string.Empty;
            }
            catch (Autodesk.Revit.Exceptions.ApplicationException ex)
            {
                displayError(EnergyAnalysis.Properties.Resources.StringAnalysisCancelled, ex.Message, null);
                return string.Empty;
            }
            // The weather file and version/copied information is stored within Revit's core weather files directory.
            // We DO NOT need to, and shouldn't, be moving the file to be with our analysis files.


            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(tempPath);
            // After the download, the folder is searched again for the first .epw file; if none is
            // found, the empty result cancels the run.
            foreach (System.IO.FileInfo file in dirInfo.EnumerateFiles())
            {
                if (file.Extension == ".epw")
                {
                    tempPath = file.FullName;
                    return tempPath;
                }
            }

            return string.Empty;
        }

        bool validateSettings()
        {
            // Validate report name (which must be non-empty and it must be a valid StorageName)
            var bindingExpr = ReportName.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty);
            // Validation rules on the ReportName binding decide validity; without a binding
            // expression the name is accepted.
            if (bindingExpr != null && bindingExpr.HasValidationError)
            {
                ValidationError validationError = bindingExpr.ValidationError;
                // ErrorContent is cast to string, so the validation rule is expected to report a
                // string message.
                string errorMsg = (string)validationError.ErrorContent;
                displayError(EnergyAnalysis.Properties.Resources.StringInvalidSetting, errorMsg, null);
                // Focus returns to the name box so the user can correct it right away.
                ReportName.Focus();
                return false;
            }

            return true;
        }

        #endregion


        #region UI events

        #region Events of Dialog
        private void RunAnalysis_Click(object sender, RoutedEventArgs e)
        {
            if (!validateSettings())
            {
                return;
            }

            // Both values go into Settings.Default before Close; Dialog_Closing saves
            // Settings.Default.
            EnergyAnalysis.Properties.Settings.Default.OSWLastName = m_prevName;
            EnergyAnalysis.Properties.Settings.Default.SAReportName = GetAnalysisReportName();

            // The dialog closes before the slow steps, so the download and analysis run after it
            // is gone and report errors through task dialogs.
            DialogResult = true;
            Close(); 
            
            // Get the output folder
            // Path should be c:\TempPath\SystemsAnalysis
            string outputFolder = GetOutputFolderPath();
            if (string.IsNullOrEmpty(outputFolder))
            {
                return;
            }

            // Download weather file
            // Path should c:\TempPath\RevitWeatherFilesCache\Camarillo\Camarillo_Camarillo.Airport.722956_TMY3.epw
            string weatherFile = GetWeatherFile();
            if (string.IsNullOrEmpty(weatherFile))
            {
                return;
            }

            // Get the workflow
            var workflows = m_doc.Application.GetSystemsAnalysisWorkflows();
            // An empty workflow collection is reported separately from a name that has no entry.
            if (workflows.Count == 0)
            {
                displayError(EnergyAnalysis.Properties.Resources.StringAnalysisCancelled, EnergyAnalysis.Properties.Resources.StringMissingWorkflows, null);
                return;
            }

            // m_prevName is the key into the workflows, so the selected list item determines which
            // workflow file is used.
            string workflow = workflows[m_prevName];
            if (string.IsNullOrEmpty(workflow))
            {
                displayError(EnergyAnalysis.Properties.Resources.StringAnalysisCancelled, EnergyAnalysis.Properties.Resources.StringMissingWorkflow, null);
                return;
            }

            // The path is passed as details so the message shows which file could not be found.
            if (!File.Exists(workflow))
            {
                displayError(EnergyAnalysis.Properties.Resources.StringAnalysisCancelled, EnergyAnalysis.Properties.Resources.StringMissingWorkflow, workflow);
                return;
            }

            // The trimmed report name, held here in md5, becomes the name of the new report view.
            string md5 = GetAnalysisReportName();
            try
            {
                // prepare the options
                SystemsAnalysisOptions op = new SystemsAnalysisOptions();
                op.WeatherFile = weatherFile;
                op.WorkflowFile = workflow;
                op.OutputFolder = outputFolder;

                // Pending and InvalidElementId are starting values that show whether Commit and
                // Create were reached.
                TransactionStatus createSimulationTransactionStatus = TransactionStatus.Pending;
                ElementId viewSimulationReportId = ElementId.InvalidElementId;
                using (Transaction createSimulationTransaction = new Transaction(m_doc, "Systems analysis"))
                {
                    // Creating the view and requesting the analysis both change the document, so
                    // they run inside this transaction.
                    createSimulationTransaction.Start();

                    // Create a simulation report view
                    var view = ViewSystemsAnalysisReport.Create(m_doc, md5);
                    viewSimulationReportId = view.Id;

                    // Kick in the analysis
                    view.RequestSystemsAnalysis(op);

                    // Commit returns a status rather than throwing on rollback, so the status is
                    // checked below.
                    createSimulationTransactionStatus = createSimulationTransaction.Commit();
                }

                // If the transaction was rolled back for some reason (cancelled, error, etc),
                // cancel the systems analysis to prevent a hanging log and report in Revit
                if (createSimulationTransactionStatus == TransactionStatus.RolledBack && viewSimulationReportId != ElementId.InvalidElementId)
                {
                    // Cancelling is possible only when a view was created and has an id.
                    ViewSystemsAnalysisReport.CancelSystemsAnalysis(m_doc, viewSimulationReportId);
                }
            }
            catch (Autodesk.Revit.Exceptions.ArgumentException innerExAr)
            {
                // Only Revit argument and invalid-operation exceptions are caught here; each is
                // shown under the cancelled title.
                displayError(EnergyAnalysis.Properties.Resources.StringAnalysisCancelled, innerExAr.Message, null);
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException innerExOP)
            {
                displayError(EnergyAnalysis.Properties.Resources.StringAnalysisCancelled, innerExOP.Message, null);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // A false DialogResult tells the caller that nothing was run.
            DialogResult = false;
            Close();
        }

        private void ReportsFolder_Click(object sender, RoutedEventArgs e)
        {
            // The energy settings dialog can change the reports folder, so the displayed path is
            // reread once it returns.
            ElemAttribDialogUtil.ShowEnergyDataSettingsDialog(m_doc, false);
            refreshReportsFolderPath(); // In case the user explicitly modifies the dialog in the ways that matter to this one.
        }


        private void Dialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Writes the user settings to disk, including the workflow name and report name set in
            // RunAnalysis_Click.
            EnergyAnalysis.Properties.Settings.Default.Save();
        }

        #endregion

        private void SimulationList_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // A cleared selection is set back to the last valid index, so the list keeps a
            // workflow selected.
            if (SimulationList.SelectedIndex == -1)
            {
                SimulationList.SelectedIndex = m_selectedIndex;
            }
            else
            {
                // A real selection updates both the stored index and m_prevName, which
                // RunAnalysis_Click uses to pick the workflow.
                m_selectedIndex = SimulationList.SelectedIndex;
                Simulation simulation = SimulationList.SelectedItem as Simulation;
                if (simulation != null)
                {
                    m_prevName = simulation.Name;
                }
            }
        }

    #endregion
    }
}
