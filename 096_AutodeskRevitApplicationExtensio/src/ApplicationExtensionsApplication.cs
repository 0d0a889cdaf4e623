/*
 * Registers InternalMessageCenter as a singleton Revit extended-API service, starts its delivery
 * loop once the application is initialized, and stops it at shutdown. Registration must happen in
 * the configure event before the initialized handler and OnShutdown resolve the service, so that
 * all three reach the same instance.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.Revit.ApplicationExtensions
{
	internal class ApplicationExtensionsApplication : IExternalDBApplication
    {
		public Autodesk.Revit.DB.ExternalDBApplicationResult OnStartup(Autodesk.Revit.ApplicationServices.ControlledApplication application)
        {
			application.ExtendedApiToConfigure += ConfigureExtendedApi;
			application.ApplicationInitialized += HandleApplicationInitialized;

			return Autodesk.Revit.DB.ExternalDBApplicationResult.Succeeded;
        }

		public Autodesk.Revit.DB.ExternalDBApplicationResult OnShutdown(Autodesk.Revit.ApplicationServices.ControlledApplication application)
		{
			var messageCenter = application.GetExtendedApiService<IInternalMessageCenter>() as InternalMessageCenter;
			messageCenter.Stop();
			
			return Autodesk.Revit.DB.ExternalDBApplicationResult.Succeeded;
		}

		private void ConfigureExtendedApi(object sender, ExtendedApiToConfigureEventArgs args)
		{
			// A singleton gives Start, every poster and subscriber, and Stop one shared queue and
			// listener table.
			args.Services.AddSingleton<IInternalMessageCenter, InternalMessageCenter>();
		}

		private void HandleApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
		{
			// The event's sender is used as the Application to resolve the singleton registered
			// above.
			var messageCenter = (sender as Application).GetExtendedApiService<IInternalMessageCenter>() as InternalMessageCenter;
			messageCenter.Start();
		}
	}
}
