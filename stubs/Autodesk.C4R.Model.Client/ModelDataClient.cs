// Stand-in for the cloud model service client: the model data client.
using System;
using Autodesk.Http;
using Microsoft.Extensions.Options;

namespace Autodesk.C4R.Model.Client
{
    public class ModelDataClient : RestServiceClient, IModelDataClient
    {
        public ModelDataClient(IOptions<ModelOptions> options, IServiceProvider services)
            : base(options.Value, services)
        {
        }
    }
}
