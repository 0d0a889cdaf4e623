/*
 * Provides the ribbon command and the shared export entry point used both by the button and by
 * unattended document opening. exportRevit picks interactive or unattended mode from whether an
 * output path is given. It then lets a Dumper configure the export and, if configuration agrees,
 * write it. Any exception becomes a Failed result plus log entries and, in interactive mode only,
 * a warning dialog. The log file is opened at the start and finalized on every outcome.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.IFC;
using Autodesk.Revit.Attributes;

namespace FMERevitExporter
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class Command : Autodesk.Revit.UI.IExternalCommand
    {
        Autodesk.Revit.UI.Result Autodesk.Revit.UI.IExternalCommand.Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            String regLogFilePath = Utils.getRegLogFilePath();
            
            // Passing null as the output path selects interactive mode, in which the Dumper
            // gathers options and destination through the active UI document.
            return exportRevit(commandData.Application.ActiveUIDocument.Document, ref message, regLogFilePath, null, commandData.Application.ActiveUIDocument);
        }

        public static Autodesk.Revit.UI.Result exportRevit(Autodesk.Revit.DB.Document doc, ref string message, string logFilePath = null, string outputRVZPath = null, Autodesk.Revit.UI.UIDocument uiDoc = null)
        {
            Autodesk.Revit.UI.Result res = Autodesk.Revit.UI.Result.Failed;
            LogFile.setLogFile(logFilePath);

            // Interactive mode is keyed only on outputRVZPath being null. An empty string still
            // counts as unattended and is rejected later by Dumper.configureDump.
            bool uiInteraction = false;
            if (outputRVZPath == null)
                uiInteraction = true;

            try
            {
                if (uiInteraction && (uiDoc == null))
                {
                    throw new Exception("An output .rvz path was not specified and a UI Document was not provided.");
                }

                LogFile.logMessage("Starting FME Export for Revit process...");
                LogFile.logMessage("Start time: " + System.DateTime.Now.ToString("HH:mm:ss"));

                Dumper dump = new Dumper(uiDoc, doc);

                // When configuration returns false, including for an empty unattended path, no
                // dump is written but the result is still Succeeded.
                bool shouldExport = false;
                if (uiInteraction)
                {
                    shouldExport = dump.configureDumpUI();
                }
                else
                {
                    shouldExport = dump.configureDump(outputRVZPath);
                }
                if (shouldExport)
                {
                    dump.createDump();
                }

                res = Autodesk.Revit.UI.Result.Succeeded;

            }
            catch (System.IO.FileNotFoundException e)
            {
                // FileNotFoundException is caught before the general handler, so a failed load is
                // reported together with the file name that could not be loaded.
                message = e.Message;

                TaskDialog taskDialog = new TaskDialog("Error performing FME Exporter for Revit operation");
                taskDialog.MainInstruction = "The FME Exporter for Revit process could not load '" + e.FileName + "'.  Please re-extend 'FME Exporter for Autodesk Revit' using the 'FME Integration Console' to resolve the problem.";
                taskDialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                taskDialog.ExpandedContent = e.Message;
                // In unattended mode the dialog is built only so that its text can be logged. It
                // is never shown, so nothing waits on a user.
                if (uiInteraction)
                    taskDialog.Show();
                LogFile.logMessage("Error performing FME Exporter for Revit operation");
                LogFile.logMessage(taskDialog.MainInstruction);
                LogFile.logMessage(message);
                // The early return still runs the finally block, so the end time is logged and the
                // log finalized before Failed is returned.
                return res;
            }
            catch (System.Exception e)
            {
                message = e.Message;

                TaskDialog taskDialog = new TaskDialog("Error performing FME Exporter for Revit operation");
                taskDialog.MainInstruction = "The FME Exporter for Revit operation encountered an error.";
                taskDialog.MainIcon = TaskDialogIcon.TaskDialogIconWarning;
                // Unlike the load-failure case, the expanded content holds the full exception
                // text, including its stack trace.
                taskDialog.ExpandedContent = e.ToString();
                if (uiInteraction)
                    taskDialog.Show();
                LogFile.logMessage("Error performing FME Exporter for Revit operation");
                LogFile.logMessage(taskDialog.MainInstruction);
                LogFile.logMessage(message);
                return res;
            }
            finally
            {
                LogFile.logMessage("End time: " + System.DateTime.Now.ToString("HH:mm:ss"));
                LogFile.FinalizeLogFile();
            }

            return res;
        }
    }

}
