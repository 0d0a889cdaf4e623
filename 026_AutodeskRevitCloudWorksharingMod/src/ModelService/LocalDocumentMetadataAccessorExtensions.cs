/*
 * Builds service request objects from the metadata of a local document. The session token
 * identifies the central model by its GUID and carries the user name, SSO id, machine name, a
 * fresh session GUID and the project GUID. Its model location is set to the document's region,
 * which DataStorageDataClientImplementation reads to pick the service endpoint.
 * GenerateModelVersion packs the latest version number, latest episode GUID and local model GUID
 * into one ModelVersion.
 */
using System;
using Autodesk.Revit.CloudWorksharing.Shared;
using Autodesk.Revit.CloudWorksharing.ModelData;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;
using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService
{
    public static class LocalDocumentMetadataAccessorExtensions
    {
        public static ServiceModelSessionToken GenerateServiceModelSessionToken(
            this ILocalDocumentMetadataAccessor localDocumentMetadataAccessor,
            IUserInfoProvider userInfoProvider,
            IProductInfoProvider productInfoProvider)
        {
            var serviceModelSessionToken = new ServiceModelSessionToken(
               new ModelIdentity(new GUIDValue(localDocumentMetadataAccessor.CentralModelGuid)),
               userInfoProvider.GetUserName(),
               userInfoProvider.GetSsoUserId(),
               String.Empty,
               Environment.MachineName,
               Guid.NewGuid().ToString("D"),
               String.Empty,
               String.Empty,
               localDocumentMetadataAccessor.ProjectGuid.ToString("D")
               );
            // The model location is marked InProject with its two string fields left empty. Only
            // the region is filled in.
            serviceModelSessionToken.ModelLocation = new ModelLocation(String.Empty, String.Empty, ModelLocationType.InProject,
                localDocumentMetadataAccessor.Region);
            serviceModelSessionToken.ModelVersionUrn = localDocumentMetadataAccessor.LatestVersionUrn;
            serviceModelSessionToken.ProductInformation = productInfoProvider.GetUserAgent();
            return serviceModelSessionToken;
        }



        public static ModelVersion GenerateModelVersion(this ILocalDocumentMetadataAccessor localDocumentMetadataAccessor)
        {
            // The version number comes from LatestVersionNumber. The history check pairs the
            // latest episode GUID with this copy's local model GUID.
            return new ModelVersion(new VersionNumber(localDocumentMetadataAccessor.LatestVersionNumber),
                            new ModelHistoryCheckInfo(
                                new EpisodeGuid(new GUIDValue(localDocumentMetadataAccessor.LatestEpisodeGuid)),
                                new GUIDValue(localDocumentMetadataAccessor.LocalModelGuid)
                                ));
        }
    }
}
