/*
 * Serves model editing permissions for cloud worksharing models: it looks up and relinquishes
 * users who hold permissions, checks whether one user has checked a model out, and gathers all
 * permission updates for a local copy of a model. Each call to the permissions server uses a
 * client obtained per region from the injected provider. GetAllPermissionUpdates pages through the
 * server response, downloads the active element snapshot files each page lists, merges them by
 * element and workset id, and then folds the server's ownership data into one combined entry per
 * id. Snapshot files are read and written as JSON through AESnapshotSerializer, and downloaded
 * copies are deleted before the download step returns.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.C4R.Model.Client;
using Autodesk.C4R.Model.Client.DataContracts;
using Autodesk.Http;
using Autodesk.Revit.CloudWorksharing.ModelData;
using Autodesk.Revit.CloudWorksharing.ModelEditingPermissions.DataContracts;
using Autodesk.Revit.CloudWorksharing.ModelEditingPermissions.Serialization;
using Autodesk.Revit.CloudWorksharing.Shared;
using Microsoft.Extensions.Logging;

namespace Autodesk.Revit.CloudWorksharing.ModelEditingPermissions
{
    /// <summary>
    /// Local model editing permissions service
    /// </summary>
    public class ModelEditingPermissionsService : IModelEditingPermissionsService
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="modelPermissionsClientProvider">A lob provider which will obtain a client. All the operations
        /// are expected to go through the provided client</param>
        /// <param name="modelDataReadService">model data read service</param>
        /// <param name="logger"> A logger for logging </param>
        /// <param name="modelAccessRetryAlgorithmFactory"> factory for RetryAlgorithm instances </param>
        public ModelEditingPermissionsService(
            ICloudWorksharingClientProvider<IModelPermissionClient> modelPermissionsClientProvider,
            IModelDataReadService modelDataReadService,
            ILogger logger,
            IModelAccessRetryAlgorithmFactory modelAccessRetryAlgorithmFactory
            )
        {
            // All four collaborators are kept as injected and are shared by every call on this
            // instance; none is checked for null here, so a missing one only fails when the method
            // that uses it runs.
            _modelPermissionsClientProvider = modelPermissionsClientProvider;
            _modelDataReadService = modelDataReadService;
            _logger = logger;
            _modelAccessRetryAlgorithmFactory = modelAccessRetryAlgorithmFactory;
        }

        /// <summary>
        /// Relinquish model permissions of given users
        /// </summary>
        /// <param name="region">The region code</param>
        /// <param name="projectGuid">The cloud project guid</param>
        /// <param name="modelGuid">The cloud model guid</param>
        /// <param name="usersToRelinquish">The users to relinquish permissions</param>
        /// <returns>The async task</returns>
        public async Task RelinquishUsers(string region, Guid projectGuid, Guid modelGuid, IEnumerable<string> usersToRelinquish)
        {
            // The server's full user records are needed because the caller passes user names while
            // the relinquish request takes numeric user ids.
            var users = await GetFullUsersWithPermissions(region, projectGuid, modelGuid)
               .ConfigureAwait(false);

            // ToDictionary needs each user name to be unique, so a name that appears twice in the
            // server's list throws before anything is relinquished.
            var userIdsMap = users.ToDictionary(x => x.UserName, y => y.UserId);

            // Count() walks the input once just to size the list, and the loop below walks it
            // again, so the input sequence must be safe to enumerate twice.
            var userIdsToRelinquish = new List<int>(usersToRelinquish.Count());
            foreach (var userName in usersToRelinquish)
            {
                // Names the server does not list as holding permissions are skipped without error;
                // for example, with alice mapped to 3 and bob to 7, relinquishing bob and carol
                // sends only id 7.
                if (userIdsMap.TryGetValue(userName, out int userId))
                    userIdsToRelinquish.Add(userId);
            }

            // no users to relinquish
            if (!userIdsToRelinquish.Any())
                return;

            // The client is fetched only after the early return, so an empty id list never
            // contacts the server for the relinquish call.
            var client = _modelPermissionsClientProvider.GetClient(region);

            // The request carries ids rather than names, in the order the names were given, with
            // names that had no match left out.
            var request = new RelinquishUsersRequest
            {
                ProjectGuid = projectGuid,
                ModelGuid = modelGuid,
                Users = userIdsToRelinquish
            };

            // No cancellation token is passed, so once started the call runs until the server
            // answers or the client fails.
            await client.RelinquishUsersAsync(request, CancellationToken.None)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Check User Checkout
        /// </summary>
        /// <param name="region">lob region</param>
        /// <param name="projectGuid">project guid</param>
        /// <param name="modelGuid">model guid</param>
        /// <param name="userName">user name</param>
        /// <returns>Returns true if user checked out the model, false otherwise. </returns>
        public async Task<bool> DoesUserCheckOutModel(string region, Guid projectGuid, Guid modelGuid, string userName)
        {
            // Any failure in fetching the user list is logged by GetFullUsersWithPermissions and
            // rethrown, so this method never returns false because of a server error.
            var userNames = await GetUsersWithPermissions(region, projectGuid, modelGuid)
               .ConfigureAwait(false);

            // Contains on strings uses the default comparer, which is ordinal and case-sensitive,
            // so a name that differs only in letter case counts as not checked out.
            return userNames.Contains(userName);
        }


        /// <summary>
        /// Get user names which have checked out the provided model
        /// </summary>
        /// <param name="region">lob region</param>
        /// <param name="projectGuid">project guid</param>
        /// <param name="modelGuid">model guid</param>
        /// <returns>User names </returns>
        public async Task<IEnumerable<string>> GetUsersWithPermissions(string region, Guid projectGuid, Guid modelGuid)
        {
            var users = await GetFullUsersWithPermissions(region, projectGuid, modelGuid)
               .ConfigureAwait(false);

            // The projection is deferred: names are read from the user records only when the
            // caller enumerates the result.
            return users.Select(x => x.UserName);
        }

        /// <summary>
        /// Get all permission updates including active element/workset infos, and owning element/workset infos
        /// </summary>
        /// <param name="centralLockedCallBackWrapper"> a central retention call back wrapper </param>
        /// <param name="localDocumentMetadataAccessor">A localDocuementMetadata reader</param>
        /// <param name="baseVersionForAeSnapshots">The base model version for AE Snapshots</param>
        /// <param name="retryOnContention">whether or not to retry on contention</param>
        /// <param name="etag">The ETag value for the server API response
        /// When passed, the If-None-Match header will be set with etag value.
        /// When server returns Status code 304, no permissionUpdates is returned.
        /// When null or empty, the If-None-Match header will not be set.
        /// </param>
        /// <returns> permission updates</returns>
        public ExtPermissionUpdates GetAllPermissionUpdates(ICentralLockedCallBackWrapper centralLockedCallBackWrapper,
            ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, int baseVersionForAeSnapshots,
            bool retryOnContention, string? etag)
        {
            // The region, project, central model, local model, version and episode all come from
            // the local document metadata, so the request describes the local copy as it stands.
            var client = _modelPermissionsClientProvider.GetClient(localDocumentMetadataAccessor.Region);
            var request = new GetAllPermissionsRequest()
            {
                BaseModelVersionForAeSnapshots = baseVersionForAeSnapshots,
                RetryOnContention = retryOnContention,
                ProjectGuid = localDocumentMetadataAccessor.ProjectGuid,
                ModelGuid = localDocumentMetadataAccessor.CentralModelGuid,
                ClientModelGuid = localDocumentMetadataAccessor.LocalModelGuid,
                LocalModelVersion = localDocumentMetadataAccessor.LatestVersionNumber,
                LatestEpisodeGuid = localDocumentMetadataAccessor.LatestEpisodeGuid,
                LocalMachineName = Environment.MachineName,
            };

            // The retry algorithm is built only when contention retries are asked for, and it is
            // handed the central lock callback wrapper so it can work with the central lock while
            // retrying.
            if (retryOnContention)
            {
                IModelAccessRetryAlgorithm modelAccessRetryAlgo =
                    _modelAccessRetryAlgorithmFactory.CreateModelAccessContentionRetryAlgo(
                        localDocumentMetadataAccessor, centralLockedCallBackWrapper, "ReadAllPermissionsUpdates");
                // The algorithm travels in the request's property bag under this key, so whatever
                // reads the request must look for exactly this key.
                request.Properties["ModelAccessContentionRetryAlgo"] = modelAccessRetryAlgo;
            }

            // A blank or whitespace etag sends an unconditional request; a real etag lets the
            // server answer 304 when nothing has changed since that etag.
            if (!string.IsNullOrWhiteSpace(etag))
            {
                request.Headers.Add("If-None-Match", etag);
            }

            // The four maps gather snapshots from every page; keying by id means a later snapshot
            // for the same element or workset replaces an earlier one.
            var updatedElementsWithSnapshots = new Dictionary<long, ExtActiveElement>();
            var deletedElementsWithSnapshots = new Dictionary<long, ExtActiveElement>();
            var updatedWorksetsWithSnapshots = new Dictionary<int, ExtActiveWorkset>();
            var deletedWorksetsWithSnapshots = new Dictionary<int, ExtActiveWorkset>();

            var helper = new GetAllPermissionsHelper(client, request);
            // The async paging call is waited on synchronously, so this method blocks its caller's
            // thread until each page is fetched; each pass reads the current page's snapshot
            // infos.
            while (helper.HasPagedResult().GetAwaiter().GetResult())
            {
                var activeElementSnapshotInfos = helper.CurrentPageAESnapshotInfos;
                if (activeElementSnapshotInfos != null)
                {
                    // Snapshots are downloaded page by page as they arrive, and they feed the same
                    // four maps across all pages.
                    var success = DownloadLatestAEs(localDocumentMetadataAccessor, activeElementSnapshotInfos,
                        updatedElementsWithSnapshots, deletedElementsWithSnapshots, updatedWorksetsWithSnapshots,
                        deletedWorksetsWithSnapshots);
                    if (!success)
                    {
                        // A single failed download or unreadable snapshot ends the whole operation
                        // with null rather than returning partial updates.
                        return null;
                    }
                }
            }

            // After the last page the helper supplies one response built from all pages, which
            // holds the status code, ownership data, users and headers used below.
            var response = helper.AggregatedPageResponse;

            // check not modification
            if (response!.StatusCode == HttpStatusCode.NotModified)
            {
                // On 304 only the base snapshot version and the caller's etag are returned; the
                // collections stay unset, so callers must treat this result as "no change".
                return new ExtPermissionUpdates
                {
                    LatestVersionForAeSnapshots = baseVersionForAeSnapshots,
                    ETag = etag
                };
            }

            // Any other unsuccessful status throws, with the status code, the server's code and
            // its message in the exception text.
            if (!response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.NotModified)
            {
                throw new Exception($"Unhandled unsuccessful response: {response.StatusCode}, " +
                                    $"{response.Code}, {response.Message}");
            }

            // The collections are created empty here so the combine step can add to them whatever
            // the response holds.
            var permissionsUpdates = new ExtPermissionUpdates
            {
                EditingRequests = new List<EditingRequest>(),
                ElementInformation = new Dictionary<long, CombinedElementInfo>(),
                WorksetInformation = new Dictionary<int, CombinedWorksetInfo>(),
                Users = new List<User>()
            };
            // Snapshot data is merged into the same per-id entries as ownership data, so one
            // element or workset id yields one combined entry.
            CombineAllPermissionUpdateItems(permissionsUpdates, response,
                updatedElementsWithSnapshots.Values,
                deletedElementsWithSnapshots.Values,
                updatedWorksetsWithSnapshots.Values,
                deletedWorksetsWithSnapshots.Values);

            // The returned updates carry the server's etag when it sent one, ready to be passed
            // back on the next call to skip unchanged data.
            return permissionsUpdates;
        }

        /// <summary>
        /// Serialize active element and workset information to the file
        /// </summary>
        /// <param name="updatedElements">The list of updated active elements</param>
        /// <param name="deletedElements">The list of deleted active elements</param>
        /// <param name="updatedWorksets">The list of updated active worksets</param>
        /// <param name="deletedWorksets">The list of deleted active worksets</param>
        /// <param name="streamFilePath">The file to serialize to</param>
        public void SerializeAeSnapshotStream(List<ExtActiveElement> updatedElements,
            List<ExtActiveElement> deletedElements, List<ExtActiveWorkset> updatedWorksets,
            List<ExtActiveWorkset> deletedWorksets, string streamFilePath)
        {
            // The four lists are stored as given; the same serializer reads the downloaded
            // snapshot files in DownloadLatestAEs, so files written here use that JSON layout.
            var aeSnapshot = new AESnapshot
            {
                UpdatedElements = updatedElements,
                DeletedElements = deletedElements,
                UpdatedWorksets = updatedWorksets,
                DeletedWorksets = deletedWorksets
            };
            var serializer = new AESnapshotSerializer();
            // The file at the path is created or overwritten with the snapshot as compact JSON.
            serializer.Serialize(streamFilePath, aeSnapshot);
        }


        /// <summary>
        /// Returns true only when every listed snapshot was downloaded, parsed and merged; on false
        /// the maps may already hold part of the data, which the caller drops by returning null.
        /// </summary>
        private bool DownloadLatestAEs(ILocalDocumentMetadataAccessor localDocumentMetadataAccessor, IEnumerable<DownloadableResourceInfo> activeElementsSnapshotInfos,
            Dictionary<long, ExtActiveElement> updatedElementsMap, Dictionary<long, ExtActiveElement> deletedElementsMap,
            Dictionary<int, ExtActiveWorkset> updatedWorksetsMap, Dictionary<int, ExtActiveWorkset> deletedWorksetsMap)
        {
            // Execute download tasks
            var success = true;
            // Every temp file name is recorded here so the finally block can remove it whether the
            // loop finishes, breaks or throws.
            var downloadedFileNames = new List<string>();
            var serializer = new AESnapshotSerializer();
            try
            {
                foreach (var downloadableResourceInfo in activeElementsSnapshotInfos)
                {
                    // GetTempFileName creates an empty file on disk, which is why the name is
                    // recorded before the download, so it is still deleted if the download fails.
                    var downloadFullFileName = Path.GetTempFileName();
                    downloadedFileNames.Add(downloadFullFileName);

                    try
                    {
                        // The resource is read from the signed URI into the temp file, keyed by
                        // its file name and episode guid.
                        _modelDataReadService.ReadData(localDocumentMetadataAccessor,
                            downloadableResourceInfo.ResourceInfo.ResourceFileName,
                            downloadableResourceInfo.ResourceInfo.LatestEpisodeGuid,
                            downloadableResourceInfo.SignedUri,
                            downloadFullFileName);
                    }
                    catch (Exception e)
                    {
                        // The error is logged with both the resource name and the temp path, and
                        // the loop stops at the first failure, so later snapshots are not tried.
                        _logger.LogError(e, "ModelEditingPermissionsService:Failed to download resource " +
                                            downloadableResourceInfo.ResourceInfo.ResourceFileName + " to " + downloadFullFileName);
                        success = false;
                        break;
                    }

                    // Declared outside the try so the parsed snapshot is still in scope for the
                    // checks and merges that follow.
                    AESnapshot? aeSnapshot;
                    try
                    {
                        // A file with malformed JSON throws here, while an empty file gives null,
                        // which the next check handles.
                        aeSnapshot = serializer.Deserialize(downloadFullFileName);
                    }
                    catch (Exception e)
                    {
                        // A parse failure counts as a failed download and stops the loop the same
                        // way.
                        _logger.LogError(e, "ModelEditingPermissionsService:Failed to deserialize resource " +
                                            downloadableResourceInfo.ResourceInfo.ResourceFileName);
                        success = false;
                        break;
                    }

                    // A null snapshot is logged as a warning but still fails the whole download
                    // step.
                    if (aeSnapshot == null)
                    {
                        // The warning names only the resource, since the temp file is removed in
                        // the finally block anyway.
                        _logger.LogWarning("ModelEditingPermissionsService:Empty AESnapshot for resource " +
                                           downloadableResourceInfo.ResourceInfo.ResourceFileName);
                        success = false;
                        break;
                    }

                    // The indexer overwrites, so for an id repeated within or across snapshots the
                    // one merged last wins; snapshots are merged in the order the page lists them.
                    foreach (var activeElement in aeSnapshot.UpdatedElements)
                    {
                        updatedElementsMap[activeElement.ElementId] = activeElement;
                    }

                    // Deleted elements go to their own map, so one id can be present as both
                    // updated and deleted.
                    foreach (var activeElement in aeSnapshot.DeletedElements)
                    {
                        deletedElementsMap[activeElement.ElementId] = activeElement;
                    }

                    // Workset maps are keyed by workset id and follow the same last-one-wins rule
                    // as elements.
                    foreach (var activeWorkset in aeSnapshot.UpdatedWorksets)
                    {
                        updatedWorksetsMap[activeWorkset.WorksetId] = activeWorkset;
                    }

                    // Deleted worksets are kept apart from updated ones in the same way.
                    foreach (var activeWorkset in aeSnapshot.DeletedWorksets)
                    {
                        deletedWorksetsMap[activeWorkset.WorksetId] = activeWorkset;
                    }
                }
            }
            finally
            {
                // Cleanup runs even when the loop breaks or an exception escapes, and files that
                // are already gone are skipped.
                downloadedFileNames.ForEach(fileName =>
                {
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                });
            }

            // An exception thrown outside the inner try blocks, such as while creating a temp
            // file, is not caught here and reaches the caller after cleanup.
            return success;
        }

        /// <summary>
        /// Shared by RelinquishUsers, DoesUserCheckOutModel and GetUsersWithPermissions, so all
        /// three see the same logging and rethrow behaviour.
        /// </summary>
        private async Task<IEnumerable<User>> GetFullUsersWithPermissions(string region, Guid projectGuid, Guid modelGuid)
        {
            // The client is chosen by region for this one request.
            var client = _modelPermissionsClientProvider.GetClient(region);

            try
            {
                // The request names only the project and model, so the answer covers every user
                // who holds permissions on that model.
                var usersWithPermissionsResponse = await client.GetUsersWithPermissionsAsync(
                    new GetUsersWithPermissionsRequest { ProjectGuid = projectGuid, ModelGuid = modelGuid},
                    CancellationToken.None)
                    .ConfigureAwait(false);

                // The server's user list is returned as is, with no filtering or copying.
                return usersWithPermissionsResponse.Users;
            }
            catch (Exception e)
            {
                // The inner exception's message is logged when there is one, since it usually
                // holds the underlying cause, and the bare throw keeps the original stack trace
                // for the caller.
                _logger.LogError("ModelEditingPermissionsService:GetFullUsersWithPermissions error " +
                                     (e.InnerException ?? e).Message);
                throw;
            }
        }

        /// <summary>
        /// Order matters: deleted snapshots are merged after updated ones, so an id in both ends up
        /// holding the deleted snapshot; ownership is added afterwards and fills a separate slot of
        /// the same entry.
        /// </summary>
        private void CombineAllPermissionUpdateItems(
            ExtPermissionUpdates permissionsUpdates,
            GetAllPermissionsResponse getAllPermissionsResponse,
            IEnumerable<ExtActiveElement> updatedElements, IEnumerable<ExtActiveElement> deletedElements, 
            IEnumerable<ExtActiveWorkset> updatedWorksets, IEnumerable<ExtActiveWorkset> deletedWorksets)
        {
            // Insert to the ElementInformation
            UpdateCombinedActiveElementInfo(permissionsUpdates, updatedElements);
            // For an element id present in both maps, this second call replaces the ActiveElement
            // set by the first.
            UpdateCombinedActiveElementInfo(permissionsUpdates, deletedElements);
            
            // Insert to the WorksetInformation
            UpdateCombinedActiveWorsetInfo(permissionsUpdates, updatedWorksets);
            // The same ordering applies to worksets: a deleted snapshot replaces an updated one
            // for the same workset id.
            UpdateCombinedActiveWorsetInfo(permissionsUpdates, deletedWorksets);

            // Merge OwnedElements
            UpdateOwnedElements(permissionsUpdates, getAllPermissionsResponse.Ownership!.OwnedElements);

            // Merge OwnedWorksets
            UpdateOwnedWorksets(permissionsUpdates, getAllPermissionsResponse.Ownership!.OwnedWorksets);

            // Set the rest of data
            permissionsUpdates.EditingRequests = getAllPermissionsResponse.EditingRequests;
            // Users and editing requests are taken straight from the aggregated server response
            // rather than from the snapshots.
            permissionsUpdates.Users = getAllPermissionsResponse.Users;
            // This version is the one to pass as the base version on the next call, so that only
            // newer snapshots are downloaded.
            permissionsUpdates.LatestVersionForAeSnapshots = getAllPermissionsResponse.LatestVersionForAeSnapshots;
            // An empty etag is the default when the server sends no ETag header;
            // GetAllPermissionUpdates treats blank etags as no etag, so the next request is
            // unconditional.
            permissionsUpdates.ETag = "";
            if (getAllPermissionsResponse.Headers!.TryGetValue("ETag", out string? etag))
            {
                // The stored etag is later sent in If-None-Match, which lets the server answer 304
                // if nothing has changed.
                permissionsUpdates.ETag = etag;
            }
        }

        /// <summary>
        /// Upserts by element id: an existing entry keeps its other data and gets the new active
        /// element, while a new id gets a fresh entry holding only the active element.
        /// </summary>
        private static void UpdateCombinedActiveElementInfo(ExtPermissionUpdates permissionUpdates, IEnumerable<ExtActiveElement> activeElements)
        {
            foreach (var activeElement in activeElements)
            {
                // The null-forgiving operator assumes ElementInformation was created, which
                // GetAllPermissionUpdates does before the combine step.
                if (permissionUpdates.ElementInformation!.TryGetValue(activeElement.ElementId, out CombinedElementInfo? combinedElementInfo))
                {
                    combinedElementInfo.ActiveElement = activeElement;
                }
                else
                {
                    // A new entry starts with only ActiveElement set; UpdateOwnedElements may
                    // later fill OwnedElement on the same entry.
                    permissionUpdates.ElementInformation.Add(activeElement.ElementId,new CombinedElementInfo() {ActiveElement = activeElement});
                }
            }
        }
        
        /// <summary>
        /// The workset counterpart of UpdateCombinedActiveElementInfo, keyed by workset id and
        /// filling only the ActiveWorkset slot.
        /// </summary>
        private static void UpdateCombinedActiveWorsetInfo(ExtPermissionUpdates permissionUpdates, IEnumerable<ExtActiveWorkset> activeWorksets)
        {
            foreach (var activeWorkset in activeWorksets)
            {
                // Relies on WorksetInformation being created before the combine step runs.
                if (permissionUpdates.WorksetInformation!.TryGetValue(activeWorkset.WorksetId, out CombinedWorksetInfo? combinedWorksetInfo))
                {
                    combinedWorksetInfo.ActiveWorkset = activeWorkset;
                }
                else
                {
                    // A new entry starts with only ActiveWorkset set, leaving OwnedWorkset for the
                    // ownership merge.
                    permissionUpdates.WorksetInformation.Add(activeWorkset.WorksetId,new CombinedWorksetInfo() {ActiveWorkset = activeWorkset});
                }
            }
        }

        /// <summary>
        /// Runs after the snapshot merges, so an owned element whose id already has an entry joins
        /// it; for example, element 42 with both a snapshot and an owner gives one entry with both
        /// slots set.
        /// </summary>
        private void UpdateOwnedElements(ExtPermissionUpdates permissionUpdates, IEnumerable<OwnedElement> ownedElements)
        {
            foreach (var ownedElement in ownedElements)
            {
                // Owned elements missing from every snapshot still get an entry, with only
                // OwnedElement set.
                if (permissionUpdates.ElementInformation!.TryGetValue(ownedElement.ElementId, out CombinedElementInfo? combinedElementInfo))
                {
                    combinedElementInfo.OwnedElement = ownedElement;
                }
                else
                {
                    // The ActiveElement slot of these entries stays unset, so consumers must
                    // handle entries that carry ownership only.
                    permissionUpdates.ElementInformation.Add(ownedElement.ElementId,new CombinedElementInfo() {OwnedElement = ownedElement});
                }
            }
        }

        /// <summary>
        /// The workset counterpart of UpdateOwnedElements, adding ownership to existing workset
        /// entries or creating entries that hold ownership only.
        /// </summary>
        private void UpdateOwnedWorksets(ExtPermissionUpdates permissionUpdates, IEnumerable<OwnedWorkset> ownedWorksets)
        {
            foreach (var ownedWorkset in ownedWorksets)
            {
                // A workset that is both active and owned ends up as one entry with both
                // ActiveWorkset and OwnedWorkset set.
                if (permissionUpdates.WorksetInformation!.TryGetValue(ownedWorkset.WorksetId, out CombinedWorksetInfo? combinedWorksetInfo))
                {
                    combinedWorksetInfo.OwnedWorkset = ownedWorkset;
                }
                else
                {
                    // A workset with no snapshot gets an entry holding only its ownership.
                    permissionUpdates.WorksetInformation.Add(ownedWorkset.WorksetId,new CombinedWorksetInfo() {OwnedWorkset = ownedWorkset});
                }
            }
        }

        #region private attributes

        /// <summary>The model permission client provider instance </summary>
        private readonly ICloudWorksharingClientProvider<IModelPermissionClient> _modelPermissionsClientProvider;

        /// <summary> model data read service provider </summary>
        private readonly IModelDataReadService _modelDataReadService;
        
        /// <summary>A logger for logging </summary>
        private readonly ILogger _logger;
        
        /// <summary>The factory for RetryAlgorithm instances </summary>
        private readonly IModelAccessRetryAlgorithmFactory _modelAccessRetryAlgorithmFactory;
    
        #endregion
    }
}
