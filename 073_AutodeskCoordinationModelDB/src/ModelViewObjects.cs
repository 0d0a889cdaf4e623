using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.CoordinationModelDB.ForgeUtils;
using LightboxCore;
using LightboxCore.Model;
using Newtonsoft.Json.Linq;
using static LightboxCore.Engine;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// The objects of a cloud model view at one version, as the model-derivative service lists them: its object tree
    /// (viewer ids and names) with each object's outside id from the view's properties.
    /// </summary>
    public class ModelViewObjects
    {
        /// <summary>
        /// The object trees of the model view at the version with the given label; empty when the version, its view or
        /// its objects are not found.
        /// </summary>
        public async Task<List<Tree<ModelViewObjectData>>> GetObjectHierarchy(string projectId, string projectRegion, string itemId, string versionLabel, string modelViewName)
        {
            var trees = new List<Tree<ModelViewObjectData>>();
            List<BIMVersion> versions = null;
            if (BIM360ExternalDataTypeServer.GetAllVersionsForCloudCoordinationModel(projectId, itemId, ref versions) != QueryResult.Succeeded)
            {
                return trees;
            }
            var version = versions.FirstOrDefault(v => string.Compare(v.DisplayVersion.ToString(), versionLabel, true) == 0);
            if (string.IsNullOrEmpty(version?.Base64VersionId))
            {
                return trees;
            }
            var guid = DerivativeManifestsUtils.GetModelViewGuid(await ForgeGateway.GetVersionManifest(version.Base64VersionId, projectRegion), modelViewName);
            if (guid == null)
            {
                return trees;
            }
            var regionPath = string.Equals(projectRegion, "EMEA", StringComparison.OrdinalIgnoreCase) ? "regions/eu/"
                : string.Equals(projectRegion, "APAC", StringComparison.OrdinalIgnoreCase) ? "regions/apac/" : string.Empty;
            var metadata = $"modelderivative/v2/{regionPath}designdata/{Uri.EscapeDataString(version.Base64VersionId)}/metadata/{Uri.EscapeDataString(guid)}";
            var tree = await ServiceEndpoint.GetAsync<JObject>(metadata, Authenticator.GetToken());
            var properties = await ServiceEndpoint.GetAsync<JObject>(metadata + "/properties", Authenticator.GetToken());
            var externalIds = (properties?["data"]?["collection"] as JArray ?? new JArray())
                .ToDictionary(o => (ulong)o["objectid"], o => (string)o["externalId"]);
            foreach (JObject root in tree?["data"]?["objects"] as JArray ?? new JArray())
            {
                trees.Add(new Tree<ModelViewObjectData>(ReadNode(root, externalIds)));
            }
            return trees;
        }

        private static TreeNode<ModelViewObjectData> ReadNode(JObject obj, Dictionary<ulong, string> externalIds)
        {
            var lmvId = (ulong)obj["objectid"];
            externalIds.TryGetValue(lmvId, out var externalId);
            var node = new TreeNode<ModelViewObjectData>(new ModelViewObjectData { LmvId = lmvId, ExternalId = externalId, Name = (string)obj["name"] });
            foreach (JObject child in obj["objects"] as JArray ?? new JArray())
            {
                node.Children.Add(ReadNode(child, externalIds));
            }
            return node;
        }
    }
}
