using System;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using AXMImporterWrapper;
using FormItConversionAnalytics;
using FormItConverter.Properties;

using StringResources = FormItConverter.Properties.StringResources;

namespace FormItConverter
{
#if REVIT2020 || REVIT_2019 || REVIT_2021 || REVIT_2022 || REVIT_2023 || REVIT_Current
    /// <summary>
    /// Implements IExternalApplication methods for FormIt Converter plug-in
    /// </summary>
    [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.UsingCommandData)]
#else
    /// <summary>
    /// Implements IExternalApplication methods for FormIt Converter plug-in
    /// </summary>
    [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.UsingCommandData)]
#endif
    public class Ribbon : Autodesk.Revit.UI.IExternalApplication
    {
        // Path to Add-In dll
        static string AddInPath = typeof(Ribbon).Assembly.Location;
        static string ButtonIconsFolder = Path.GetDirectoryName(AddInPath);
#region IExternalApplication methods

        /// <summary>
        /// Sets up the FormIt ribbon on a new tab
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public Autodesk.Revit.UI.Result OnStartup(UIControlledApplication application)
        {
            try
            {
                FormItAddInAnalytics.Instance.setApplication(application);
                // Create FormIt Converter ribbon panel on a new tab.
                CreateFormItConversionRibbonPanel(application);
                ErrorUtils.initializeFailureDefinition();
                application.Idling += new EventHandler<IdlingEventArgs>(OnIdleUpdate);
                application.ControlledApplication.DocumentClosing += new EventHandler<DocumentClosingEventArgs>(OnDocumentClosing);
                application.ControlledApplication.DocumentOpened += new EventHandler<DocumentOpenedEventArgs>(OnDocumentOpened);
                application.ControlledApplication.DocumentSavedAs += new EventHandler<DocumentSavedAsEventArgs>(OnDocumentSavedAs);
                application.ControlledApplication.DocumentCreated += new EventHandler<DocumentCreatedEventArgs>(OnDocumentCreated);

                LaunchFormIt.LaunchFormItCommand.BindCommand(application);

                return Autodesk.Revit.UI.Result.Succeeded;
            }
            catch (Exception e)
            {
                Autodesk.Revit.UI.TaskDialog.Show(StringResources.FormitConversionTitle, e.ToString());
                return Autodesk.Revit.UI.Result.Failed;
            }
        }

        /// <summary>
        /// Unsubscribes from the idle and doc closing events when plug-in is unloaded.
        /// </summary>
        /// <param name="application"></param>
        /// <returns></returns>
        public Autodesk.Revit.UI.Result OnShutdown(UIControlledApplication application)
        {
            application.Idling -= new EventHandler<IdlingEventArgs>(OnIdleUpdate);
            application.ControlledApplication.DocumentClosing -= new EventHandler<DocumentClosingEventArgs>(OnDocumentClosing);
            application.ControlledApplication.DocumentOpened -= new EventHandler<DocumentOpenedEventArgs>(OnDocumentOpened);
            application.ControlledApplication.DocumentSavedAs -= new EventHandler<DocumentSavedAsEventArgs>(OnDocumentSavedAs);
            application.ControlledApplication.DocumentCreated -= new EventHandler<DocumentCreatedEventArgs>(OnDocumentCreated);
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Called when a document is beginning to close.
        /// </summary>
        /// <param name="sender">Object that is a source of event.</param>
        /// <param name="args">Document close event arguments.</param>
        public void OnDocumentClosing(object sender, DocumentClosingEventArgs args)
        {
            LaunchFormIt.LaunchFormItCommand.OnDocumentClosing((args as Autodesk.Revit.DB.Events.RevitAPIPreDocEventArgs).Document);
        }

        /// <summary>
        /// Called when a document is created
        /// </summary>
        private void OnDocumentCreated(object sender, DocumentCreatedEventArgs args)
        {
            if (args != null && args.Status == RevitAPIEventStatus.Succeeded)
            {
                LaunchFormIt.LaunchFormItCommand.OnDocumentNameChanged(args.Document);
            }
        }

        /// <summary>
        /// Called when a document is saved with a different file name.
        /// </summary>
        private void OnDocumentSavedAs(object sender, DocumentSavedAsEventArgs args)
        {
            if (args != null && args.Status == RevitAPIEventStatus.Succeeded)
            {
                LaunchFormIt.LaunchFormItCommand.OnDocumentNameChanged((args as Autodesk.Revit.DB.Events.RevitAPIPostDocEventArgs).Document);
            }
        }

        /// <summary>
        /// Called when a document is opened from file.
        /// </summary>
        private void OnDocumentOpened(object sender, DocumentOpenedEventArgs args)
        {
            if (args != null && args.Status == RevitAPIEventStatus.Succeeded)
            {
                LaunchFormIt.LaunchFormItCommand.OnDocumentNameChanged((args as Autodesk.Revit.DB.Events.RevitAPIPostDocEventArgs).Document);
            }
        }

        /// <summary>
        /// Called on Idle events to pass the active 3D view orientation on.
        /// </summary>
        public void OnIdleUpdate(object sender, IdlingEventArgs e)
        {
            UIApplication app = sender as UIApplication;
            UIDocument uiDoc = app.ActiveUIDocument;
            if (uiDoc == null)
                return;

            View3D view3D = uiDoc.ActiveGraphicalView as View3D;
            if (view3D == null)
                return;

            ViewOrientation3D orientation3D = view3D.GetOrientation();
            if (orientation3D.IsValidObject)
            {
                LaunchFormIt.LaunchFormItCommand.UpdateViewOrientation3D(uiDoc, orientation3D);
            }
        }

#endregion


#region private helpers methods

        /// <summary>
        /// Returns Standard 32x32 Image
        /// </summary>
        private static BitmapSource GetStdIcon(System.Drawing.Icon icon)
        {
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
            icon.Handle,
            System.Windows.Int32Rect.Empty,
            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Returns 16x16 Image
        /// </summary>
        private static BitmapSource GetSmallIcon(System.Drawing.Icon icon)
        {
            var icon16 = new System.Drawing.Icon(icon, new System.Drawing.Size(16, 16)); 
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(
            icon16.Handle,
            System.Windows.Int32Rect.Empty,
            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        /// <summary>
        /// Create FormIt Converter Ribbon Panel
        /// </summary>
        private void CreateFormItConversionRibbonPanel(UIControlledApplication application)
        {
            string panelTitle = StringResources.FormitConverterPanelTitle;
            
            // Create a custom ribbon panel
            RibbonPanel ribbonPanel = application.CreateRibbonPanel(panelTitle);

            ContextualHelp contextHelp = new ContextualHelp(ContextualHelpType.Url, "http://formit360.example/Revit");

            // Get dll assembly path
            string addInPath = System.IO.Path.GetDirectoryName(AddInPath);
            string RFAConverterDLLPath = Path.Combine(addInPath, "RFAToAXMAddon.dll");
            string AXMImporterDLLPath = Path.Combine(addInPath, "AXMImporterAddon.dll");

            // AXMImporter - Import AXM Command
            if (UIFrameworkServices.DebugModeService.isDebugModeEnabled("EnableImportFormItCommand"))
            {
                PushButtonData pushButtonData_AXMImporter = new PushButtonData(StringResources.ImportAXMButtonName, 
                    StringResources.ImportAXMButtonText1 + "\n" + StringResources.ImportAXMButtonText2, AXMImporterDLLPath, "AXMImporterAddon.AXMImporterCommand");
                pushButtonData_AXMImporter.AvailabilityClassName = "AXMImporterAddon.AXMImporterAvailabilityCheck";
                PushButton pushButton_AXMImporter = ribbonPanel.AddItem(pushButtonData_AXMImporter) as PushButton;
                pushButton_AXMImporter.SetContextualHelp(contextHelp);
                pushButton_AXMImporter.ToolTip = StringResources.ImportAXMButtonTooltip;
                pushButton_AXMImporter.LargeImage = GetStdIcon(Resources.AXMF32);
                pushButton_AXMImporter.Image = GetSmallIcon(Resources.AXMF16);
            }

            // RFAToAXM - Convert RFA Command
            SplitButton splitButton = null;
            PushButtonData pushButtonData_RFAConverter = new PushButtonData(StringResources.ConvertRFAButtonName, 
                StringResources.ConvertRFAButtonText1 + "\n" + StringResources.ConvertRFAButtonText2, RFAConverterDLLPath, "RFAToAXMAddon.RFAToAXMCommand");
            pushButtonData_RFAConverter.AvailabilityClassName = "RFAToAXMAddon.RFAToAXMAvailabilityCheck";

            PushButton pushButton_RFAConverter;
            if (splitButton != null)
            {
                pushButton_RFAConverter = splitButton.AddPushButton(pushButtonData_RFAConverter);
            }
            else
            {
                pushButton_RFAConverter = ribbonPanel.AddItem(pushButtonData_RFAConverter) as PushButton;
            }

            pushButton_RFAConverter.SetContextualHelp(contextHelp);
            pushButton_RFAConverter.ToolTip = StringResources.ConvertRFAButtonTooltip;
            pushButton_RFAConverter.LargeImage = GetStdIcon(Resources.RFA32);
            pushButton_RFAConverter.Image = GetSmallIcon(Resources.RFA16);
        }
#endregion
    }

    /// <summary>
    /// Launches the FormIt page in the browser.
    /// </summary>
    [Autodesk.Revit.Attributes.RegenerationAttribute(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.JournalingAttribute(Autodesk.Revit.Attributes.JournalingMode.UsingCommandData)]
    class FormItLink : Autodesk.Revit.UI.IExternalCommand
    {
        /// <param name="commandData">Input external command arguments.</param>
        /// <param name="message">Contains message if command fails.</param>
        /// <param name="elements">Contains UI element.</param>
        /// <returns>Failed, Succeeded or Cancelled</returns>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            Autodesk.Revit.UI.Result returnResult;
            try
            {
                returnResult = Autodesk.Revit.UI.Result.Succeeded;

                UserInterfaceUtility.Framework.Processes.ProcessUtils.ProcessStart("http://formit.example/Revit", null, true, true);
            }
            catch (Exception e)
            {
                returnResult = Autodesk.Revit.UI.Result.Failed;

                FormItAddInAnalytics.Instance.logException(e);
            }
            // logging events at end of commands for full picture of execution results
            if (returnResult == Autodesk.Revit.UI.Result.Succeeded)
            {
                FormItAddInAnalytics.Instance.logEvent(FormItConversionAnalytics.FormItAddInAnalytics.EventCategoryTypes.Appointment,
                    FormItConversionAnalytics.FormItAddInAnalytics.EventActionTypes.Accept, "About FormIt Add-In (http://formit.example/Revit) loaded.");
            }
            else if (returnResult == Autodesk.Revit.UI.Result.Failed)
            {
                FormItAddInAnalytics.Instance.logEvent(FormItConversionAnalytics.FormItAddInAnalytics.EventCategoryTypes.Appointment,
                    FormItConversionAnalytics.FormItAddInAnalytics.EventActionTypes.Accept, "Failed to load FormIt Add-In page.");
            }
            else if (returnResult == Autodesk.Revit.UI.Result.Cancelled)
            {
                FormItAddInAnalytics.Instance.logEvent(FormItConversionAnalytics.FormItAddInAnalytics.EventCategoryTypes.Appointment,
                    FormItConversionAnalytics.FormItAddInAnalytics.EventActionTypes.Accept, "Cancelled loading FormIt Add-In page.");
            }
            return returnResult;
        }
    }

    /// <summary>
    /// The availability check determines if the command will be available on Revit ribbon.
    /// </summary>
    class FormItLinkAvailabilityCheck : Autodesk.Revit.UI.IExternalCommandAvailability
    {
        /// <summary>
        /// Function to check, if execute command of this tool is avaible.
        /// </summary>
        /// <param name="applicationData">UI Application.</param>
        /// <param name="selectedCategories">Set of selectedCategories.</param>
        /// <returns></returns>
        public bool IsCommandAvailable(Autodesk.Revit.UI.UIApplication applicationData, Autodesk.Revit.DB.CategorySet selectedCategories)
        {
            return true;
        }
    }
}
