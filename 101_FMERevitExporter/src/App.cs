/*
 * Adds a ribbon button that launches the export command, and wires two Revit event handlers at
 * startup. One handler closes a specific print-settings task dialog so that unattended runs are
 * not blocked. The other is attached only when a marker file named rvzAutoExportFile exists in the
 * user's temp folder. It then exports each opened document to an .rvz file without user
 * interaction and closes the Revit window afterwards. That path hands off to Command.exportRevit
 * with an explicit output path, and the explicit path is what makes that call skip its dialogs.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI.Events;

namespace FMERevitExporter
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]

    public class App : IExternalApplication
    {
        /// <summary>
        /// Full path of this add-in assembly. The ribbon button uses it to locate the command
        /// class, and its folder is the base for the icon files.
        /// </summary>
        private static string assemblyPath = Assembly.GetExecutingAssembly().Location;

        public Autodesk.Revit.UI.Result OnStartup(UIControlledApplication application)
        {
            AddUIPanel(application);

            // Handle printer dialog box show event so that we can dismiss
            application.DialogBoxShowing += new EventHandler<Autodesk.Revit.UI.Events.DialogBoxShowingEventArgs>(dismissPrinterDialog);
            
            // Delegate appOpened() if a conversion was initiated via the console tool
            if (System.IO.File.Exists(Path.Combine(System.IO.Path.GetTempPath(), "rvzAutoExportFile")))
            {
                // The marker is checked once, at startup. Creating or deleting it while Revit runs
                // has no effect until the next launch.
                application.ControlledApplication.DocumentOpened += new EventHandler<Autodesk.Revit.DB.Events.DocumentOpenedEventArgs>(appOpened);
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public Autodesk.Revit.UI.Result OnShutdown(UIControlledApplication application)
        {
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        private void AddUIPanel(UIControlledApplication application)
        {
            RibbonPanel fmeExportRibbon = application.CreateRibbonPanel("FME Exporter for Revit");

            String buttonInternalName = "FMEExport";
            String buttonTitle = "FME Export";
            String assemblyPath = App.assemblyPath;
            String className = "FMERevitExporter.Command";
            // Icon paths are absolute and resolved against the assembly's folder, so an icons
            // subfolder must sit beside the deployed assembly.
            BitmapImage largeButtonImage = new BitmapImage(
                new Uri(Path.Combine(Path.GetDirectoryName(assemblyPath), "icons/fmeexportlarge.png"),
                UriKind.Absolute));
            BitmapImage smallButtonImage = new BitmapImage(
                new Uri(Path.Combine(Path.GetDirectoryName(assemblyPath), "icons/fmeexportsmall.png"),
                UriKind.Absolute));
            String longDescription = "FME puts you in charge of your data, giving you unlimited flexibility to transform data so that it can be used and shared exactly when, where, and how it's needed.";
            String toolTipText = "Exports Revit model to RVZ file to allow for processing through FME.";
            String CSHelpString = "https://help.example/articles/How_To/How-to-use-FME-Revit-Exporter-for-Revit-2014";

            ContextualHelp fmeExportHelp = new ContextualHelp(ContextualHelpType.Url, CSHelpString);
            // The binding uses the assembly path and the full class name, so Revit instantiates
            // Command from this same assembly when the button is clicked. Renaming the namespace
            // or the class requires updating className.
            PushButtonData fmeExportButtonData = new PushButtonData(
                buttonInternalName,
                buttonTitle,
                assemblyPath,
                className);

            fmeExportButtonData.LargeImage = largeButtonImage;
            fmeExportButtonData.Image = smallButtonImage;
            fmeExportButtonData.LongDescription = longDescription;
            fmeExportButtonData.ToolTip = toolTipText;
            fmeExportButtonData.SetContextualHelp(fmeExportHelp);

            fmeExportRibbon.AddItem(fmeExportButtonData);
        }



        // This handler will be issued when revit is opening the printer dialog box
        public void dismissPrinterDialog(object sender, DialogBoxShowingEventArgs args)
        {
            // Other dialog kinds arrive as plain DialogBoxShowingEventArgs. The as-cast yields
            // null for them, and they are left alone.
            TaskDialogShowingEventArgs revitMessage = args as TaskDialogShowingEventArgs;
            string id = @"cannot be used with";
            string message = @"The <in-session> print settings will be used.";
            if (revitMessage != null)
            {
                // Both substrings must appear, so only this print-settings notice is dismissed and
                // every other task dialog still shows.
                if (revitMessage.Message.Contains(id) && revitMessage.Message.Contains(message))
                {
                    // Overriding the result answers the dialog without showing it, as if the user
                    // had closed it.
                    args.OverrideResult((int)TaskDialogResult.Close);
                }
            }
        }

        public void appOpened(object sender, DocumentOpenedEventArgs args)
        {
            Document doc = args.Document;

            string errorMessage = "";
            // Both values come from Utils. Only the output folder is checked for null here; the
            // log path is passed on to LogFile.setLogFile as it is.
            string regLogFilePath = Utils.getRegLogFilePath();
            string rvzOutputPath = Utils.getRegRVZOutputDir();

            //Build our own file name path
            if (rvzOutputPath == null)
            {
                throw new Exception("The RVZ output folder is not specified. Please specify it using the FME Integration Console.");
            }

            // The output name follows the opened file: a document at ...\Tower.rvt is written as
            // Tower.rvz inside the configured output folder.
            string fileName = Path.GetFileNameWithoutExtension(doc.PathName) + ".rvz";
            string fileFullName = Path.Combine(rvzOutputPath, fileName);
            
            // Passing a non-null output path and no UIDocument puts exportRevit into its
            // unattended mode. The error text it fills in is not read here, so failures surface
            // only through the log file.
            Command.exportRevit(doc, ref errorMessage, regLogFilePath, fileFullName);

            // There is only one request per process instance, so we can close it once RVZ export process is done
            System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();

        }
    }
}
