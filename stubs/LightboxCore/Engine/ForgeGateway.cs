// Stand-in for the viewer core library: the model-derivative service's gateway; reads a version's manifest from the
// service on this machine (ServiceEndpoint), under the region's path.
using System;
using System.Threading.Tasks;
using LightboxCore.Derivatives;

namespace LightboxCore.Engine
{
    public static class ForgeGateway
    {
        /// <summary>Stand-in plumbing: the token the gateway signs its requests with.</summary>
        public static Func<string> TokenProvider { get; set; } = () => string.Empty;

        public static async Task<Manifest> GetVersionManifest(string base64VersionId, string region)
        {
            var regionPath = string.Equals(region, "EMEA", StringComparison.OrdinalIgnoreCase) ? "regions/eu/"
                : string.Equals(region, "APAC", StringComparison.OrdinalIgnoreCase) ? "regions/apac/" : string.Empty;
            var manifest = await ServiceEndpoint.GetAsync<Manifest>($"modelderivative/v2/{regionPath}designdata/{Uri.EscapeDataString(base64VersionId)}/manifest", TokenProvider());
            return manifest ?? throw new DM.ApiRequestException($"No manifest for {base64VersionId}.");
        }
    }
}
