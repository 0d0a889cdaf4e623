namespace FMEExporterUI
{
   using System;
   using System.IO;
   using Autodesk.Revit.DB;
   using Autodesk.Revit.DB.IFC;
   using Autodesk.Revit.UI;
   using BIM.IFC.Export.UI;
   using Microsoft.Win32;
   using System.Windows;


   public class ExporterUI : BIM.IFC.Export.UI.IFCCommandOverrideApplication
   {
      /// <summary>
      /// Static fields keep the last export folder and configuration name across command runs
      /// within the same application session.
      /// </summary>
      private static String defaultDirectory_ = null;

      private static String m_mruConfiguration = null;

      /// <summary>
      /// Opens a save file dialog to prompt the user for a folder and file name.
      /// </summary>
      /// <param name="document">The current document.</param>
      /// <param name="outputRVZPath">The file path selected.</param>
      /// <returns>True if the user selects a file path, false if the user cancels.</returns>
      static private bool promptForFileName(Document document, ref String outputRVZPath)
      {
         bool bResult = false;

         SaveFileDialog dialog = new SaveFileDialog();
         dialog.AddExtension = true;

         // The default folder is set once per session: the model's folder if it has been saved,
         // else the user's documents folder; after that it follows the last folder chosen.
         if (defaultDirectory_ == null)
         {
            string ifcPath = document.PathName;
            if (!String.IsNullOrEmpty(ifcPath))
            {
               defaultDirectory_ = System.IO.Path.GetDirectoryName(ifcPath);
            }
         }

         if (defaultDirectory_ == null)
         {
            defaultDirectory_ = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
         }

         string projectTitle = document.Title;
         if (String.IsNullOrEmpty(projectTitle))
         {
            projectTitle = "Project";
         }
         else
         {
            // The title may include the model's extension, which is stripped so the suggested name
            // does not end up as "Model.rvt.rvz".
            projectTitle = System.IO.Path.GetFileNameWithoutExtension(projectTitle);
         }
         dialog.FileName = projectTitle;
         dialog.DefaultExt = ".rvz"; // Default file extension
         dialog.Filter = "RVZ files (.rvz)|*.rvz";
         dialog.InitialDirectory = defaultDirectory_;
         dialog.Title = "FME .rvz Export"; // We need to use a different title from the one from IFCUISettings (which is "IFC Export").

         bool? result = dialog.ShowDialog();
         // ShowDialog returns null or false when the user cancels; outputRVZPath and the
         // remembered folder are then left unchanged.
         if (result.HasValue && result.Value)
         {
            outputRVZPath = dialog.FileName;
            defaultDirectory_ = System.IO.Path.GetDirectoryName(outputRVZPath);
            bResult = true;
         }
         return bResult;
      }

      /// <summary>
      /// Fixed settings used when the user is not shown the configuration dialog; every option is
      /// written explicitly rather than relying on exporter defaults.
      /// </summary>
      static void setDefaultOptions(ref IFCExportOptions exportOptions)
      {
         // To avoid having to interact with the user, we'll set a number of options that can be set in the UI here, in case we want a no-UI option.

         exportOptions.FileVersion = IFCVersion.IFCCOBIE;
         exportOptions.SpaceBoundaryLevel = 2;
         exportOptions.ExportBaseQuantities = true;
         exportOptions.WallAndColumnSplitting = true;
         exportOptions.FilterViewId = ElementId.InvalidElementId;

         exportOptions.AddOption("ExportInternalRevitPropertySets", "true");
         exportOptions.AddOption("ExportIFCCommonPropertySets", "true");
         exportOptions.AddOption("ExportAnnotations", "true");
         exportOptions.AddOption("Use2DRoomBoundaryForVolume", "false");
         exportOptions.AddOption("UseFamilyAndTypeNameForReference", "false");
         exportOptions.AddOption("ExportPartsAsBuildingElements", "false");
         exportOptions.AddOption("ExportBoundingBox", "true");

         // Switches that are off or on only by default: export geometry of the whole model rather
         // than one view, do not write IFC GUIDs back into elements, and use coarse tessellation.
         exportOptions.AddOption("IncludeSiteElevation", "false");
         exportOptions.AddOption("ExportVisibleElementsInView", "false");
         exportOptions.AddOption("ExportSolidModelRep", "false");
         exportOptions.AddOption("ExportSchedulesAsPsets", "false");
         exportOptions.AddOption("ExportUserDefinedPsets", "false");
         exportOptions.AddOption("ExportLinkedFiles", "false");
         exportOptions.AddOption("UseCoarseTessellation", "true");
         exportOptions.AddOption("StoreIFCGUID", "false");
         // "-1" selects no specific phase.
         exportOptions.AddOption("ActivePhase", "-1");
         exportOptions.AddOption("FileType", IFCFileFormat.Ifc.ToString());
         exportOptions.AddOption("AlternateUIVersion", IFCUISettings.GetAssemblyVersion());

         exportOptions.AddOption("ConfigName", "IFC2x3 GSA Concept Design BIM 2010");
      }

      /// <summary>
      /// Overload for runs without a file prompt; it only applies the fixed settings and always
      /// reports success.
      /// </summary>
      public static bool configureDump(ref IFCExportOptions exportOptions)
      {
         setDefaultOptions(ref exportOptions);
         return true;
      }

      public static bool configureDump(Document document, ref IFCExportOptions exportOptions, ref String outputRVZPath, ref String outputIFCFileName)
      {
         // ask the user for the output file name.
         bool bSelected = promptForFileName(document, ref outputRVZPath);
         if (bSelected)
         {
            setDefaultOptions(ref exportOptions);
            string defaultIFCExt = "ifc";
            // Same derivation as the UI path but always with the "ifc" extension, e.g. "Tower.rvz"
            // gives "Tower.ifc".
            outputIFCFileName = Path.GetFileName(Path.ChangeExtension(outputRVZPath, defaultIFCExt));
         }

         return bSelected;
      }

      public static bool configureDumpUI(UIDocument uiDocument, Document document, ref IFCExportOptions exportOptions, ref String outputRVZPath, ref String outputIFCFileName)
      {
         bool bSelected = false;
         // Set up the current document for overriden optione UI
         IFCCommandOverrideApplication.TheDocument = document;

         IFCExportConfigurationsMap configMap = new IFCExportConfigurationsMap();

         configMap.Add(IFCExportConfiguration.GetInSession());

         configMap.AddBuiltInConfigurations();
         configMap.AddSavedConfigurations();

         // The initial configuration is the last one selected, if it exists.
         string initialConfigurationName = null;
         // The remembered name is used only while it still exists in the rebuilt map, since a
         // saved configuration may have been deleted or renamed since the last run.
         if ((m_mruConfiguration != null) && configMap.HasName(m_mruConfiguration))
         {
            initialConfigurationName = m_mruConfiguration;
         }

         // This flag is reset before the dialog opens so that it reflects only edits made during
         // this session of the dialog.
         IFCCommandOverrideApplication.PotentiallyUpdatedConfigurations = false;
         IFCExport dialog = new IFCExport(document, configMap, initialConfigurationName);
         dialog.ShowDialog();

         if (dialog.Result == IFCExportResult.ExportButton)
         {
            // get the selected configuration.
            IFCExportConfiguration selectedConfiguration = dialog.GetSelectedConfiguration();
            selectedConfiguration.UpdateOptions(exportOptions, uiDocument.ActiveView.Id);

            // The file prompt follows configuration choice; cancelling it returns false even
            // though exportOptions was already updated from the chosen configuration.
            if (promptForFileName(document, ref outputRVZPath))
            {
               string FileExtension = dialog.GetFileExtension();
               // The IFC name keeps the chosen base name with the extension the dialog reports,
               // e.g. "C:\out\Tower.rvz" with "ifc" gives "Tower.ifc"; only the file name is
               // returned, not the folder.
               outputIFCFileName = Path.GetFileName(Path.ChangeExtension(outputRVZPath, FileExtension));
               bSelected = true;
            }
         }

         // If we are here, we've updated the options, or there's been an error.
         if ((dialog.Result == IFCExportResult.ExportButton) || (dialog.Result == IFCExportResult.Error))
         {
            if (IFCCommandOverrideApplication.PotentiallyUpdatedConfigurations)
            {
               configMap = dialog.GetModifiedConfigurations();
               configMap.UpdateSavedConfigurations();
            }

            // Note that even if there was an error during export, the user may have changed configurations, and we
            // set this to the last one changed in either case.
            m_mruConfiguration = dialog.GetSelectedConfiguration().Name;
         }

         return bSelected;
      }

      /// <summary>
      /// Writes an IFC file using Export.
      /// </summary>
      /// <param name="outputDir"> Directory where IFC will be written.</param>
      /// <param name="ifcFileName"> File name of IFC.</param>
      /// <param name="exportOptions">Options to use for IFC export.</param>
      /// <param name="document">The current Document.</param>
      public static void writeIFC(string outputDir, string ifcFileName, IFCExportOptions exportOptions, ref Document document)
      {

         // The export is run inside a transaction that is rolled back at the end
         // to avoid actually modifying the document.

         Transaction restTransaction = new Transaction(document, "Export IFC");
         restTransaction.Start();
         FailureHandlingOptions failOpt = restTransaction.GetFailureHandlingOptions();
         // Failures raised during export are kept after rollback rather than cleared, so they are
         // not discarded along with the undone changes.
         failOpt.SetClearAfterRollback(false);
         restTransaction.SetFailureHandlingOptions(failOpt);

         // Export runs inside the open transaction so that any changes it makes to the document
         // are undone by the RollBack below; the result is checked only after rollback, so a
         // failed export never leaves the transaction open.
         bool resultingBool = document.Export(outputDir, ifcFileName, exportOptions);
         restTransaction.RollBack();

         if (!resultingBool)
            throw new Exception("The IFC export process failed.");
      }
   }
}
