/*
 * Fetches the data resources that a cloud model holds at a given timeline version, plus a token
 * for reading them. A client is picked by region and sent one read request. Any unsuccessful
 * status except 304 Not Modified is logged and rethrown. Otherwise the response becomes an access
 * token and a flat list of tuples, each holding a resource's identity and revision, its size, and
 * the episode GUID of the group it came from.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.C4R.Model.Client;
using Autodesk.C4R.Model.Client.DataContracts.ModelData;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService
{
    using ModelDataResourcePair = Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid>;

    public class ModelDataClient
    {
        private readonly ILogger _logger;
        private readonly ICloudWorksharingClientProvider<IModelDataClient> _modelDataClientProvider;

        public ModelDataClient(ILogger logger, ICloudWorksharingClientProvider<IModelDataClient> modelDataClientProvider)
        {
            _logger = logger;
            _modelDataClientProvider = modelDataClientProvider;
        }

        /// <summary>
        /// Returns the flattened resource list paired with the access token built from the same
        /// response; a 304 reply is handled like a success here.
        /// </summary>
        public async Task<Tuple<List<Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid>>, ModelDataAccessToken>> BeginReadDataAtTimelineVersion(
            string region,
            Guid projectGuid,
            Guid modelGuid,
            int targetVersion)
        {
            List<ModelDataResourcePair> resourcePairList = new();

            IModelDataClient client = _modelDataClientProvider.GetClient(region);
            ReadDataResponse? response = null;
            var dataRequest = new ReadDataRequest()
            {
                TargetVersion = targetVersion,
                ModelGuid = modelGuid,
                ProjectGuid = projectGuid,
            };
            try
            {
                response = await client.ReadDataAtTimelineVersionAsync(dataRequest).ConfigureAwait(false);

                // 304 Not Modified is let through, so the code below still reads the token and
                // resources from that response.
                if (!response.IsSuccessStatusCode && (response.StatusCode != HttpStatusCode.NotModified))
                {
                    throw new Exception($"Unhandled unsuccessful response: {response.StatusCode}, {response.Code}, {response.Message}");
                }
            }
            catch (Exception e)
            {
                // Only the message is logged; the bare throw rethrows the original exception with
                // its stack trace intact.
                _logger.LogError("ModelDataClient:BeginReadDataAtTimelineVersion error - " + e.Message);
                throw;
            }

            var dataAccessToken = new ModelDataAccessToken(
                       new GUIDValue(response.DataAccessToken.AccessGuid),
                       new EpisodeGuid(new GUIDValue(response.DataAccessToken.ModelCreationEpisode)) );

            var dataResources = response.DataResources;

            // Each dictionary value is a group of resources that shares a timeline version and
            // episode GUID; the groups' keys are ignored, and output order follows the
            // dictionary's enumeration.
            dataResources.Values.ToList().ForEach(dataResourcesList =>
            {
                foreach (var dataResourcePair in dataResourcesList.Resources)
                {
                    // Timeline version and episode GUID come from the enclosing group, not from
                    // the individual resource.
                    resourcePairList.Add(new Tuple<ModelDataResourceInfo, ModelDataResourceMetadata, Guid>(
                        new ModelDataResourceInfo(new ModelDataResourceId(dataResourcePair.Type, dataResourcePair.Number), dataResourcePair.Revision)
                        { ResourceFileName = dataResourcePair.FileName, TimelineVersion = dataResourcesList.TimelineVersion },
                        new ModelDataResourceMetadata(dataResourcePair.Size),
                        dataResourcesList.EpisodeGuid
                    ));
                }
            });

            return new Tuple<List<ModelDataResourcePair>, ModelDataAccessToken>(resourcePairList, dataAccessToken);
        }
    }
}
