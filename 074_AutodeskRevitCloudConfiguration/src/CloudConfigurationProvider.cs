/*
 * Resolves cloud service endpoints and the Revit cloud configuration. A shared settings wrapper is
 * built lazily, either from a local file when the debug switch is on or from a remote
 * configuration service whose URI comes from app settings or the CloudFront default.
 * GetCloudSettings is the only place the wrapper is created, under a lock; endpoint and
 * configuration getters go through it. The Insight getters read the field directly. Failures are
 * written to the Revit journal and returned as null or false instead of being thrown. After each
 * endpoint lookup, RecordAdpInfo reports the download status, skipping repeats of the same status.
 */
using Autodesk.Http;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Config.Client;
using Autodesk.Revit.Config.Client.Configuration;
using System;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;

namespace Autodesk.Revit.CloudConfiguration
{
    public class CloudConfigurationProvider : ICloudConfigurationProvider
    {
        private readonly ControlledApplication _revitApp;
        private readonly ILogger _logger;
        public string DefaultRegion { get { return "GLOBAL"; } }
        public string FederalRegion { get { return "FEDRAMP"; } }

        public string ManagementServiceName { get { return "mgmt"; } }
        public string ModelServiceName { get { return "model"; } }
        public string ModelPermissionsServiceName { get { return "modelPermissions"; } }
        public string VersioningServiceName { get { return "versioning"; } }
        public string GatewayServiceName { get { return "gateway"; } }
        public string DocsServiceName { get { return "docs"; } }
        public string S3BucketRegionKey { get { return "Region"; } }

        /// <summary>
        /// Configuration service URI. GetCloudSettings resets it and may override it, and
        /// RecordAdpInfo passes it to OutputAdp with the status.
        /// </summary>
        private Uri sUri = AwsEnvironment.CloudFrontUri;
        /// <summary>
        /// Last status message handed to OutputAdp, compared in RecordAdpInfo so an unchanged
        /// status is not output again; empty until the first report.
        /// </summary>
        private string AdpInfo = string.Empty;
        private readonly string AdpInfoDownloadSucceed = "Download cloud configuration settings successfully.";
        /// <summary>
        /// Guards AdpInfo updates, separate from sLockObj so status recording never waits on
        /// wrapper creation.
        /// </summary>
        readonly object sLockObjForAdp = new object();
        private RevitCloudClientSettingsWrapper rvtCloudSettingsWrapper;
        /// <summary>
        /// Serialises wrapper creation in GetCloudSettings.
        /// </summary>
        readonly object sLockObj = new object();
        public CloudConfigurationProvider(ControlledApplication revitApp, ILogger logger)
        {
            _revitApp = revitApp;
            _logger = logger;
        }

        /// <summary>
        /// Cached federal check: null until IsFederalEnvironment caches a result.
        /// </summary>
        bool? isFedRampEnabled;

        
        /// <summary>
        /// Returns the cached answer when present; otherwise asks the AdWebServices singleton
        /// whether its environment is FedRAMP.
        /// </summary>
        internal bool IsFederalEnvironment()
        {
            if (isFedRampEnabled.HasValue)
            {
                return isFedRampEnabled.Value;
            }

            try
            {
                var adpInstance = AdWebServicesBase.GetInstance();
                // A null instance returns false without caching, so the next call checks again.
                if (adpInstance == null)
                {
                    _revitApp.WriteJournalComment("IsFederalEnvironment failed due to null AdWebServicesBase", false);
                    return false;
                }

                isFedRampEnabled = adpInstance.Environment == AdWebServicesEnvironment.FedRAMP;
            }
            catch (Exception e)
            {
                // A throwing lookup caches false, so later calls skip the lookup and return false
                // at once.
                isFedRampEnabled = false;
                _revitApp.WriteJournalComment("IsFederalEnvironment failed due to " + e.ToString(), false);
                return false;
            }

            return isFedRampEnabled.Value;
        }

