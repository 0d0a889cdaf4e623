// Stand-in for the coordination-model change library: the changes between two versions of a cloud model's view, worked
// out here from the properties of the view at the two versions (the model-derivative service's on this machine): an
// outside id only in the current version is added, one only in the previous version deleted, one in both with another
// name or other properties modified (old and new values by category and name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.CoordinationModelDB;
using Autodesk.CoordinationModelDB.ForgeUtils;
using Autodesk.Revit.DB;
using LightboxCore;
using LightboxCore.DM;
using LightboxCore.Model;
using LightboxCoreImpl;
using Newtonsoft.Json.Linq;

namespace Autodesk.LightboxDB
{
    public static class QueryChangesRequestHelper
    {
        private const string NameKey = "__name__/name";

        public static async Task<ChangeQueryResponse> Query(Document doc, string projectId, string itemId, string viewName, int currVersion, int prevVersion)
        {
            if (!Authenticator.IsLoginValid())
            {
                return new ChangeQueryResponse { Result = QueryResult.Unauthorized };
            }
            // The link's region is read on the caller's thread, before the requests.
            ElementId instanceId = null;
            var region = ExternalDataTypeUtils.GetExternalDataTypeInstance(doc, projectId, itemId, ref instanceId)?.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.ProjectRegion.ToString());
            try
            {
                var versions = BIMVersion.GetItems((await new DMApiProxy(ForgeAddresses.Environment, Authenticator.GetToken).GetItemVersionsAsync(projectId, itemId).ConfigureAwait(false))?.Data);
                if (versions.Count == 0)
                {
                    return new ChangeQueryResponse { Result = QueryResult.NotFound };
                }
                var current = versions.FirstOrDefault(v => v.VersionNumber == currVersion);
                var previous = versions.FirstOrDefault(v => v.VersionNumber == prevVersion);
                if (current?.Base64VersionId == null)
                {
                    return new ChangeQueryResponse { Result = QueryResult.InvalidCurrVersion };
                }
                if (previous?.Base64VersionId == null || prevVersion >= currVersion)
                {
                    return new ChangeQueryResponse { Result = QueryResult.InvalidPrevVersion };
                }
                var (currentStatus, currentObjects) = await ReadObjects(current.Base64VersionId, viewName, region).ConfigureAwait(false);
                var (previousStatus, previousObjects) = await ReadObjects(previous.Base64VersionId, viewName, region).ConfigureAwait(false);
                var status = currentStatus != QueryResult.Succeeded ? currentStatus : previousStatus;
                if (status != QueryResult.Succeeded)
                {
                    return new ChangeQueryResponse { Result = status };
                }
                return new ChangeQueryResponse
                {
                    Result = QueryResult.Succeeded,
                    ChangesBetweenVersions = new ChangesBetweenVersions { CurrentVersion = currVersion, PreviousVersion = prevVersion, ElementChanges = Compare(currentObjects, previousObjects) },
                };
            }
            catch (ApiRequestException e)
            {
                return new ChangeQueryResponse { Result = Of(e.Message) };
            }
            catch (DeserializationException)
            {
                return new ChangeQueryResponse { Result = QueryResult.Undefined };
            }
        }

        /// <summary>A refused request by its status; a missing manifest or file is not found; a request that got no answer, no connection.</summary>
        private static QueryResult Of(string message)
        {
            if (message.StartsWith("401") || message.StartsWith("403"))
            {
                return QueryResult.Unauthorized;
            }
            if (message.StartsWith("404") || message.StartsWith("No "))
            {
                return QueryResult.NotFound;
            }
            return message.Length > 3 && char.IsDigit(message[0]) && message[3] == ' ' ? QueryResult.Undefined : QueryResult.NoInternet;
        }

