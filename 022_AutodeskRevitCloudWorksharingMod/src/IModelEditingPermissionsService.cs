using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autodesk.Revit.CloudWorksharing.ModelData;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.Revit.CloudWorksharing.ModelEditingPermissions.DataContracts;

namespace Autodesk.Revit.CloudWorksharing.ModelEditingPermissions
{
    public interface IModelEditingPermissionsService
    {
        /// <summary>
        /// Creates a request to relinquish possession of all objects currently owned by the users. 
        /// </summary>
        /// <param name="region">The server region in which the model exists. US, EMEA or APAC</param>
        /// <param name="projectGuid">The GUID of the project containing the model for the relinquish</param>
        /// <param name="modelGuid">GUID of the model for the relinquish</param>
        /// <param name="usersToRelinquish">Usernames for which to relinquish objects</param>
        Task RelinquishUsers(string region, Guid projectGuid, Guid modelGuid, IEnumerable<string> usersToRelinquish);

        /// <summary>
        /// Asynchronously checks if user has checked out the model.
        /// </summary>
        /// <param name="region">The server region in which the model exists. US, EMEA or APAC</param>
        /// <param name="projectGuid">The GUID of the project containing the model</param>
        /// <param name="modelGuid">The GUID of the model</param>
        /// <param name="userName">User who has checked the model</param>
        /// <returns>bool value indicating that the user has checked out this model</returns>
        Task<bool> DoesUserCheckOutModel(string region, Guid projectGuid, Guid modelGuid, string userName);

        /// <summary>
        /// Asynchronously returns the usernames of all users with permissions attributes
        /// </summary>
        /// <param name="region">The server region in which the model exists. US, EMEA or APAC</param>
        /// <param name="projectGuid">The GUID of the project containing the model</param>
        /// <param name="modelGuid">The GUID of the model</param>
        /// <returns>Collection of users.</returns>
        Task<IEnumerable<string>> GetUsersWithPermissions(string region, Guid projectGuid, Guid modelGuid);

        /// <summary>
        /// Synchronous, unlike the other members, so callers block until it returns.
        /// retryOnContention decides whether to retry on contention rather than give up; etag and
        /// baseVersionForAeSnapshots presumably come from the previous ExtPermissionUpdates.
        /// </summary>
        ExtPermissionUpdates GetAllPermissionUpdates(ICentralLockedCallBackWrapper centralLockedCallBackWrapper,
            ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, int baseVersionForAeSnapshots, bool retryOnContention, string etag);

        /// <summary>
        /// Writes updated and deleted elements and worksets to the file at streamFilePath; the
        /// element and workset lists are kept separate so each deletion stays apart from the
        /// updates.
        /// </summary>
        void SerializeAeSnapshotStream(List<ExtActiveElement> updatedElements, List<ExtActiveElement> deletedElements,
            List<ExtActiveWorkset> updatedWorksets, List<ExtActiveWorkset> deletedWorksets, string streamFilePath);
    }
}
