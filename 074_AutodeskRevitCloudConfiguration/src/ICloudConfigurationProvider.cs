using Autodesk.Http;
using Autodesk.Revit.Config.Client;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudConfiguration
{
    /// <summary>
    /// The cloud configuration service of the extended API: region and service endpoints and other
    /// cloud settings, resolved by the add-ins that talk to cloud services.
    /// </summary>
    public interface ICloudConfigurationProvider
    {
        string DefaultRegion { get; }
        string FederalRegion { get; }
        string ManagementServiceName { get; }
        string ModelServiceName { get; }
        string ModelPermissionsServiceName { get; }
        string VersioningServiceName { get; }
        string GatewayServiceName { get; }
        string DocsServiceName { get; }
        string S3BucketRegionKey { get; }

        RevitCloudClientSettingsWrapper GetCloudSettings();
        Task<UriFragment> GetServiceEndpointAsync(string geoRegionName, string servicename);
        bool HasRevitConfiguration();
        Task<RevitConfiguration> GetRevitConfigurationAsync();
        Task<string> GetPubNubOriginAsync();
        Task<string> GetLafOriginAsync();
        Task<int> GetModelHistoryPageSizeAsync();
        Task<string> GetUpsOriginAsync();
        Task<bool> GetIsInsightEnabledAsync();
        Task<UriFragment> GetInsightEndpointAsync();
        Task<UriFragment> GetInsightHealthEndpointAsync();
        Task<IEnumerable<UriFragment>> GetInsightSupportURLsAsync();
    }
}
