using System.Collections.Generic;
using Autodesk.ProcessPower.ProjectManagerUI;
using PnIDModeler.Models;
using PnIDModeler.ViewModels;
using PnIDModeler.Web;

namespace PnIDModeler
{
    /// <summary>
    /// The modeler's client side as the host add-in sees it: the host behind IHostApp, the pane's
    /// wizard view model, the open-project dialog's view model and the part-type mapping in use.
    /// </summary>
    public static class ClientApp
    {
        /// <summary>
        /// The host application; null until Initialize runs.
        /// </summary>
        public static IHostApp HostApp { get; private set; }

        /// <summary>
        /// The pane's wizard; the host creates one for each project it opens.
        /// </summary>
        public static ESWViewModel ModelerViewModel { get; set; }

        /// <summary>
        /// The open-project dialog showing now, which its pages close.
        /// </summary>
        public static P360OpenProjectDialogViewModel ProjectSelectionViewModel { get; set; }

        private static PnIDRevitClassMapping s_ClassMapping;

        /// <summary>
        /// The part-type mapping in use: the out-of-the-box one until a mapping file is imported.
        /// </summary>
        public static PnIDRevitClassMapping ClassMapping
        {
            get
            {
                if (s_ClassMapping == null)
                    s_ClassMapping = PnIDRevitClassMapping.GetOutOfTheBoxClassMapping();
                return s_ClassMapping;
            }
            set { s_ClassMapping = value; }
        }

        /// <summary>
        /// Creates the host application of type T and gives the telemetry the host's application.
        /// </summary>
        public static void Initialize<T>(Autodesk.Revit.ApplicationServices.Application application) where T : IHostApp, new()
        {
            HostApp = new T();
            PnIDWaypoint.Instance.setApplication(application);
        }

        /// <summary>
        /// Refreshes the page that the pane shows now.
        /// </summary>
        public static void InvalidateView()
        {
            if (ModelerViewModel != null && ModelerViewModel.CurrentPage != null)
                ModelerViewModel.CurrentPage.InvalidateView();
        }

        /// <summary>
        /// The services of the current document's project, code to description; empty without a
        /// project or an answer.
        /// </summary>
        public static Dictionary<string, string> GetServicesList()
        {
            PnIdModelerContext context = PnIdModelerContext.getPnIdModelerContext();
            if (context == null || context.SelectedProject == null)
                return new Dictionary<string, string>();

            GetServicesListRequest request = AdWebServices.CreateGetServicesListRequest(context.SelectedProject.Region, context.SelectedProject.Id);
            GetServicesListResponse response = request.GetResponse() as GetServicesListResponse;
            return response != null ? response.ServicesList : new Dictionary<string, string>();
        }
    }
}
