/*
 * Checks how the web UI works out its page address and whether the service is up. A component gets
 * its address from the base its configuration provider returns. The real provider and the config
 * helper are read from outside the host's process. The liveness check is run against a local file
 * server started by the test.
 */
using System;
using System.IO;
using Autodesk.Revit.WebUI;
using LCASService;
using Xunit;

namespace Tests
{
    public class RevitWebUITests
    {
        /// <summary>
        /// Returns whatever base the test sets, so each case fixes the only input GetUri reads.
        /// </summary>
        private class Provider : IWebUIConfigurationProvider
        {
            public string BaseUri;
            public string GetBaseUri() => BaseUri;
        }

        private class Component : WebUIComponentBase
        {
            /// <summary>
            /// Each component gets a provider of its own, so the cases share no state.
            /// </summary>
            public Component(string baseUri) : base(new Provider { BaseUri = baseUri }) { }
            /// <summary>
            /// This name is the folder segment that appears in the composed address when the base
            /// is a web server.
            /// </summary>
            public override string Name => "lcasui";
        }

        [Fact]
        public void PageAddressDependsOnWhatTheBaseNames()
        {
            // A web server: name, version and start page go under it.
            Assert.Equal("http://localhost:8080/apps/lcasui/v1/index.html", new Component("http://localhost:8080/apps/").GetUri());
            // A page of its own is used as it is.
            Assert.Equal("http://localhost:8080/page.html", new Component("http://localhost:8080/page.html").GetUri());
            // Neither a server nor a file: no address.
            Assert.Equal(string.Empty, new Component("relative/folder").GetUri());
            Assert.Equal(string.Empty, new Component(null).GetUri());
        }

        [Fact]
        public void SettingsAreReadOnlyInTheHostsOwnProcess()
        {
            // This process is not the host's executable, so its config file is not read.
            Assert.Null(new RevitWebUIConfigurationProvider().GetBaseUri());
            Assert.False(ConfigurationHelper.TryGetUrlOrFullPath("CloudCoordinationModelPagePath", out var path));
            Assert.Null(path);
        }

        [Fact]
        public void ServiceIsAliveOnlyWhenItAnswersSuccess()
        {
            // A temp folder with a unique name keeps runs apart; the "health" file it holds is the
            // address that should answer success.
            var root = Path.Combine(Path.GetTempPath(), "webui-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "health"), "ok");
            try
            {
                using (var server = new AnalysisServer(root, new Uri("http://localhost:48136/")))
                {
                    // The server must be started before the checks, or neither address would
                    // answer.
                    server.Start();
                    Assert.True(RevitWebUIWebBrowserControlHelper.ServiceIsAlive("http://localhost:48136/health"));
                    // The server is up but has no such file, so the answer is not a success and
                    // the check is false.
                    Assert.False(RevitWebUIWebBrowserControlHelper.ServiceIsAlive("http://localhost:48136/missing"));
                }
                // The server was disposed at the end of the using block, so the same address that
                // passed before gets no answer.
                Assert.False(RevitWebUIWebBrowserControlHelper.ServiceIsAlive("http://localhost:48136/health"));
            }
            finally
            {
                // This runs even when an assertion fails, so no served folder is left behind.
                Directory.Delete(root, true);
            }
        }
    }
}
