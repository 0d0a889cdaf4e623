using Microsoft.Extensions.Logging;
using Autodesk.Revit.CloudConfiguration;
using Autodesk.C4R.Model.Client;
using Autodesk.Revit.CloudWorksharing.Clients.Shared;

namespace Autodesk.Revit.CloudWorksharing.Clients.Model
{
    /// <summary>
    /// Class that knows how to instatiate a model data client
    /// </summary>
    public class ModelDataClientProvider : ModelClientProvider<IModelDataClient>
    {
        /// <summary>
        /// Kept here because the base class field is private and ServiceName needs it.
        /// </summary>
        private readonly ICloudConfigurationProvider _cloudConfigurationProvider;

        /// <summary>
        /// Class Constructor
        /// </summary>
        public ModelDataClientProvider(ILogger logger, ICloudConfigurationProvider cloudConfigurationProvider, Autodesk.Revit.CloudWorksharing.Shared.IModelAccessRetrier modelAccessRetrier, Autodesk.Revit.CloudWorksharing.Shared.IProductInfoProvider productInfoProvider)
            : base(logger, cloudConfigurationProvider, modelAccessRetrier, productInfoProvider)
        {
            // Set after the base constructor runs, which is fine because ServiceName is only read
            // later in GetHostUri.
            _cloudConfigurationProvider = cloudConfigurationProvider;
        }

        /// <summary>
        /// The name of this Model client's service
        /// </summary>
        protected override string ServiceName => _cloudConfigurationProvider.ModelServiceName;
    }
}
