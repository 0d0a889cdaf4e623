using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.UI;
using Autodesk.DesktopConnector.API;

namespace SiteLinker
{
    /// <summary>
    /// Server plugged into Revit's built-in site insert external service. The identity methods
    /// below (name, id, vendor, service) are what the service uses to recognise it.
    /// </summary>
    class SiteServer : ISiteInsertServer
    {

        /// <summary>
        /// Insert a new site data.
        /// </summary>
        /// <param name="data">The data needed in order to insert.</param>
        /// <returns>True if insert is successful, otherwise return false.</returns>
        public bool Insert(SiteInsertServiceData data)
        {
            // Every failure path ends in a false return, so no exception ever leaves Insert to the
            // calling service.
            try
            {
                // Init has to run first. The catch blocks call GetInstance and rely on the
                // application and API-mode flag set here, for example to decide how errors are
                // reported.
                ErrorHandlingUtils.Init(data.Document.Application, data.IsRevitInAPIMode);
                SiteInsertOptions opts = SiteInsertOptions.CreateFrom(data);
                SiteImportFile siFile = new SiteImportFile(opts);
                // On cancellation the user-abort exception is thrown out of this call and is not
                // treated as an error, so no dialog is shown.
                siFile.CreateLinkDocument();
                return true;
            }
            catch (AbortSiteLinkException)
            {
                //Creation is cancelled by user...
                return false;
            }
            catch (Autodesk.DesktopConnector.API.ApiException ae)
            {
                //Show Error TaskDialog and then return false.
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.DCError, ae.Message);
                return false;
            }
            catch (DesktopConnectorRootException drx)
            {
                //Show Error TaskDialog and then return false.
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.DCError, drx.Message);
                return false;
            }
            catch (System.Exception ex)
            {
                // Show Error TaskDialog and then return false.
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.Unknown, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Update the data of an existing linked site.
        /// </summary>
        /// <param name="data">The data needed in order to update site topography.</param>
        /// <returns>True if update is successful, otherwise return false.</returns>
        public bool UpdateSiteData(SiteInsertServiceData data)
        {
            try
            {
                // Same order as in Insert: error handling is set up before the options are built,
                // so failures while reading data still get reported.
                ErrorHandlingUtils.Init(data.Document.Application, data.IsRevitInAPIMode);
                SiteInsertOptions opts = SiteInsertOptions.CreateFrom(data);
                SiteImportFile siFile = new SiteImportFile(opts);
                siFile.UpdateTopographyLinkData();
                return true;
            }
            catch (AbortSiteLinkException)
            {
                //Creation is cancelled by user...
                return false;
            }
            catch (Autodesk.DesktopConnector.API.ApiException ae)
            {
                //Show Error TaskDialog and then return false.
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.DCError, ae.Message);
                return false;
            }
            catch (System.Exception ex)
            {
                // Show Error TaskDialog and then return false.
                ErrorHandlingUtils.GetInstance().ShowLinkError(ErrorType.Unknown, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The detailed description of this import/link server.
        /// </summary>
        /// <returns>The description of this import/link server.</returns>
        public string GetDescription()
        {
            return SiteLinkerResources.ServerDescription;
        }

        /// <summary>
        /// The name of this import/link server.
        /// </summary>
        /// <returns>the name of this import/link server.</returns>
        public string GetName()
        {
            return SiteLinkerResources.ServerName;
        }

        /// <summary>
        /// The Guid of this import/link server.
        /// </summary>
        /// <returns>The Guid of the server.</returns>
        public System.Guid GetServerId()
        {
            // Fixed id that identifies this server to the service. Changing it makes the service
            // see a different server.
            return new System.Guid("C6C190C2-458E-48EA-BA79-722F26A87B45");
        }

        /// <summary>
        /// The Id of the external service this server works for.
        /// </summary>
        /// <returns>The Id of the service.</returns>
        public ExternalServiceId GetServiceId()
        {
            return ExternalServices.BuiltInExternalServices.SiteInsertService;
        }

        /// <summary>
        /// The vendor Id of the server.  Vendor Ids are unique identifiers
        /// that are assigned to each vendor.
        /// </summary>
        /// <returns>The vendor Id of the server.</returns>
        public string GetVendorId()
        {
            return "JALRANIX";
        }

        /// <summary>
        /// Show a dialog to let user decide whether to update existing site topography link.
        /// </summary>
        /// <returns>True when OK is clicked in dialog, otherwise returns false.</returns>
        public bool ShowLinkTopoAccuracyUpgradeTaskDlg()
        {
            string taskDialogInfo = SiteLinkerResources.LinkTopographyAccuracy;
            string taskDialogDoNotShowChecBoxID = "TaskDialog_LinkTopographyAccuracy_Upgrade";
            TaskDialog taskDialog = new TaskDialog(taskDialogInfo);
            // This id is also the key under which the do-not-show-again choice is kept, so it must
            // match the id passed to EnableDoNotShowAgain.
            taskDialog.Id = taskDialogDoNotShowChecBoxID; // set an id for do-not-show-me-again check box
            taskDialog.TitleAutoPrefix = false;
            taskDialog.MainInstruction = SiteLinkerResources.LinkTopographyAccuracyInstruction;
            taskDialog.CommonButtons = TaskDialogCommonButtons.Ok | TaskDialogCommonButtons.Cancel;
            taskDialog.DefaultButton = TaskDialogResult.Ok;
            taskDialog.EnableDoNotShowAgain(taskDialogDoNotShowChecBoxID, true, SiteLinkerResources.LinkTopographyAccuracyDoNotShowMeChkBoxTxt);
            taskDialog.AllowCancellation = true;
            taskDialog.FooterText = "<a href=" + "\"" + "#" + "\"" + ">" + SiteLinkerResources.LinkTopographyAccuracyTaskDialogHelpText + "</a>";

            // Cancel, or closing the dialog (cancellation is allowed), gives false.
            if (taskDialog.Show() == TaskDialogResult.Ok)
            {
                return true;
            }
            return false;
        }
    } // SiteServer
} // SiteLinker
