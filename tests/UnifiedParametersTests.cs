/*
 * Loads the add-in named by the manifest into the test host and checks what it does: commands run
 * on a model holding one wall and stop at the picker's window, the page origin is read from the
 * cloud configuration, and analytics lines are written to the captured output. Each test starts
 * its own session. Where output is checked, it is read after the session is disposed, so the
 * asserts see everything the session wrote.
 */
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnifiedParameters;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in the same collection never run in parallel with one another, so these do not overlap
    /// with other tests that serve or read the cloud configuration.
    /// </summary>
    [Collection("CloudConfiguration")]
    public class UnifiedParametersTests
    {
        private const string Manifest = "UnifiedParameters";

        /// <summary>
        /// Builds the JSON of a single wall with id 1 and one parameter, Width, which the picker
        /// later reports as a name already taken.
        /// </summary>
        private static JObject Wall() => JObject.FromObject(new { id = 1, @class = "Element", category = "OST_Walls", name = "Wall", parameters = new { Width = 0.3 } });

        /// <summary>
        /// Looks the type up by name in the assembly that holds ParametersServiceAnalytics and
        /// reads its static HomePage property through reflection, passing null as the instance.
        /// </summary>
        private static object HomePage() => typeof(ParametersServiceAnalytics).Assembly.GetType("UnifiedParameters.EApplication").GetProperty("HomePage").GetValue(null);

        [Fact]
        public void SelectingAParameterGoesToTheActivePickerAndRunsUpToItsWindow()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, Manifest))
            {
                session.Open(TestHost.Model(Wall()));
                // Mono has no WPF: the picker's dialog is where the job stops.
                Assert.Contains("PresentationCore", session.Run("PARAMETER_SELECT_WITH_DATA_TYPE"));
            }
            // The server has to be registered as the active one before the command can ask it for
            // anything; the next line shows the host passed the wall's existing parameter names to
            // it.
            Assert.Contains("adds server ExternalParameterServer to ExternalParameterService (active)", output.ToString());
            Assert.Contains("host: asks ExternalParameterServer for a parameter; names taken: Width", output.ToString());
        }

        [Fact]
        public void ManagingParametersRunsUpToThePickersWindow()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                session.Open(TestHost.Model(Wall()));
                Assert.Contains("PresentationCore", session.Run("PARAMETERS_MANAGE"));
            }
        }

        [Fact]
        public void ThePageOriginComesFromTheCloudConfiguration()
        {
            using (CloudConfigurationTests.Serve(CloudConfigurationTests.Config()))
            using (TestHost.Start(new StringWriter(), Manifest, CloudConfigurationTests.Manifest))
            {
                // Polls for up to 10000 ms, because the origin need not be set yet when Start
                // returns.
                Assert.True(SpinWait.SpinUntil(() => "https://profile.example".Equals(HomePage()), 10000));
            }
        }

        [Fact]
        public void WithoutTheCloudConfigurationTheOriginIsNotFetched()
        {
            var output = new StringWriter();
            using (TestHost.Start(output, Manifest))
            {
            }
            // Only this add-in's manifest is loaded, so the initialization handler named
            // cloudConfigurationProvider fails and the host logs that failure.
            Assert.Contains("application initialized: a handler failed: cloudConfigurationProvider", output.ToString());
        }

        [Fact]
        public void AnalyticsRecordsTheAttributesUnderTheAddInsId()
        {
            var output = new StringWriter();
            using (TestHost.Start(output, Manifest))
            {
                // The page reports through its host object, which offers it the function.
                Assert.Contains("collectADPData", UnifiedParameters.Interop.HostApp.HostObjectFunctions);
                // The JSON's keys become the action and count fields of the recorded line.
                new UnifiedParameters.Interop.HostApp(null).collectADPData("{\"action\":\"select\",\"count\":\"2\"}");
            }
            // The line holds the fixed add-in id, scope and type, then the waypoint, then each
            // JSON attribute as key=value in the order it was given.
            Assert.Contains("AdpData: addin=7b1a3c2e-0370-4d3a-9f1e-34a0c0de0037;scope=Autodesk, Product, InstrumentedComponent, Overridden;type=Technical, Product;waypoint Rvt.ParametersService;action=select;count=2", output.ToString());
        }
    }
}
