/*
 * Resolves cloud document-management records (hubs, projects, items, versions and derivative
 * manifests) into values the Revit side needs, most fully in a ViewData record. ExtractViewData
 * drives the main path. It normalizes the project id, checks the file id, then looks up the hub,
 * project and item in turn. It then reads the latest version through GetItemLatestVersion and gets
 * the view's manifest path through GetModelViewDataSource. Async lookups are forced to complete
 * synchronously with Task.Run(...).Result, and API failures in the version and manifest steps are
 * rethrown as Revit ApplicationException with a readable message. The smaller helpers serialize
 * objects to JSON, strip the "b." id prefix, match version numbers as strings and cache whether
 * the web-services environment is FedRAMP.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Autodesk.Revit.DB.ExternalData;
using Autodesk.Revit.Exceptions;
using static Autodesk.Revit.DB.ModelPathUtils;
using Newtonsoft.Json;
using System.Linq;
using System.Net.Http;
using Autodesk.Revit;
using LightboxCore.DM;
using LightboxCore.Derivatives;
using static LightboxCore.Engine;
using LightboxCore.Model;
using LightboxCoreImpl;

namespace Autodesk.CoordinationModelDB.ForgeUtils
{
    /// <summary>
    /// Static helpers with no instance state; the only shared state is the cached FedRAMP flag.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Null means "not yet determined". IsFedRamp fills it on first success or failure and
        /// reads it on every call afterwards.
        /// </summary>
        private static bool? _isFedRampEnabled;

        /// <summary>
        /// Serializes dd with Json.NET default settings and writes the text as UTF-8 bytes to
        /// strFilePath. Any exception from serialization or file access is caught and dropped, so
        /// the method returns normally either way.
        /// </summary>
        public static void SaveToFile<T>(T dd, string strFilePath)
        {
            try
            {
                string strDtoSerialized = JsonConvert.SerializeObject(dd);

                if (strDtoSerialized != null)
                {
                    // File.Create creates the file or truncates an existing one, so earlier
                    // contents are replaced rather than appended to.
                    FileStream fileStream = File.Create(strFilePath);
                    if (fileStream != null)
                    {
                        Byte[] fileContent = System.Text.Encoding.UTF8.GetBytes(strDtoSerialized);

                        fileStream.Write(fileContent, 0, fileContent.Length);
                        fileStream.Flush();
                        fileStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Removes a leading "b." only when something follows it. For example, "b.1234" becomes
        /// "1234", while "b." alone, null and empty are returned unchanged. ExtractViewData does
        /// the reverse by adding the prefix.
        /// </summary>
        internal static string RemoveAPIPrefix(string hubOrProjectId)
        {
            if (!string.IsNullOrEmpty(hubOrProjectId) && hubOrProjectId.Length > 2 && hubOrProjectId.StartsWith("b."))
            {
                hubOrProjectId = hubOrProjectId.Remove(0, 2);
            }
            return hubOrProjectId;
        }

        /// <summary>
        /// Returns the item's PathInProject, or an empty string when the item or its path is null.
        /// Exceptions from BIMItem.GetItem are not caught here.
        /// </summary>
        public static async Task<string> GetItemProjectPath(string strProjectUrn,
            string strItemUrn)
        {
            String strProjectPath = "";

            BIMItem bItem = await BIMItem.GetItem(strProjectUrn, strItemUrn);
            if (bItem != null)
            {
                if (bItem.PathInProject != null)
                    strProjectPath = bItem.PathInProject;
            }

            return strProjectPath;
        }

        /// <summary>
        /// Fetches every version of the item and keeps the one with the highest VersionNumber. If
        /// either id is null or empty, no request is made and null is returned.
        /// </summary>
        public static async Task<VersionData> GetItemLatestVersion(string projectid, string itemId)
        {

            VersionData vData = null;

            if ((!string.IsNullOrEmpty(projectid)) && (!string.IsNullOrEmpty(itemId)))
            {
                Versions vers = null;
                try
                {
                    // A new proxy is built on each call from the configured environment and the
                    // token callback, so the current token is used every time.
                    IDMApiProxy dmProxy = new DMApiProxy(ForgeAddresses.Environment, Authenticator.GetToken);
                    vers = await dmProxy.GetItemVersionsAsync(projectid, itemId);
                }
                catch (ApiRequestException)
                {
                    throw new Autodesk.Revit.Exceptions.ApplicationException($"Failed to get version data for file {itemId}: Could not execute API request.");
                }
                catch (DeserializationException)
                {
                    throw new Autodesk.Revit.Exceptions.ApplicationException($"Failed to get version data for file {itemId}: Could not read API response.");
                }
                catch (Exception)
                {
                    // Specific exception types are caught first. This last catch maps everything
                    // else, so this block only ever lets ApplicationException escape.
                    throw new Autodesk.Revit.Exceptions.ApplicationException($"Failed to get version data for file {itemId}: Failed API request.");
                }

                // A null response or null Data list throws below. An empty list skips the loop and
                // returns null.
                var versionItemsList = vers?.Data;
                if (versionItemsList != null)
                {
                    // The scan starts at 0 and uses >=, so a version numbered 0 can still be
                    // chosen, and on ties the later entry wins. For example, numbers [3, 5, 5]
                    // select the entry at index 2.
                    int verIdMax = 0;
                    for (int i = 0; i < versionItemsList.Count; i++)
                    {
                        var verItemAtIndex = versionItemsList[i];
                        var indexType = verItemAtIndex;
                        if (indexType != null)
                        {
                            var indexAttributes = verItemAtIndex.Attributes;
                            if (indexAttributes != null)
                            {
                                var verId = verItemAtIndex.Attributes.VersionNumber.Value;
                                if (verId >= verIdMax)
                                {
                                    verIdMax = verId;
                                    vData = verItemAtIndex;
                                }
                            }
                        }
                    }
                }
                else
                {
                    throw new Autodesk.Revit.Exceptions.ApplicationException($"Could not find version data for file {itemId}.");
                }
            }

            return vData;
        }

        /// <summary>
        /// Compares each VersionNumber's ToString() to version by exact ordinal match. For example,
        /// "3" matches 3 but "03" does not. The first match wins, and a null list or no match gives
        /// null.
        /// </summary>
        public static string GetFileNameForVersion(List<VersionData> versionsData, string version)
        {
            string strName = null;
            if (versionsData != null)
            {
                foreach (var versionItem in versionsData)
                {
                    if (string.Equals(versionItem?.Attributes?.VersionNumber?.ToString(), version) == true)
                    {
                        strName = versionItem?.Attributes?.Name;
                        break;
                    }
                }
            }
            return strName;
        }

        /// <summary>
        /// Reads the web-services environment once and caches the result. If the instance is null
        /// the cache stays null, false is returned, and the lookup is tried again on the next call.
        /// An exception caches false permanently.
        /// </summary>
        public static bool IsFedRamp()
        {
            if (_isFedRampEnabled == null)
            {
                try
                {
                    var adsWebServicesInstance = AdWebServicesBase.GetInstance();
                    if (adsWebServicesInstance != null)
                    {
                        _isFedRampEnabled = adsWebServicesInstance.Environment == AdWebServicesEnvironment.Prod_FedRAMP;
                    }
                }
                catch (Exception e)
                {
                    _isFedRampEnabled = false;
                    // Reports the exception message as an in-house debug warning instead of
                    // rethrowing.
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Jane Doe", "12-Dec-2022");
                }
            }
            return _isFedRampEnabled ?? false;
        }

        /// <summary>
        /// Uses the same string matching as GetFileNameForVersion, but over BIMVersion objects, and
        /// returns the version Id. When nothing matches, the result is an empty string rather than
        /// null.
        /// </summary>
        public static string GetModelVersionUrn(string strProjectUrn, string version, List<VersionData> versionsData)
        {
            string urn = string.Empty;
            List<BIMVersion> bItems = BIMVersion.GetItems(versionsData);

            foreach (var bItem in bItems)
            {
                if (string.Equals(version, bItem.VersionNumber.ToString()) == true)
                {
                    urn = bItem.Id;
                    break;
                }
            }
            return urn;
        }

        /// <summary>
        /// Returns the version's web-view link, with a viewableGuid query parameter added when the
        /// manifest contains the named view. It returns an empty string when any argument is
        /// missing. It returns null when the version has no web-view link. Other failures are
        /// logged, and whatever hrefId held at that point is returned.
        /// </summary>
        public static async Task<string> GetModelViewVersionHref(string projectUrn, string projectRegion, string versionUrn, string modelViewName)
        {
            string hrefId = string.Empty;

            if ((!string.IsNullOrEmpty(versionUrn)) && (!string.IsNullOrEmpty(modelViewName)) && (!string.IsNullOrEmpty(projectUrn)))
            {
                try
                {
                    IDMApiProxy dmProxy = new DMApiProxy(ForgeAddresses.Environment, Authenticator.GetToken);
                    LightboxCore.DM.Version versionData = await dmProxy.GetVersionAsync(projectUrn, versionUrn);
                    hrefId = versionData?.Data?.Links?.WebView?.Href;
                    var derivId = versionData?.Data?.Relationships?.Derivatives?.Data?.Id;

                    // The derivatives id is read before this check, but the manifest is only
                    // requested when a link exists to decorate.
                    if (hrefId != null)
                    {
                        Manifest manifest = null;
                        try
                        {
                            // A failure here is only logged; manifest stays null and is still
                            // passed to GetModelViewGuid.
                            manifest = await ForgeGateway.GetVersionManifest(derivId, projectRegion);
                        }
                        catch (Exception e)
                        {
                            string strMsg = $"Error obtaining coordination model manifest: \n{e.Message}";
                            Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(strMsg, "Jane Doe", "2024/05/27");
                        }

                        var viewGuid = DerivativeManifestsUtils.GetModelViewGuid(manifest, modelViewName);
                        if (viewGuid != null)
                        {
                            Uri uri = new Uri(hrefId);
                            // Adds the viewableGuid parameter, or replaces an existing one, on the
                            // web-view URL.
                            hrefId = uri.AddOrUpdateParameter("viewableGuid", viewGuid).ToString();
                        }
                    }
                }
                catch (Exception e)
                {
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "John Roe", "10-May-2024");
                }
            }
            return hrefId;
        }

        /// <summary>
        /// Blocks until the version manifest for base64VersionId arrives, then returns the named
        /// view's SVF URN. ExtractViewData appends that URN to the manifest URL.
        /// </summary>
        public static string GetModelViewDataSource(string projectid, string projectRegion, string base64VersionId, string modelViewName)
        {
            Manifest manifest = null;
            try
            {
                // Task.Run moves the await onto a thread-pool thread, so waiting on .Result here
                // does not wait on a continuation posted back to the calling thread's context.
                manifest = Task.Run(async () =>
                {
                    return await ForgeGateway.GetVersionManifest(base64VersionId, projectRegion);
                }).Result;
            }
            catch (ApiRequestException)
            {
                throw new Autodesk.Revit.Exceptions.ApplicationException($"Failed to get data for view {modelViewName}: Could not execute API request.");
            }
            catch (DeserializationException)
            {
                throw new Autodesk.Revit.Exceptions.ApplicationException($"Failed to get data for view {modelViewName}: Could not read API response.");
            }
            catch (Exception)
            {
                throw new Autodesk.Revit.Exceptions.ApplicationException($"Failed to get data for view {modelViewName}: Failed API request.");
            }

            return DerivativeManifestsUtils.GetModelViewSVFUrn(manifest, modelViewName);
        }

        /// <summary>
        /// Returns null when any argument is empty or when the hub, project or item is not found.
        /// It throws ApplicationException for a malformed file id, a missing derivatives URN or a
        /// missing view source. Only a fully resolved chain sets PathType.
        /// </summary>
        public static ViewData ExtractViewData(string accountId, 
                string projectid, 
                string fileId, 
                string modelViewName)
        {
            ViewData viewData = null;

            // Test args
            if (!string.IsNullOrEmpty(accountId)
                && !string.IsNullOrEmpty(projectid)
                && !string.IsNullOrEmpty(fileId)
                && !string.IsNullOrEmpty(modelViewName))
            {
                viewData = new ViewData();

                // Data Management API is consuming only the project ids which include the "b." prefix
                viewData.ProjectId = projectid.StartsWith("b.") ? projectid : "b." + projectid;

                // The file id is validated before any network lookup, so a malformed id fails
                // without API traffic.
                if (!CoordinationModelLinkUtils.IsValidAutodeskDocsFileId(fileId))
                    throw new Autodesk.Revit.Exceptions.ApplicationException($"Invalid value format for file: {fileId}");

                viewData.ItemId = fileId;

                BIMProject foundBIMProject = null;

                BIMHub foundHub = Task.Run(async () =>
                {
                    return await BIMHub.GetHub(accountId);
                }).Result;

                if (foundHub != null)
                {
                    // The hub's region is kept because the manifest request in
                    // GetModelViewDataSource needs it.
                    viewData.ProjectRegion = foundHub.Region;

                    foundBIMProject = Task.Run(async () =>
                    {
                        return await BIMProject.GetProject(foundHub.Id, viewData.ProjectId);
                    }).Result;

                    if (foundBIMProject != null)
                    {
                        BIMItem foundBIMItem = Task.Run(async () =>
                        {
                            return await BIMItem.GetItem(viewData.ProjectId, viewData.ItemId);
                        }).Result;

                        if (foundBIMItem != null)
                        {
                            // PathInProject is appended with no separator of its own. For example,
                            // hub "H", project "P" and path "/Models" give "H/P/Models".
                            // FolderChain stays unset if any of the three is empty.
                            if (!string.IsNullOrEmpty(foundHub.Name) && !string.IsNullOrEmpty(foundBIMProject.Name) && !string.IsNullOrEmpty(foundBIMItem.PathInProject))
                                viewData.FolderChain = foundHub.Name + '/' + foundBIMProject.Name + foundBIMItem.PathInProject;

                            string versionURN = null;
                            // Exceptions thrown by GetItemLatestVersion surface through .Result. A
                            // null result leaves versionURN null, which leads to the throw below.
                            VersionData latestVersion = Task.Run(async () =>
                            {
                                return await GetItemLatestVersion(viewData.ProjectId, viewData.ItemId);
                            }).Result;

                            if (latestVersion != null)
                            {
                                viewData.VersionUrn = latestVersion.Id;
                                viewData.CurrentVersion = latestVersion.Attributes?.VersionNumber?.ToString();
                                //Obtain the Revit Desktop version which created this model
                                viewData.DisplayVersion = latestVersion.Attributes?.Extension?.Data?.revisionDisplayLabel?.ToString();
                                //Set the BIM360 Version the same as Current Version, based on the assumption that
                                //the last version from ACC is being always linked in Revit
                                viewData.LatestVersion = viewData.DisplayVersion;
                                viewData.ModelName = latestVersion.Attributes?.Name;
                                // The derivatives id serves both as the manifest lookup key and as
                                // the URL segment built below.
                                versionURN = latestVersion.Relationships?.Derivatives?.Data?.Id;
                            }
                            if (!string.IsNullOrEmpty(versionURN))
                            {
                                viewData.ViewName = modelViewName;
                                var viewDataSource = GetModelViewDataSource(viewData.ProjectId, viewData.ProjectRegion, versionURN, modelViewName);
                                if (!string.IsNullOrEmpty(viewDataSource))
                                {
                                    // For example, versionURN "abc" and view source "xyz" give
                                    // "{BasePath}modelderivative/v2/designdata/abc/manifest/xyz".
                                    viewData.DataSource = $"{ForgeAddresses.BasePath}modelderivative/v2/designdata/{versionURN}/manifest/{viewDataSource}";
                                }
                                else
                                {
                                    throw new Autodesk.Revit.Exceptions.ApplicationException($"Could not find source path for view: {modelViewName}");
                                }
                            }
                            else
                            {
                                throw new Autodesk.Revit.Exceptions.ApplicationException($"Could not find version data for file: {viewData.ItemId}");
                            }
                            // Set last, so a ViewData with PathType "Cloud" always carries a
                            // DataSource.
                            viewData.PathType = "Cloud";
                        }
                    }
                }
            }
            // Can be null, or partially filled when the hub or project lookup found nothing, so
            // callers must check before use.
            return viewData;
        }
    }
}