        /// <summary>
        /// Double-checked locking: the unlocked check avoids the lock once configuration is
        /// acquired. A wrapper that exists but has not acquired configuration fails both checks, so
        /// a new wrapper replaces it on the next call.
        /// </summary>
        public RevitCloudClientSettingsWrapper GetCloudSettings()
        {
            if (HasRevitConfiguration())
            {
                return this.rvtCloudSettingsWrapper;
            }

            lock (this.sLockObj)
            {
                // Checked again inside the lock because another thread may have finished building
                // the wrapper while this one waited.
                if (HasRevitConfiguration())
                {
                    return this.rvtCloudSettingsWrapper;
                }

                // In debug mode the settings come from a local file accessor and sUri is left as
                // it is.
                if (Autodesk.Revit.DB.Collaborate.DebugModeInterface.readEndpointConfigFromFile())
                {
                    this.rvtCloudSettingsWrapper = new RevitCloudClientSettingsWrapper(RevitCloudClientSettingsWrapper.CreateRevitConfigSettingsFileAccessor(_logger));
                }
                else
                {
                    string endPointString = string.Empty;
                    try
                    {
                        // Resetting to the default first means a missing or empty setting falls
                        // back to CloudFront rather than keeping an earlier override.
                        this.sUri = AwsEnvironment.CloudFrontUri;
                        endPointString = ConfigurationManager.AppSettings["ServiceConfigEndpoint"];
                        if (!string.IsNullOrEmpty(endPointString))
                        {
                            // An invalid value such as "not a uri" throws UriFormatException,
                            // which the catch logs, leaving sUri at the default set just above.
                            this.sUri = new Uri(endPointString);
                        }
                    }
                    catch (Exception e)
                    {
                        _revitApp.WriteJournalComment("Fail to settings item 'ServiceConfigEndpoint': '" + endPointString + "' from Revit configuration.", false);
                        _revitApp.WriteJournalComment(e.Message, false);
                    }

                    // Built outside the try, so a wrapper is created even when reading the setting
                    // failed.
                    this.rvtCloudSettingsWrapper = new RevitCloudClientSettingsWrapper(RevitCloudClientSettingsWrapper.CreateRevitConfigSettingsServiceAccessor(_logger, this.sUri));
                }

                return this.rvtCloudSettingsWrapper;
            }
        }

        /// <summary>
        /// Looks up a service endpoint by region and service name, such as DefaultRegion with
        /// ModelServiceName. In a federal environment the caller's region is replaced, so "GLOBAL"
        /// becomes "FEDRAMP".
        /// </summary>
        public async Task<UriFragment> GetServiceEndpointAsync(string geoRegionName, string servicename) 
        {
            try
            {
                if(IsFederalEnvironment())
                {
                    geoRegionName = FederalRegion;
                    _revitApp.WriteJournalComment("Federal environment detected", false);
                }

                var settings = GetCloudSettings();
                // Returns null when no settings are available.
                if (settings != null)
                {
                    var endpointElement = await settings.GetServiceEndpointAsync(geoRegionName, servicename).ConfigureAwait(false);
                    return ConvertToUriFragment(endpointElement);
                }
            }
            catch(Exception e)
            {
                _revitApp.WriteJournalComment("GetServiceEndpointAsync failed due to " + e.ToString(), false);
            }
            finally
            {
                // Runs on success, failure and null settings alike, so every lookup reports the
                // download status.
                RecordAdpInfo();
            }

            return null;
        }

        /// <summary>
        /// Copies only host, port, path and scheme into the returned fragment.
        /// </summary>
        private UriFragment ConvertToUriFragment(EndpointElement endpointElement)
        {
            return new UriFragment()
            {
                Host = endpointElement.Host,
                Port = endpointElement.Port,
                Path = endpointElement.Path,
                Scheme = endpointElement.Scheme,
            };
        }

        /// <summary>
        /// True only when a wrapper exists and reports that it has acquired the Revit
        /// configuration.
        /// </summary>
        public bool HasRevitConfiguration()
        {
            return (rvtCloudSettingsWrapper != null) && (rvtCloudSettingsWrapper.AcquiredRevitConfiguration());
        }

        /// <summary>
        /// Shared entry for the configuration-based getters below. Errors are journaled and yield
        /// null, which they treat as "not available".
        /// </summary>
        public async Task<RevitConfiguration> GetRevitConfigurationAsync()
        {
            try
            {
                var settings = GetCloudSettings();
                if (settings != null)
                {
                    return await settings.GetRevitConfigurationAsync().ConfigureAwait(false);
                }
            }
            catch(Exception e)
            {
                _revitApp.WriteJournalComment("GetRevitConfigurationAsync failed due to " + e.ToString(), false);
            }

            return null;
        }

        /// <summary>
        /// The PubNub, LAF and UPS origin getters follow one pattern: null configuration gives
        /// null, otherwise the origin is read from the configuration.
        /// </summary>
        public async Task<string> GetPubNubOriginAsync()
        {
            var revitCloudConfiguration = await GetRevitConfigurationAsync().ConfigureAwait(false);
            if (revitCloudConfiguration != null)
            {
                return revitCloudConfiguration.GetPubNubOrigin();
            }

            return null;
        }

