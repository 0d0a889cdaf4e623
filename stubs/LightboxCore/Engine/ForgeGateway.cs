// Stand-in for the viewer core library: the model-derivative service's gateway; reads a version's manifest from the
// service on this machine (ServiceEndpoint), under the region's path.
using System;
using System.Threading.Tasks;
using LightboxCore.Derivatives;

namespace LightboxCore
{
    public static partial class Engine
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

        /// <summary>A derivative of a version (by its urn in the version's manifest), read from the service.</summary>
        public static async Task<System.IO.MemoryStream> GetDerivativeStream(string base64VersionId, string derivativeUrn, string region)
        {
            var regionPath = string.Equals(region, "EMEA", StringComparison.OrdinalIgnoreCase) ? "regions/eu/"
                : string.Equals(region, "APAC", StringComparison.OrdinalIgnoreCase) ? "regions/apac/" : string.Empty;
            var data = await ServiceEndpoint.GetBytesAsync($"modelderivative/v2/{regionPath}designdata/{Uri.EscapeDataString(base64VersionId)}/manifest/{Uri.EscapeDataString(derivativeUrn)}", TokenProvider());
            return new System.IO.MemoryStream(data ?? throw new DM.ApiRequestException($"No derivative {derivativeUrn} of {base64VersionId}."));
        }
    }
}
}
