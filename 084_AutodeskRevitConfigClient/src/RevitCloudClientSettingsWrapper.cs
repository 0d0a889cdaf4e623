/*
 * Looks up service addresses and S3 settings in a Revit configuration that an
 * IRvtConfigSettingsAccessor fetches and parses. Every public getter goes through
 * GetRevitConfigurationAsync, which caches the first parsed configuration in mRvtConfig and reuses
 * it afterwards; a missing fetch result or a failed parse leaves the cache empty, so the next call
 * tries again. Region-based getters turn a geo name into a region name through Rcm.Geomap, then
 * find that region in Rcm.Regions. Endpoints are copied into EndpointElement values, and disposing
 * the wrapper disposes the accessor it was given.
 */
using Autodesk.Revit.Config.Client.Configuration;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Autodesk.Revit.Config.Client
{
    // The wrapper class for the Revit cloud settings. Fields in these settings can change over time.
    // This wrapper can provide the correct return value based on different arguments, internally it handles
    // the difference locally so the caller will not experience the variant.

    public class RevitCloudClientSettingsWrapper : IDisposable
    {
        public static readonly string DefaultRegion = "GLOBAL";
        /// <summary>
        /// GetServiceEndpointAsync compares servicename with these values using exact,
        /// case-sensitive string equality, so a name such as "Model" matches none of them and
        /// yields null.
        /// </summary>
        public static readonly string ManagementServiceName = "mgmt";
        public static readonly string ModelServiceName = "model";
        public static readonly string ModelPermissionsServiceName = "modelPermissions";
        public static readonly string VersioningServiceName = "versioning";
        public static readonly string GatewayServiceName = "gateway";
        public static readonly string S3BucketRegionKey = "Region";
	/// <summary>
	/// GetDataStorageProviderNameAsync tests the mgmt host against this as a plain text prefix: a
	/// host that starts with it selects the file system provider, and any other host selects S3.
	/// </summary>
	private static readonly string c4rLocalStackIPSegmentString = "192.8";
        private static readonly string s3StorageProviderName = "S3";
        private static readonly string fileSystemStorageProviderName = "fileSystem";

        public static readonly int DefaultModelHistoryPageSize = 15000;

        // ctor with reference
        public RevitCloudClientSettingsWrapper(IRvtConfigSettingsAccessor rvtCsa)
        {
            // Rejecting null here lets every later member call mCsa directly.
            mCsa = rvtCsa ?? throw new ArgumentNullException("IRvtConfigSettingsAccessor cannot be null.");
        }

        /// <summary>
        /// The result is meant for the constructor; the wrapper then owns it, because Dispose
        /// disposes the accessor.
        /// </summary>
        public static IRvtConfigSettingsAccessor CreateRevitConfigSettingsFileAccessor(ILogger log)
        {
            return new RvtConfigSettingsFileAccessor(log);
        }
        public static IRvtConfigSettingsAccessor CreateRevitConfigSettingsServiceAccessor(ILogger log, Uri uri)
        {
            // The accessor receives its own HTTP client wrapper, built by the static factory, so
            // callers need not supply one.
            return new RvtConfigSettingsServiceAccessor(log, uri, RvtConfigSettingsServiceAccessor.CreateHttpClientWrapper());
        }

        /// <summary>
        /// Gets the Insight server Endpoint
        /// </summary>
        /// <returns>Insight server Endpoint</returns>
        public async Task<EndpointElement> GetInsightServerEndpointAsync()
        {
            // Stays null when no configuration could be obtained or it has no Insight section.
            EndpointElement endpoint = null;
            var revitConfig = await GetRevitConfigurationAsync().ConfigureAwait(false);
            if (revitConfig != null && revitConfig.Insight != null)
            {
                endpoint = ConvertToEndpointElement(revitConfig.Insight.InsightEndpoints.Server);
            }
            return endpoint;
        }

        /// <summary>
        /// Gets the Insight server health Endpoint
        /// </summary>
        /// <returns>Insight server health Endpoint</returns>
        public async Task<EndpointElement> GetInsightHealthEndpointAsync()
        {
            EndpointElement endpoint = null;
            var revitConfig = await GetRevitConfigurationAsync().ConfigureAwait(false);
            if (revitConfig != null && revitConfig.Insight != null)
            {
                endpoint = ConvertToEndpointElement(revitConfig.Insight.InsightEndpoints.Serverhealth);
            }
            return endpoint;
        }

        /// <summary>
        /// Gets the Endpoints Insight loads content from
        /// </summary>
        /// <returns>Insight support Endpoints, empty when the configuration names none</returns>
        public async Task<IEnumerable<EndpointElement>> GetInsightSupportURLsAsync()
        {
            // Starts empty so callers can enumerate the result without a null check; the
            // configured support URLs are converted in their original order.
            var endpoints = new List<EndpointElement>();
            var revitConfig = await GetRevitConfigurationAsync().ConfigureAwait(false);
            if (revitConfig != null && revitConfig.Insight != null && revitConfig.Insight.SupportUrls != null)
            {
                endpoints.AddRange(revitConfig.Insight.SupportUrls.Select(ConvertToEndpointElement));
            }
            return endpoints;
        }

        /// <summary>
        /// Gets the Twinmotion products Endpoint
	    /// </summary>
        /// <returns>Twinmotion products Endpoint</returns>
        public async Task<EndpointElement> GetTwinmotionProductEndpointAsync()
        {
            // Stays null when no configuration could be obtained or it has no Twinmotion section.
            EndpointElement endpoint = null;
            var revitConfig = await GetRevitConfigurationAsync().ConfigureAwait(false);
            if (revitConfig != null && revitConfig.TwinmotionEndpoints != null)
            {
                endpoint = ConvertToEndpointElement(revitConfig.TwinmotionEndpoints.Products);
            }
            return endpoint;
        }

        /// <summary>
        /// Gets the Twinmotion Datasmith Endpoint
        /// </summary>
        /// <returns>Twinmotion Datasmith Endpoint</returns>
        public async Task<EndpointElement> GetTwinmotionDatasmithEndpointAsync()
        {
            EndpointElement endpoint = null;
            var revitConfig = await GetRevitConfigurationAsync().ConfigureAwait(false);
            if (revitConfig != null && revitConfig.Insight != null)
            {
                endpoint = ConvertToEndpointElement(revitConfig.TwinmotionEndpoints.Datasmith);
            }
            return endpoint;
        }

        // Gets the service endpoint URL according to the geographic information of the model.
        // servicename are those big five endpoints.
        public async Task<EndpointElement> GetServiceEndpointAsync(string geoRegionName, string servicename)
        {
            // Stays null when the region lookup fails or servicename matches none of the five
            // constants, and either case leads to the not-found branch below.
            EndpointElement endpoint = null;
            var region = await GetRegionFromRevitConfigurationAsync(geoRegionName).ConfigureAwait(false);
            if (region != null)
            {
                if (servicename == ModelServiceName)
                {
                    endpoint = ConvertToEndpointElement(region.Endpoints.Model);
                }
                else if (servicename == ModelPermissionsServiceName)
                {
                    endpoint = ConvertToEndpointElement(region.Endpoints.ModelPermissions);
                }
                else if (servicename == ManagementServiceName)
                {
                    endpoint = ConvertToEndpointElement(region.Endpoints.Mgmt);

                }
                else if (servicename == VersioningServiceName)
                {
                    endpoint = ConvertToEndpointElement(region.Endpoints.Versioning);
                }
                else if (servicename == GatewayServiceName)
                {
                    endpoint = ConvertToEndpointElement(region.Endpoints.Gateway);
                }
            }

            if (endpoint != null)
            {
                // Nothing is logged unless the accessor supplies a logger.
                if (mCsa.GetLogger() != null)
                {
                    // reduce logging when that endpoint has been already logged
                    var uri = new UriBuilder(endpoint.Scheme, endpoint.Host, endpoint.Port, endpoint.Path).Uri;
                    // The key combines region and service, for example "R1:model", so the same
                    // service in two regions is tracked separately.
                    var fullSvrName = string.Format("{0}:{1}", geoRegionName, servicename);
                    // A message is logged the first time a key is seen and again only when its
                    // resolved URI changes, so repeated calls with the same result stay silent.
                    if (!mEndpointsUriCacheForLogging.Keys.Contains(fullSvrName) ||
                        (mEndpointsUriCacheForLogging.Keys.Contains(fullSvrName) && mEndpointsUriCacheForLogging[fullSvrName] != uri.ToString()))
                    {
                        mEndpointsUriCacheForLogging[fullSvrName] = uri.ToString();
                        mCsa.GetLogger().LogMessage("Find " + servicename + " endpoint of region " + geoRegionName + " : " + uri.ToString());
                    }
                }
                return endpoint;
            }
            else
            {
                mCsa.GetLogger()?.LogMessage(string.Format("Cannot find " + servicename + " endpoint of region " + geoRegionName));
                return null;
            }
        }
        public async Task<RevitConfiguration> GetRevitConfigurationAsync()
        {
            // mRvtConfig is assigned only after a successful parse, so once it is set, the
            // accessor is never asked for data again.
            if (mRvtConfig != null)
            {
                return mRvtConfig;
            }

            var jsonConfigData = await mCsa.GetConfigSettingsDataAsync().ConfigureAwait(false);
            // A null result is not cached, so the next call fetches again.
            if (jsonConfigData == null)
            {
                return null;
            }

            // Parse the Revit config data
            try
            {
                // The assignment comes after ParseData returns, so a parse that throws leaves the
                // cache unset.
                mRvtConfig = mCsa.ParseData(jsonConfigData);
                return mRvtConfig;
            }
            catch (Exception ex)
            {
                // The error is logged and turned into null rather than rethrown, so the getters
                // return null or empty values instead of failing.
                var message = Utils.GetExceptionMessage(ex);
                mCsa.GetLogger()?.LogMessage($"Fail to parse revit config from service: Exception {message}");
                return null;
            }
        }

        public async Task<string> GetS3BucketNameAsync(string geoRegionName)
        {
            var region = await GetRegionFromRevitConfigurationAsync(geoRegionName).ConfigureAwait(false);
            // The null-conditional covers two cases: a failed region lookup, and a region that has
            // no optional s3 section.
            if (region?.S3 != null)
            {
                return region.S3.BucketName;
            }
            mCsa.GetLogger()?.LogMessage("Fail to get s3 bucket name.");
            // An empty string, not null, signals that the region or its s3 section was not found.
            return string.Empty;
        }

        // Get Revit AWS S3 region.
        public async Task<string> GetS3BucketRegionAsync(string geoRegionName)
        {
            var region = await GetRegionFromRevitConfigurationAsync(geoRegionName).ConfigureAwait(false);
            if (region?.S3 != null)
            {
                return region.S3.Region;
            }
            mCsa.GetLogger()?.LogMessage("Fail to get s3 bucket region.");
            return string.Empty;
        }

        // Get Revit AWS S3 stream template.
        public async Task<string> GetS3StreamTemplateAsync(string geoRegionName)
        {
            var region = await GetRegionFromRevitConfigurationAsync(geoRegionName).ConfigureAwait(false);
            if (region?.S3 != null)
            {
                return region.S3.StreamTemplate;
            }
            mCsa.GetLogger()?.LogMessage("Fail to get s3 stream template.");
            return string.Empty;
        }

        /// <summary>
        /// Get the Data Storage Provider Name based on region
        /// </summary>
        /// <param name="geoRegionName">model state region info</param>
        /// <returns>the storage provider name</returns>
        public async Task<string> GetDataStorageProviderNameAsync(string geoRegionName)
        {
            var region = await GetRegionFromRevitConfigurationAsync(geoRegionName).ConfigureAwait(false);
            // A failed region lookup falls through to S3, so S3 is the default whenever the region
            // is unknown.
            if (region != null && region.Endpoints.Mgmt.Host.StartsWith(c4rLocalStackIPSegmentString))
            {
                return fileSystemStorageProviderName;
            }

            return s3StorageProviderName;
        }

        /// <summary>
        /// This only reports whether a parsed configuration is cached; it does not fetch one.
        /// </summary>
        public bool AcquiredRevitConfiguration()
        {
            return mRvtConfig != null;
        }
        #region disposable

        #region IDisposable Support
        //Check to see if Dispose has already been called
        private bool disposedValue;

        //Protected implementation of Dispose pattern
        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes later calls no-ops, and the accessor is released only on the
            // explicit Dispose path.
            if (!disposedValue && disposing)
            {
                disposedValue = true;
                mCsa?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion

        /// <summary>
        /// The first match wins at each step. For example, the geo entry {Name "X", Region "R1"}
        /// plus the region named "R1" returns that region, while a geo name with no entry returns
        /// null.
        /// </summary>
        private async Task<Region> GetRegionFromRevitConfigurationAsync(string geoname)
        {
            var rvtConfig = await GetRevitConfigurationAsync().ConfigureAwait(false);
            if (rvtConfig != null)
            {
                var regionName = rvtConfig.Rcm.Geomap.Where(x => x.Name == geoname).Select(x => x.Region).FirstOrDefault();
                // regionName is null when no geomap entry has this name.
                if (regionName == null)
                {
                    mCsa.GetLogger()?.LogMessage("Cannot find the " + geoname + " in Revit Cloud settings, probably due to a new region added.");
                }
                else
                {
                    // A region name found in the geomap but missing from the regions list is
                    // logged as an inconsistency in the configuration.
                    var region = rvtConfig.Rcm.Regions.Where(r => r.Name == regionName).FirstOrDefault();
                    if (region != null)
                    {
                        return region;
                    }
                    else
                    {
                        mCsa.GetLogger()?.LogMessage(regionName + " in region part doesn't match the one " + geoname + " in Geo map part in Revit Cloud Settings, which should not happen!");
                    }
                }
            }
            else
            {
                mCsa.GetLogger()?.LogMessage("Revit Configuration is null.");
            }

            // Every failure path reaches this line, so a failed lookup logs both a specific
            // message and this one.
            mCsa.GetLogger()?.LogMessage("Failed to execute GetRegionFromRevitConfiguration, return null.");
            return null;
        }

        private static EndpointElement ConvertToEndpointElement(Endpoint ep)
        {
            // A missing port becomes -1, and UriBuilder reads -1 as the scheme's default port when
            // GetServiceEndpointAsync builds its log URI.
            return new EndpointElement() { Host = ep.Host, Port = ep.Port != null ? (int)ep.Port : -1, Scheme = ep.Scheme, Path = ep.Path };
        }

        private readonly IRvtConfigSettingsAccessor mCsa;
        /// <summary>
        /// Maps a "geo:service" key to the URI string last logged for it, which keeps repeated
        /// lookups from being logged again.
        /// </summary>
        private readonly Dictionary<string, string> mEndpointsUriCacheForLogging = new Dictionary<string, string>();
        /// <summary>
        /// Holds the parsed configuration; it is null until a parse succeeds and is never cleared
        /// afterwards.
        /// </summary>
        private RevitConfiguration mRvtConfig;
    }
}