        public async Task<string> GetLafOriginAsync()
        {
            var revitCloudConfiguration = await GetRevitConfigurationAsync().ConfigureAwait(false);
            if (revitCloudConfiguration != null)
            {
                return revitCloudConfiguration.GetLafOrigin();
            }

            return null;

        }
        public async Task<int> GetModelHistoryPageSizeAsync()
        {
            var revitCloudConfiguration = await GetRevitConfigurationAsync().ConfigureAwait(false);
            // No null check is needed: after a failed configuration fetch the extension method
            // returns the default page size.
            return revitCloudConfiguration.GetModelHistoryPageSize();
        }

        public async Task<string> GetUpsOriginAsync()
        {
            var revitCloudConfiguration = await GetRevitConfigurationAsync().ConfigureAwait(false);
            if (revitCloudConfiguration != null)
            {
                return revitCloudConfiguration.GetUpsOrigin();
            }

            return null;
        }

        /// <summary>
        /// Insight is reported as disabled when no configuration could be fetched.
        /// </summary>
        public async Task<bool> GetIsInsightEnabledAsync()
        {
            var revitCloudConfiguration = await GetRevitConfigurationAsync().ConfigureAwait(false);
            if (revitCloudConfiguration == null)
                return false;

            return revitCloudConfiguration.GetInsightEnabled();
        }

        /// <summary>
        /// Uses rvtCloudSettingsWrapper without GetCloudSettings. If the field is still null, the
        /// resulting exception is caught and logged, and null is returned.
        /// </summary>
        public async Task<UriFragment> GetInsightEndpointAsync()
        {
            try
            {
                var endpointElement = await rvtCloudSettingsWrapper.GetInsightServerEndpointAsync().ConfigureAwait(false);
                return ConvertToUriFragment(endpointElement);
            }
            catch(Exception e)
            {
                _revitApp.WriteJournalComment("GetInsightEndpointAsync failed due to " + e.ToString(), false);
            }

            return null;
        }

        /// <summary>
        /// Same pattern as GetInsightEndpointAsync, for the health-check endpoint.
        /// </summary>
        public async Task<UriFragment> GetInsightHealthEndpointAsync()
        {
            try
            {
                var endpointElement = await rvtCloudSettingsWrapper.GetInsightHealthEndpointAsync().ConfigureAwait(false);
                return ConvertToUriFragment(endpointElement);
            }
            catch(Exception e)
            {
                _revitApp.WriteJournalComment("GetInsightHealthEndpointAsync failed due to " + e.ToString(), false);
            }

            return null;
        }

        public async Task<System.Collections.Generic.IEnumerable<UriFragment>> GetInsightSupportURLsAsync()
        {
            try
            {
                var endpointElements = await rvtCloudSettingsWrapper.GetInsightSupportURLsAsync().ConfigureAwait(false);
                // Select is deferred: each element is converted when the caller enumerates the
                // result, after this try block has exited.
                return endpointElements.Select(ConvertToUriFragment);
            }
            catch(Exception e)
            {
                _revitApp.WriteJournalComment("GetInsightSupportURLsAsync failed due to " + e.ToString(), false);
            }

            return null;
        }

        /// <summary>
        /// Outputs the configuration download status together with sUri. It does nothing in debug
        /// file mode. Success is recorded as AdpDownloadSucceed; otherwise the journal logger's
        /// status detail is recorded.
        /// </summary>
        private void RecordAdpInfo()
        {
            if (!Autodesk.Revit.DB.Collaborate.DebugModeInterface.readEndpointConfigFromFile())
            {
                try
                {
                    // These early returns are unlocked fast paths. They skip output when the
                    // status already recorded matches the current one: success after success, or
                    // the same logger detail after a failure.
                    if (HasRevitConfiguration())
                    {
                        if (AdpInfo == AdpInfoDownloadSucceed)
                        {
                            return;
                        }
                    }
                    else if (AdpInfo == ((_logger as JournalLogger)?.DownloadRevitCloudConfigStatusAndDetailInfo))
                    {
                        return;
                    }

                    // The status is decided again under the lock because configuration may have
                    // been acquired since the unlocked checks.
                    lock (this.sLockObjForAdp)
                    {
                        if (HasRevitConfiguration())
                        {
                            AdpInfo = AdpInfoDownloadSucceed;
                        }
                        else
                        {
                            // "Unknown" is recorded when the logger is not a JournalLogger or has
                            // no status detail.
                            AdpInfo = (_logger as JournalLogger)?.DownloadRevitCloudConfigStatusAndDetailInfo ?? "Unknown";
                        }
                    }

                    // Called outside the lock, so two threads that both pass the unlocked checks
                    // may each output the same status.
                    RevitCloudConfigADPInfo.OutputAdp(AdpInfo, sUri.AbsoluteUri);
                }
                catch (Exception e)
                {
                    _revitApp.WriteJournalComment("RecordDownloadRevitCloudConfigStatus failed due to " + e.ToString(), false);
                }
            }
        }
    }
}
