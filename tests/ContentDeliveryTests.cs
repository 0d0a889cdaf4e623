/*
 * Drives the cloud family-loading add-in through the test host: each fact starts a session with
 * the ContentDelivery manifest, then runs the bound command, calls the page bridge or the static
 * Loader helpers, and checks host output, the journal or the document's elements. Sign-in,
 * subscription, debug modes and ini values live in process-wide statics shared by every fact, so
 * the first fact resets the ones it changes in its finally block. Fault raises the command's
 * binding itself to learn, from the stack, which window call the handler reached when WPF is
 * missing.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ContentDelivery;
using ContentDeliveryBase;
using Newtonsoft.Json.Linq;
using Xunit;
using RevitApplication = Autodesk.Revit.ApplicationServices.Application;

namespace Tests
{
    /// <summary>Part 083: loading families from the cloud content library.</summary>
    public class ContentDeliveryTests
    {
        private const string Command = "ID_FAMILY_LOAD_CLOUD";

        private static JObject Model() => TestHost.Model(JObject.FromObject(new { id = 1, @class = "View3D", category = "OST_Views", name = "{3D}" }));

        /// <summary>
        /// Writes to the shared web-services singleton, so the state outlives the test; signing out
        /// also clears the token to an empty string.
        /// </summary>
        private static void SignIn(bool signedIn)
        {
            AdWebServicesBase.GetInstance().LoggedIn = signedIn;
            AdWebServicesBase.GetInstance().AccessToken = signedIn ? "token-083" : string.Empty;
        }

        /// <summary>
        /// Where the command stopped when its window can't open (WPF): the place in the command's handler that calls a window, read
        /// off the stack; "none" when it stopped before any window.
        /// </summary>
        private static string Fault(Host.HostSession session)
        {
            // Raising Executed on the binding directly, instead of through session.Run, lets the
            // handler's exception reach Record.Exception, where Run would only yield a status
            // string.
            var binding = session.UIApplication.GetBinding(RevitCommandId.LookupCommandId(Command));
            var fault = Record.Exception(() => binding.RaiseExecuted(session.UIApplication));
            // The first frame naming LoadCloudExecuted marks the call site inside the handler;
            // First throws if no frame names it.
            return fault == null ? "none" : fault.StackTrace.Split('\n').First(line => line.Contains("LoadCloudExecuted"));
        }

        [Fact]
        public void LoadFromCloudKeepsTheSignInAndSubscriptionChecks()
        {
            var output = new StringWriter();
            try
            {
                using (var session = TestHost.Start(output, "ContentDelivery"))
                {
                    Assert.Contains("binds command " + Command, output.ToString());
                    session.Open(Model());
                    SignIn(false);
                    // Signed out, the command completes and Fault reports "none": the sign-in
                    // check stops it before any window.
                    Assert.Equal("executed", session.Run(Command));
                    Assert.Equal("none", Fault(session));
                    // Signed in, the command goes on to a window: the subscriber notice without a subscription, even with the debug
                    // mode that would skip the check (the host refuses it), else the library.
                    SignIn(true);
                    var notice = Fault(session);
                    Assert.NotEqual("none", notice);
                    RevitApplication.DebugModes.Add("SkipSubscriptionCheckInAddins");
                    // Same call site as without the debug mode, so the host still makes the
                    // handler show the subscriber notice.
                    Assert.Equal(notice, Fault(session));
                    RevitApplication.OnSubscription = true;
                    // With a subscription the handler reaches a different window call, the library
                    // one.
                    Assert.NotEqual(notice, Fault(session));
                    // Nothing was edited, which the output check after the session expects as
                    // "saved Test: no changes".
                    session.Save();
                }
            }
            finally
            {
                SignIn(false);
                // These flags are static on the application type and would leak into later facts
                // if left set.
                RevitApplication.OnSubscription = false;
                RevitApplication.DebugModes.Remove("SkipSubscriptionCheckInAddins");
            }
            Assert.Contains("saved Test: no changes", output.ToString());
        }

        [Fact]
        public void CommandIsBoundOnlyWhenTheHostsButtonIsEnabledAndRunsOnlyWhereFamiliesLoad()
        {
            var output = new StringWriter();
            using (var session = new Host.HostSession(output))
            {
                // The ribbon item is disabled before the add-in loads, and only the
                // ContentDelivery manifest is loaded, so the missing binding comes from that one
                // switch.
                Autodesk.Windows.ComponentManager.Ribbon.FindItem(Command, false).IsEnabled = false;
                session.LoadAddIns(Host.HostSession.AddInsFolder, m => Path.GetFileNameWithoutExtension(m.File) == "ContentDelivery");
                Assert.DoesNotContain("binds command " + Command, output.ToString());
            }
            using (var session = TestHost.Start(output, "ContentDelivery"))
            {
                // A read-only document makes the host report the command as disabled rather than
                // run it.
                session.Open(Model()).Document.IsReadOnly = true;
                Assert.Equal("disabled", session.Run(Command));
            }
        }

        [Fact]
        public void PageBridgeAnswersFromTheHostAndSendsAnalytics()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "ContentDelivery"))
            {
                var host = HostApp.Instance;
                Assert.Equal("en", host.getLanguage());
                Assert.Equal("Revit", host.getProductType());
                Assert.Equal(session.Application.VersionBuild, host.getVersionBuild());
                Assert.Contains("\"Sheets\"", host.getCategories());
                // Removing the key first gives a known not-dismissed start, whatever an earlier
                // fact wrote.
                RevitApplication.IniStrings.Remove(("Misc", "LoadAutodeskFamilyHideContentDownloadBanner"));
                Assert.False(host.isNotificationPermanentlyDismissed());
                host.setNotificationDismissed();
                Assert.True(host.isNotificationPermanentlyDismissed());
                SignIn(false);
                // Signed out, the token request fails with a plain Exception carrying this
                // message.
                Assert.Equal("Login failure", Assert.Throws<Exception>(() => host.getOAuth2Token()).Message);
                host.collectADPDataEx("{\"FCS.Family.Download.Success\":\"True\"}");
                // Invalid JSON must not throw; the journal check after the session expects a
                // JsonConvert exception line.
                host.collectADPDataEx("not json");
            }
            Assert.Contains("FCS.Family.Download.Success", output.ToString());
            Assert.Contains("JsonConvert exception", File.ReadAllText(Autodesk.Revit.ApplicationServices.Journal.FilePath));
        }

        [Fact]
        public void DownloadedFamiliesAreLoadedOnceAndTheirFolderDeleted()
        {
            // A unique folder per run keeps the source files apart from other runs.
            var source = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "library-" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(source, "Desk.rfa"), "family");
            File.WriteAllText(Path.Combine(source, "Desk.txt"), "catalog");
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "ContentDelivery"))
            {
                var document = session.Open(Model()).Document;
                var application = session.UIControlledApplication.ControlledApplication;
                // File URIs let the download read local files; the list holds one family and one
                // non-family entry.
                var content = new JArray(
                    new JObject { ["url"] = new Uri(Path.Combine(source, "Desk.rfa")).AbsoluteUri, ["fileName"] = "Desk.rfa" },
                    new JObject { ["url"] = new Uri(Path.Combine(source, "Desk.txt")).AbsoluteUri, ["fileName"] = "Desk.txt" }).ToString();
                string file = string.Empty, error = string.Empty;
                // The downloaded family's path comes back through file; the other entry lands in
                // the same folder.
                Assert.True(Loader.DownloadAllContent(application, content, ref file, ref error));
                Assert.Equal("Desk.rfa", Path.GetFileName(file));
                Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(file), "Desk.txt")));
                Assert.True(Loader.LoadFamily(document, file));
                // A family of that name is loaded already.
                Assert.Equal(0, Loader.loadFamiliesInFolder(document, Path.GetDirectoryName(file)));
                Loader.DeleteDownloadedContent(Path.GetDirectoryName(file));
                Assert.False(Directory.Exists(Path.GetDirectoryName(file)));
                Assert.Single(document.AllElements.OfType<Family>(), f => f.Name == "Desk");

                // Reset so each failure case starts with no family path.
                file = string.Empty;
                Assert.False(Loader.DownloadAllContent(application, "{", ref file, ref error));
                Assert.StartsWith("Invalid content data", error);
                // A lone object, not an array, is still read as content: the error names the
                // missing family file, not invalid data.
                Assert.False(Loader.DownloadAllContent(application, new JObject { ["url"] = new Uri(Path.Combine(source, "Desk.txt")).AbsoluteUri, ["fileName"] = "Desk.txt" }.ToString(), ref file, ref error));
                Assert.Equal("The content holds no family file.", error);
                // A source that doesn't exist fails the download, and the error names the file.
                Assert.False(Loader.DownloadAllContent(application, new JObject { ["url"] = new Uri(Path.Combine(source, "Gone.rfa")).AbsoluteUri, ["fileName"] = "Gone.rfa" }.ToString(), ref file, ref error));
                Assert.StartsWith("Download of Gone.rfa failed", error);
            }
        }
    }
}
