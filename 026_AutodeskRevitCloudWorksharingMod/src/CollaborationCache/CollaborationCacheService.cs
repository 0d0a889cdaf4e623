/*
 * Builds local .rvt files from a cloud central model by passing each request to a
 * DataStorageToolClient that the constructor creates from the injected product, configuration, PAC
 * cache, logger and model-data client dependencies. The three public overloads differ only in how
 * they pick a version: none, a version URN, or a timeline version number. Each overload fills the
 * unused selector with an empty string or -1. Every call reads the current user name and SSO user
 * id from the user info provider and wraps the region in a cloud-model location.
 */
using System;

using Autodesk.Revit.CloudConfiguration;
using Autodesk.Revit.CloudWorksharing.ModelData.CollaborationCache;
using Autodesk.Revit.CloudWorksharing.ModelData.PacCache;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using DataStorageClient;
using Microsoft.Extensions.Logging;

namespace Autodesk.Revit.CloudWorksharing.ModelData.CollaborationCache
{
    public class CollaborationCacheService : ICollaborationCacheService
    {
        /// <summary>
        /// Queried on every create call; the user name and SSO id are never stored in this class.
        /// </summary>
        private readonly IUserInfoProvider _userInfoProvider;
        /// <summary>
        /// Created in the constructor and owned by this service; callers never see it, so all
        /// requests go through the overloads below.
        /// </summary>
        private readonly DataStorageToolClient _dataStorageToolClient;

        /// <summary>
        /// Only the user info provider is kept; the other five dependencies are handed straight to
        /// the storage tool client.
        /// </summary>
        public CollaborationCacheService(IUserInfoProvider userInfoProvider, IProductInfoProvider productInfoProvider, ICloudConfigurationProvider cloudConfigurationProvider, IPacCacheService pacCacheService, ILogger logger, ICloudWorksharingClientProvider<Autodesk.C4R.Model.Client.IModelDataClient> modelDataClientProvider)
        {
            _userInfoProvider = userInfoProvider;
            _dataStorageToolClient = new DataStorageToolClient(productInfoProvider, cloudConfigurationProvider, pacCacheService, logger, modelDataClientProvider);
        }
        /// <summary>
        /// Passes an empty version URN and -1 as the timeline version, so this overload sets
        /// neither version selector. The GUIDs are sent in the default Guid.ToString form,
        /// lower-case hex with hyphens.
        /// </summary>
        public void CreateRvtFileFromCentralModel(string strDestinationPath, string region, Guid projectGuid, Guid modelGuid, bool bAsLocal, bool bOverwrite)
        {
            _dataStorageToolClient.CreateRvtFileFromCentralModel(projectGuid.ToString(),
                                                                 modelGuid.ToString(),
                                                                 GetModelLocation(region),
                                                                 strDestinationPath,
                                                                 _userInfoProvider.GetUserName(),
                                                                 _userInfoProvider.GetSsoUserId(),
                                                                 string.Empty,
                                                                 bAsLocal,
                                                                 bOverwrite,
                                                                 string.Empty, -1);
        }
        /// <summary>
        /// Same call as the first overload, except that the version URN is forwarded and the
        /// timeline version stays -1.
        /// </summary>
        public void CreateRvtFileFromCentralModel(string strDestinationPath, string region, Guid projectGuid, Guid modelGuid, string versionUrn, bool bAsLocal, bool bOverwrite)
        {
            _dataStorageToolClient.CreateRvtFileFromCentralModel(projectGuid.ToString(),
                                                                 modelGuid.ToString(),
                                                                 GetModelLocation(region),
                                                                 strDestinationPath,
                                                                 _userInfoProvider.GetUserName(),
                                                                 _userInfoProvider.GetSsoUserId(),
                                                                 string.Empty,
                                                                 bAsLocal,
                                                                 bOverwrite,
                                                                 versionUrn, -1);
        }
        /// <summary>
        /// Forwards timelineVersion while the version URN stays empty; the two bool flags pass
        /// through unchanged.
        /// </summary>
        public void CreateRvtFileFromCentralModel(string strDestinationPath, string region, Guid projectGuid, Guid modelGuid, int timelineVersion, bool bAsLocal, bool bOverwrite)
        {
            _dataStorageToolClient.CreateRvtFileFromCentralModel(projectGuid.ToString(),
                                                                 modelGuid.ToString(),
                                                                 GetModelLocation(region),
                                                                 strDestinationPath,
                                                                 _userInfoProvider.GetUserName(),
                                                                 _userInfoProvider.GetSsoUserId(),
                                                                 string.Empty,
                                                                 bAsLocal,
                                                                 bOverwrite,
                                                                 string.Empty, timelineVersion);
        }

        /// <summary>
        /// Only the region is filled in; the two leading string fields are left empty and the
        /// location type is fixed to CloudModel.
        /// </summary>
        private static ModelLocation GetModelLocation(string region)
        {
            return new ModelLocation(string.Empty, string.Empty, ModelLocationType.CloudModel, region);
        }
    }
}
