/*
 * Checks how the external data manager add-in takes over the host's linked-DWG command. At startup
 * it binds the command, and the command then runs until the WPF browser window is created. The
 * command reports disabled in a read-only document or in one listed by the settings proxy, and the
 * add-in binds nothing when the old dialog setting is on. Each test starts its own host session,
 * and the settings proxy is static, so the tests that change it restore it in finally blocks.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class ExternalDataMgrUITests
    {
        private const string Command = "ID_LINKED_DWG";

        /// <summary>
        /// Builds one ImportInstance element named site.dwg with the given id, the only element in
        /// each model these tests open.
        /// </summary>
        private static JObject Link(long id) => JObject.FromObject(new { id, @class = "ImportInstance", name = "site.dwg" });

        [Fact]
        public void ManageLinksTakesOverTheHostCommandAndRunsUpToItsWindow()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "ExternalDataMgrUI"))
            {
                session.Open(TestHost.Model(Link(1)));
                // The browser dialog is WPF: under Mono the job ends where the window is made.
                Assert.Contains("PresentationFramework", session.Run(Command));
            }
            // The bind line comes from startup and is checked once the session has been disposed
            // and its output is complete.
            Assert.Contains("binds command " + Command, output.ToString());
        }

        [Fact]
        public void ManageLinksIsDisabledInAReadOnlyDocumentOrWhereTheHostTurnsLinksOff()
        {
            using (var session = TestHost.Start(new StringWriter(), "ExternalDataMgrUI"))
            {
                var document = session.Open(TestHost.Model(Link(1))).Document;
                // Read-only is enough on its own to disable the command. It is reset before the
                // second case so that only the proxy's list can be the cause there.
                document.IsReadOnly = true;
                Assert.Equal("disabled", session.Run(Command));
                document.IsReadOnly = false;
                Autodesk.Revit.Proxy.UI.ExternalDataManagerSettingsProxy.LinkCommandDisabledDocuments.Add(document);
                try
                {
                    Assert.Equal("disabled", session.Run(Command));
                }
                finally
                {
                    // Removed in finally because the list is static and would otherwise disable
                    // the command in later tests' documents.
                    Autodesk.Revit.Proxy.UI.ExternalDataManagerSettingsProxy.LinkCommandDisabledDocuments.Remove(document);
                }
            }
        }

        [Fact]
        public void WithTheOldDialogKeptTheHostCommandIsLeftAlone()
        {
            // Set before the host starts because binding happens at startup; the empty using block
            // below only runs startup and shutdown.
            Autodesk.Revit.Proxy.UI.ExternalDataManagerSettingsProxy.OldManageLinksDlgEnabled = true;
            try
            {
                var output = new StringWriter();
                using (TestHost.Start(output, "ExternalDataMgrUI"))
                {
                }
                Assert.DoesNotContain("binds command " + Command, output.ToString());
            }
            finally
            {
                Autodesk.Revit.Proxy.UI.ExternalDataManagerSettingsProxy.OldManageLinksDlgEnabled = false;
            }
        }
    }
}
