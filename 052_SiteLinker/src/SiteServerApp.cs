/*
 * Registers the site linking parts when Revit starts: an updater that fires when a topography link
 * is added or changed, the failure ids, and the add-in id and application for ADP reporting.
 * Registering the site insert server waits for ApplicationInitialized. It is then added to the
 * built-in single-server site insert service and made the active server, and if that service is
 * not found an InvalidOperationException is thrown.
 */
using System;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExternalService;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.Exceptions;

namespace SiteLinker
{
    /// <summary>
    /// Create SiteInsertServer and register it to External Service
    /// </summary>
    public class SiteServerApp : IExternalDBApplication
    {
        #region Implementation of IExternalDBApplication

        public ExternalDBApplicationResult OnStartup(Autodesk.Revit.ApplicationServices.ControlledApplication application)
        {
            application.ApplicationInitialized += OnApplicationInitialized;
            var updater = new SiteWarnUpdater(application.ActiveAddInId);
            UpdaterRegistry.RegisterUpdater(updater);
            //Trigger for topography link added
            var linkFilter = new ElementClassFilter(typeof(TopographyLink));
            // Both triggers use the same class filter, so they fire only for TopographyLink
            // elements.
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), linkFilter, Element.GetChangeTypeElementAddition());
            //Trigger for topography link any modification.
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), linkFilter, Element.GetChangeTypeAny());
            ErrorMessage.RegisterFailureIds();
            ADP.ADPWorker.SetAddinId(application.ActiveAddInId);
            ADP.ADPWorker.SetControlledApplication(application);
            return ExternalDBApplicationResult.Succeeded;
        }

        /// <summary>
        /// Nothing registered in OnStartup is removed here.
        /// </summary>
        public ExternalDBApplicationResult OnShutdown(Autodesk.Revit.ApplicationServices.ControlledApplication application)
        {
            return ExternalDBApplicationResult.Succeeded;
        }

        private void OnApplicationInitialized(object sender, EventArgs eventArgs)
        {
            // register site insert server to single server service
            var sis = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.SiteInsertService) as SingleServerService;
            // The cast to SingleServerService yields null when the service is missing or of
            // another kind, and that case throws below.
            if (sis != null)
            {
                var ss = new SiteServer();
                sis.AddServer(ss);
                sis.SetActiveServer(ss.GetServerId());
            }
            else
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("Failed to get Site Insert service.");
            }

        }
        #endregion
    }
}
