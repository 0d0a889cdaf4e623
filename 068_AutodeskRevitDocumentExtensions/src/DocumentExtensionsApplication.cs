/*
 * Hooks into the host's extended-API configuration so that, when the host raises
 * ExtendedApiToConfigure, three singletons are registered: the document eventing service, the
 * per-model data accessor it depends on, and a lookup of eventing-provider factories keyed by
 * model type.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DocumentExtensions.Eventing;
using Microsoft.Extensions.DependencyInjection;


namespace Autodesk.Revit.DocumentExtensions
{
  internal class DocumentExtensionsApplication : IExternalDBApplication
  {
    public ExternalDBApplicationResult OnStartup(ControlledApplication application)
    {
      application.ExtendedApiToConfigure += ConfigureExtendedApi;
      return ExternalDBApplicationResult.Succeeded;
    }

    public ExternalDBApplicationResult OnShutdown(ControlledApplication application)
    {
      return ExternalDBApplicationResult.Succeeded;
    }

    /// <summary>
    /// The eventing service's constructor takes the other two registrations as parameters, so all
    /// three must be registered together here.
    /// </summary>
    private void ConfigureExtendedApi(object sender, ExtendedApiToConfigureEventArgs args)
    {
      args.Services.AddSingleton<IDocumentEventingService, DocumentEventingService>();
      args.Services.AddSingleton<IExtendedDocumentDataAccessor, ExtendedDocumentDataAccessor>();

      args.Services.AddSingleton<IServiceDictionary<ModelType, IDocumentEventingProvidersFactory>, ServiceDictionary<ModelType, IDocumentEventingProvidersFactory>>();
    }
  }
}
