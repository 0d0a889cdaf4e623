/*
 * Hooks cloud worksharing eventing into Revit startup in two stages. While the extended API is
 * being configured, it registers one PubNub proxy as a singleton service. Once the application has
 * initialized, it builds a CloudDocumentEventingProvidersFactory from those services and registers
 * it as the eventing factory for cloud models. The registration has to come first, because the
 * factory's constructor takes an IPubNubProxy.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing;
using Autodesk.Revit.CloudWorksharing.DocumentExtensions.Eventing.PubNub;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DocumentExtensions;
using Autodesk.Revit.DocumentExtensions.Eventing;
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.Revit.CloudWorksharing.DocumentExtensions
{
    public class CloudWorksharingDocumentExtensionsApplication : IExternalDBApplication
    {
        public ExternalDBApplicationResult OnStartup(Autodesk.Revit.ApplicationServices.ControlledApplication application)
        {
            application.ExtendedApiToConfigure += ConfigureExtendedApi;
            application.ApplicationInitialized += HandleApplicationIntialized;
            return ExternalDBApplicationResult.Succeeded;
        }

        public ExternalDBApplicationResult OnShutdown(Autodesk.Revit.ApplicationServices.ControlledApplication application)
        {
            return ExternalDBApplicationResult.Succeeded;
        }

        private void ConfigureExtendedApi(object? sender, ExtendedApiToConfigureEventArgs args)
        {
            args.Services.AddSingleton<IPubNubProxy, PubNubProxy>();
        }

        private void HandleApplicationIntialized(object? sender, ApplicationInitializedEventArgs args)
        {
            // The sender must be the Revit Application; because of the null-forgiving cast, any
            // other sender ends in a NullReferenceException.
            var provider = (sender as Application)!.CreateInstanceWithExtendedApiServices<CloudDocumentEventingProvidersFactory>();
            (sender as Application)!.GetExtendedApiService<IServiceDictionary<ModelType, IDocumentEventingProvidersFactory>>().Add(ModelType.Cloud, provider);
        }
    }
}
