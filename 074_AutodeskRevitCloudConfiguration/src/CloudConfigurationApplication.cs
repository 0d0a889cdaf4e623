using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Microsoft.Extensions.DependencyInjection;

namespace Autodesk.Revit.CloudConfiguration
{
    /// <summary>
    /// An implementation that extends the Revit API. 
    /// It’s recommended that you put your CloudConfigurationApplication implementation in 
    /// its own separate library, which will then be imported at Revit startup.
    /// This implementation provides the RevitCloudConfiguration which will be used all 
    /// around Revit to provide the region/service specific URLs for the cloud endpoints that
    /// provide cloud based services.
    /// </summary>
    public class CloudConfigurationApplication : IExternalDBApplication
    {
        /// <summary>
        /// This method will be called by Revit before the user interface services of the application become available.
        /// </summary>
        /// <param name="application">A handle to the application being started.</param>
        /// <returns>if the application completes this method successfully, 
        /// it should return Result::Succeeded; 
        /// Any other return value will cause Revit to stop loading the application DLL 
        /// and any other external DLLs it has already loaded, and give no re - attempt to load them.</returns>
        public ExternalDBApplicationResult OnStartup(ControlledApplication application)
        {
            // Services are registered later, when the host raises this event; startup itself only
            // subscribes, so it always reports success.
            application.ExtendedApiToConfigure += ConfigureExtendedApi;
            return ExternalDBApplicationResult.Succeeded;
        }

        /// <summary>
        /// This method will be called by Revit before the application exits. 
        /// </summary>
        /// <param name="application">A handle to the application being closed.</param>
        /// <returns>if the application completes this method successfully, it should return Result::Succeeded; 
        /// Any other value will be treated as an “Application failed to shutdown properly” condition.</returns>
        public ExternalDBApplicationResult OnShutdown(ControlledApplication application)
        {
            return ExternalDBApplicationResult.Succeeded;
        }

        /// <summary>
        /// Both registrations are singletons, so the provider and logger share one instance each
        /// for the whole session. The provider's constructor takes ILogger, so it receives this
        /// same JournalLogger, which RecordAdpInfo relies on when it casts the logger back.
        /// </summary>
        void ConfigureExtendedApi(object sender, ExtendedApiToConfigureEventArgs args)
        {
            // Registered as the client library's ILogger so that download messages, including
            // failures, reach the journal.
            args.Services.AddSingleton<Autodesk.Revit.Config.Client.ILogger, JournalLogger>();
            args.Services.AddSingleton<ICloudConfigurationProvider, CloudConfigurationProvider>();
        }
    }
}
