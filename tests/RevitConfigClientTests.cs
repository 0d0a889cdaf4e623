/*
 * Tests the configuration client by calling provider and settings methods by name through a
 * TestHost session, against a local server that Serve starts with an edited copy of the shared
 * configuration. Config, Serve, Provider and Manifest come from CloudConfigurationTests through
 * using static, and the collection attribute keeps these tests from running in parallel with the
 * others in that collection. session.Run returns each result serialized as JSON: strings come back
 * quoted, a missing result as "null" and a Uri as an object.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.CloudConfigurationTests;

namespace Tests
{
    /// <summary>The configuration client, joined through the cloud configuration provider that hands out its settings.</summary>
    [Collection("CloudConfiguration")]
    public class RevitConfigClientTests
    {
        /// <summary>
        /// Prefix for methods on the settings object the provider hands out, so Settings +
        /// "Name:Arg" calls Name on it with the argument after the colon.
        /// </summary>
        private const string Settings = Provider + "GetCloudSettings.";

        [Fact]
        public void StorageSettingsOfARegionComeFromItsGeomapEntry()
        {
            var config = Config();
            // Moves the second region's management host onto an address that the EMEA
            // storage-provider check below treats as the local stack.
            config["rcm"]["regions"][1]["endpoints"]["mgmt"]["host"] = "192.80.0.9";
            using (Serve(config))
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                Assert.Equal("\"models-us\"", session.Run(Settings + "GetS3BucketNameAsync:GLOBAL"));
                Assert.Equal("\"eu-west-1\"", session.Run(Settings + "GetS3BucketRegionAsync:EMEA"));
                Assert.Equal("\"streams/{0}\"", session.Run(Settings + "GetS3StreamTemplateAsync:US"));
                Assert.Equal("\"S3\"", session.Run(Settings + "GetDataStorageProviderNameAsync:US"));
                // A management host on the local stack's addresses stores in the file system.
                Assert.Equal("\"fileSystem\"", session.Run(Settings + "GetDataStorageProviderNameAsync:EMEA"));
                // A default port serializes as -1 and an absent path as null.
                Assert.Equal("{\"Scheme\":\"https\",\"Host\":\"datasmith.example\",\"Port\":-1,\"Path\":null}", session.Run(Settings + "GetTwinmotionDatasmithEndpointAsync"));
            }
        }

        [Fact]
        public void UnknownRegionOrUnmatchedGeomapFindsNothing()
        {
            var config = Config();
            // The third geomap entry now names a region that no longer matches EMEA, so the EMEA
            // bucket lookup below finds nothing and logs the mismatch.
            config["rcm"]["geomap"][2]["region"] = "eu-central";
            var output = new StringWriter();
            using (Serve(config))
            using (var session = TestHost.Start(output, Manifest))
            {
                // An unknown region yields a JSON null and a log line, not an exception.
                Assert.Equal("null", session.Run(Provider + "GetServiceEndpointAsync:APAC,model"));
                Assert.Contains("Cannot find the APAC in Revit Cloud settings", output.ToString());
                // An unmatched geomap gives an empty string, not null.
                Assert.Equal("\"\"", session.Run(Settings + "GetS3BucketNameAsync:EMEA"));
                Assert.Contains("eu-central in region part doesn't match the one EMEA", output.ToString());
            }
        }

        [Fact]
        public void ConfigurationMissingARequiredSectionIsNotAcquired()
        {
            var config = Config();
            // Removing a required section makes the whole download fail to parse, so no
            // configuration is kept.
            config.Remove("laf");
            var output = new StringWriter();
            using (var server = Serve(config))
            using (var session = TestHost.Start(output, Manifest))
            {
                Assert.Equal("null", session.Run(Provider + "GetLafOriginAsync"));
                Assert.Equal("false", session.Run(Provider + "HasRevitConfiguration"));
                Assert.Contains("Fail to parse revit config from service: Exception Required property 'laf' not found in JSON", output.ToString());
                // A failed parse is not kept: the next call downloads again.
                session.Run(Provider + "GetPubNubOriginAsync");
                // The server counts requests, and 2 shows the second call fetched the
                // configuration again instead of reusing a cached failure.
                Assert.Equal(2, server.Requests);
            }
        }

        [Fact]
        public void ARegionWithoutStorageSettingsStillLoads()
        {
            var config = Config();
            ((JObject)config["rcm"]["regions"][1]).Remove("s3");
            // A region without an s3 section still parses: its endpoint is returned, its bucket
            // name is empty, and other regions keep their buckets.
            using (Serve(config))
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                Assert.Equal("{\"Scheme\":\"https\",\"Host\":\"model.eu.example\",\"Port\":-1,\"Path\":null}", session.Run(Provider + "GetServiceEndpointAsync:EMEA,model"));
                Assert.Equal("\"\"", session.Run(Settings + "GetS3BucketNameAsync:EMEA"));
                Assert.Equal("\"models-us\"", session.Run(Settings + "GetS3BucketNameAsync:US"));
            }
        }
    }
}