        /// <summary>
        /// The objects of the version's view with an outside id, by that id: their id in the viewer's data and their
        /// properties (the service's properties of the view: each object's name and its properties by category).
        /// </summary>
        private static async Task<(QueryResult, Dictionary<string, (long DbId, Dictionary<string, string> Properties)>)> ReadObjects(string base64VersionId, string viewName, string region)
        {
            var manifest = await Engine.ForgeGateway.GetVersionManifest(base64VersionId, region).ConfigureAwait(false);
            if (string.Equals(manifest.Status, "pending", StringComparison.OrdinalIgnoreCase) || string.Equals(manifest.Status, "inprogress", StringComparison.OrdinalIgnoreCase))
            {
                return (QueryResult.Processing, null);
            }
            var guid = DerivativeManifestsUtils.GetModelViewGuid(manifest, viewName);
            if (guid == null)
            {
                return (QueryResult.UnsupportedFormat, null);
            }
            var regionPath = string.Equals(region, "EMEA", StringComparison.OrdinalIgnoreCase) ? "regions/eu/"
                : string.Equals(region, "APAC", StringComparison.OrdinalIgnoreCase) ? "regions/apac/" : string.Empty;
            var reply = await ServiceEndpoint.GetAsync<JObject>($"modelderivative/v2/{regionPath}designdata/{Uri.EscapeDataString(base64VersionId)}/metadata/{Uri.EscapeDataString(guid)}/properties",
                Authenticator.GetToken()).ConfigureAwait(false);
            if (reply == null)
            {
                return (QueryResult.NotFound, null);
            }
            var objects = new Dictionary<string, (long, Dictionary<string, string>)>();
            foreach (JObject item in reply["data"]?["collection"] as JArray ?? new JArray())
            {
                var externalId = (string)item["externalId"];
                if (string.IsNullOrEmpty(externalId))
                {
                    continue;
                }
                var properties = new Dictionary<string, string> { [NameKey] = (string)item["name"] };
                foreach (var category in (item["properties"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                {
                    foreach (var property in (category.Value as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                    {
                        properties[ChangeInfo.GetPropertyChangesKey(category.Name, property.Name)] = property.Value.ToString();
                    }
                }
                objects[externalId] = ((long)item["objectid"], properties);
            }
            return (QueryResult.Succeeded, objects);
        }

        private static List<ChangeInfo> Compare(Dictionary<string, (long DbId, Dictionary<string, string> Properties)> current,
            Dictionary<string, (long DbId, Dictionary<string, string> Properties)> previous)
        {
            var changes = new List<ChangeInfo>();
            foreach (var pair in current)
            {
                if (!previous.TryGetValue(pair.Key, out var before))
                {
                    changes.Add(Change(pair.Key, ChangeTypeEnum.ADD, pair.Value.DbId, null, new Dictionary<string, string>(), pair.Value.Properties));
                    continue;
                }
                var change = Change(pair.Key, ChangeTypeEnum.MODIFY, pair.Value.DbId, before.DbId, before.Properties, pair.Value.Properties);
                if (change.PropertiesChanges.Count > 0)
                {
                    changes.Add(change);
                }
            }
            changes.AddRange(previous.Where(pair => !current.ContainsKey(pair.Key))
                .Select(pair => Change(pair.Key, ChangeTypeEnum.DELETE, null, pair.Value.DbId, pair.Value.Properties, new Dictionary<string, string>())));
            return changes;
        }

        private static ChangeInfo Change(string externalId, ChangeTypeEnum type, long? currentId, long? previousId, Dictionary<string, string> before, Dictionary<string, string> after)
        {
            var change = new ChangeInfo
            {
                ExternalId = externalId,
                ChangeType = type,
                OtgId = currentId ?? previousId,
                CurrLmvId = (ulong?)currentId,
                PrevLmvId = (ulong?)previousId,
            };
            foreach (var key in before.Keys.Union(after.Keys))
            {
                before.TryGetValue(key, out var oldValue);
                after.TryGetValue(key, out var newValue);
                if (oldValue != newValue)
                {
                    change.PropertiesChanges[key] = new ChangeInfo.PropertyOldNewMap { oldValue = oldValue, newValue = newValue };
                }
            }
            return change;
        }
    }
}
