/*
 * Checks the cloud configuration add-in against a configuration served locally from the example
 * file. Serve writes the file under a temporary folder at the endpoint's path and starts a
 * ConfigServer on that root, so the add-in's download reaches it at the configured address. Calls
 * go through the host as provider method names, with any arguments after the colon, and results
 * come back as JSON text. Several tests change static state, such as download records, the
 * environment, the debug switch and the cache file, and clear it first or restore it in finally
 * blocks.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB.Collaborate;
using CloudConfigService;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The configuration service's port and the host's switches are shared, so these tests run one at a time.</summary>
    [CollectionDefinition("CloudConfiguration")]
    public class CloudConfigurationCollection
    {
    }

    [Collection("CloudConfiguration")]
    public class CloudConfigurationTests
    {
        /// <summary>
        /// Prefix of the provider's method names in a host command. The method name and any
        /// arguments follow it.
        /// </summary>
        internal const string Provider = "ICloudConfigurationProvider.";
        internal const string Manifest = "Autodesk.Revit.CloudConfiguration";

        /// <summary>
        /// Address from the test's app settings. Serve maps its path to a file, and the cache file
        /// name is built from it.
        /// </summary>
        internal static Uri Endpoint => new Uri(ConfigurationManager.AppSettings["ServiceConfigEndpoint"]);

        /// <summary>The example configuration, which a test may change before it is served.</summary>
        internal static JObject Config() =>
            JObject.Parse(File.ReadAllText(Path.Combine(Host.HostSession.AddInsFolder, "..", "examples", "cloudconfig", "155b01e6d2", "config.json")));

        /// <summary>Serves the configuration at the address of the tests' setting, as the cloud service does.</summary>
        internal static ConfigServer Serve(JObject config)
        {
            // A new folder on each call, so a configuration changed by one test isn't served to
            // another.
            var root = Path.Combine(Path.GetTempPath(), "cloudconfig-" + Guid.NewGuid().ToString("N"));
            // The endpoint's path without its leading slash, placed under the root: a path
            // /a/b.json becomes root/a/b.json.
            var file = Path.Combine(root, Endpoint.AbsolutePath.TrimStart('/'));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, config.ToString());
            // The server is started before it is returned, and the caller's using block disposes
            // it.
            var server = new ConfigServer(root, Endpoint);
            server.Start();
            return server;
        }

        [Fact]
        public void ServiceEndpointComesFromTheDownloadedConfiguration()
        {
            var output = new StringWriter();
            // The records are static and kept across sessions, so they are cleared before they are
            // counted.
            RevitCloudConfigADPInfo.Records.Clear();
            using (Serve(Config()))
            using (var session = TestHost.Start(output, Manifest))
            {
                // Each result is an endpoint as JSON, chosen by the region and service name after
                // the colon.
                Assert.Equal("{\"Scheme\":\"https\",\"Host\":\"model.eu.example\",\"Port\":-1,\"Path\":null}", session.Run(Provider + "GetServiceEndpointAsync:EMEA,model"));
                Assert.Equal("{\"Scheme\":\"http\",\"Host\":\"localhost\",\"Port\":48087,\"Path\":\"api/v1\"}", session.Run(Provider + "GetServiceEndpointAsync:GLOBAL,mgmt"));
            }
            Assert.Contains("extended API: registers ICloudConfigurationProvider as CloudConfigurationProvider", output.ToString());
            // The download status is reported once, not again for the second lookup.
            Assert.Equal(new[] { ("Download cloud configuration settings successfully.", Endpoint.AbsoluteUri) }, RevitCloudConfigADPInfo.Records);
        }

        [Fact]
        public void ConfigurationValuesAreReadFromTheSameDownload()
        {
            using (var server = Serve(Config()))
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                Assert.Equal("\"https://home.example\"", session.Run(Provider + "GetLafOriginAsync"));
                Assert.Equal("\"pubsub.example\"", session.Run(Provider + "GetPubNubOriginAsync"));
                Assert.Equal("\"https://profile.example\"", session.Run(Provider + "GetUpsOriginAsync"));
                Assert.Equal("500", session.Run(Provider + "GetModelHistoryPageSizeAsync"));
                Assert.Equal("true", session.Run(Provider + "HasRevitConfiguration"));
                // Five values need only one request, because the downloaded configuration is kept
                // and read again for each call.
                Assert.Equal(1, server.Requests);
            }
        }

        [Fact]
        public void InsightEndpointsNeedTheSettingsToBeFetchedFirst()
        {
            var output = new StringWriter();
            using (Serve(Config()))
            using (var session = TestHost.Start(output, Manifest))
            {
                // Asked first, the insight endpoint comes back null, and the failure is logged
                // rather than thrown.
                Assert.Equal("null", session.Run(Provider + "GetInsightEndpointAsync"));
                Assert.Contains("GetInsightEndpointAsync failed due to System.NullReferenceException", output.ToString());
                // Once GetIsInsightEnabledAsync has run, the health endpoint and the support URLs
                // return values.
                Assert.Equal("true", session.Run(Provider + "GetIsInsightEnabledAsync"));
                Assert.Equal("{\"Scheme\":\"https\",\"Host\":\"insight.example\",\"Port\":-1,\"Path\":\"health\"}", session.Run(Provider + "GetInsightHealthEndpointAsync"));
                Assert.Equal("[{\"Scheme\":\"https\",\"Host\":\"cdn.insight.example\",\"Port\":-1,\"Path\":null}]", session.Run(Provider + "GetInsightSupportURLsAsync"));
            }
        }

        [Fact]
        public void FederalEnvironmentAlwaysUsesTheFederalRegion()
        {
            // The environment is a process-wide singleton, so it is set back to production in
            // finally, whatever the outcome.
            AdWebServicesBase.GetInstance().Environment = AdWebServicesEnvironment.FedRAMP;
            try
            {
                using (Serve(Config()))
                using (var session = TestHost.Start(new StringWriter(), Manifest))
                {
                    // EMEA is asked for, yet the federal host is returned.
                    Assert.Contains("mgmt.gov.example", session.Run(Provider + "GetServiceEndpointAsync:EMEA,mgmt"));
                }
            }
            finally
            {
                AdWebServicesBase.GetInstance().Environment = AdWebServicesEnvironment.Production;
            }
        }

        [Fact]
        public void DebugModeReadsTheLocalFileAndReportsNoDownload()
        {
            // Static switch that makes the add-in read its configuration from a local file instead
            // of the service, so no server is started here.
            DebugModeInterface.EndpointConfigFromFile = true;
            RevitCloudConfigADPInfo.Records.Clear();
            string file = null;
            try
            {
                using (var session = TestHost.Start(new StringWriter(), Manifest))
                {
                    // The file is looked up beside the client library, wherever the test runner put it.
                    var client = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "Autodesk.Revit.Config.Client");
                    // The file name comes from the app settings and is placed next to the client
                    // library. It is written after the session starts but before the first call
                    // reads it.
                    file = Path.Combine(Path.GetDirectoryName(client.Location), ConfigurationManager.AppSettings["ServiceConfigLocation"]);
                    File.WriteAllText(file, Config().ToString());
                    Assert.Contains("\"Port\":48087", session.Run(Provider + "GetServiceEndpointAsync:US,gateway"));
                }
                // Reading a local file adds no download record.
                Assert.Empty(RevitCloudConfigADPInfo.Records);
            }
            finally
            {
                DebugModeInterface.EndpointConfigFromFile = false;
                if (file != null)
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void FailedDownloadFallsBackToTheCachedCopy()
        {
            // The cache name is the endpoint's local path with slashes turned into underscores,
            // under the configured cache folder. It is deleted first, so the file checked below
            // must come from this download.
            var cache = Path.GetFullPath(Path.Combine(ConfigurationManager.AppSettings["ConfigCacheFolder"], Endpoint.LocalPath.TrimStart('/').Replace('/', '_')));
            File.Delete(cache);
            using (Serve(Config()))
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                session.Run(Provider + "GetLafOriginAsync");
            }
            // The successful download left a cached copy.
            Assert.True(File.Exists(cache));
            var output = new StringWriter();
            RevitCloudConfigADPInfo.Records.Clear();
            // No server now: every try is refused, then the cached copy is read.
            using (var session = TestHost.Start(output, Manifest))
            {
                Assert.Equal("\"https://home.example\"", session.Run(Provider + "GetLafOriginAsync"));
                Assert.Contains("journal: Fail to download revit config from service", output.ToString());
                // Five retry lines come before the fallback to the cache.
                Assert.Equal(5, output.ToString().Split('\n').Count(line => line.Contains("Get Service Settings Retry")));
            }
            // Removed so that later tests start without a cache.
            File.Delete(cache);
        }
    }
}
