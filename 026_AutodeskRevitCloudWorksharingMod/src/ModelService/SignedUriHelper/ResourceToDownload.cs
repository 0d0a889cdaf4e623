using Autodesk.Revit.RS.Common.ClientServer.DataContract.Model;

using Autodesk.Revit.RS.Common.ClientServer.DataContract.ModelAccess;

using Autodesk.Revit.RS.Common.ClientServer.DataContract.SessionToken;

namespace Autodesk.Revit.CloudWorksharing.ModelData.ModelService.SignedUriHelper
{
    /// <summary>
    /// Represents objects necessary to download resources from the server.
    /// </summary>
    public class ResourceToDownload
    {
        /// <summary>
        /// resourceInfo for model data resource of GetURIs api.
        /// </summary>
        public ModelDataResourceInfo ResourceInfo { get; set; }

        /// <summary>
        /// localDataFile for model data resource of GetURIs api.
        /// </summary>
        public string LocalDataFile { get; set; }

        /// <summary>
        ///     session token from model service in order to auth model
        /// </summary>
        public ServiceModelSessionToken SessionToken { get; set; }

        /// <summary>
        /// token returned by the CreateModelAccess API.
        /// </summary>
        public ModelDataAccessToken ModelDataAccessToken { get; set; }
    }
}
