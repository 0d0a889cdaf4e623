/*
 * Tests an add-in assembly loaded by path from the host's add-ins folder. Its commands are driven
 * through a TestHost session, and its internal static methods are reached by reflection through
 * Call. Each test sets the sign-in state with SignIn, opens the example model, and checks command
 * outcomes or the log text the session writes to a StringWriter. The sign-in state lives on a
 * shared web-services instance, so tests that sign in switch it back off in a finally block. The
 * scene test chains export, upload, render and status queries against a local render server, and
 * each call's out parameters feed the next call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.SPD;
using Autodesk.Revit.DB.Visual;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Parts 064 (render in the cloud) and 049 (the scene exporter's asset access).</summary>
    public class RaaSRevitAddinTests
    {
        /// <summary>
        /// Static readonly, so the assembly is loaded once for the whole class; every Call and
        /// every GetType lookup in these tests resolves against it.
        /// </summary>
        private static readonly Assembly AddIn = Assembly.LoadFrom(Path.Combine(Host.HostSession.AddInsFolder, "Autodesk.RaaS.RevitAddin.dll"));

        /// <summary>
        /// Reads and parses the file on every call, so a test that edits the returned object (as
        /// the signed-in test does with "path") changes only its own copy.
        /// </summary>
        private static JObject Model() => JObject.Parse(File.ReadAllText(Path.Combine(Host.HostSession.AddInsFolder, "..", "examples", "render.json")));

        /// <summary>Calls a static method of the add-in's class; the arguments come back with what out parameters received.</summary>
        private static object Call(string type, string method, object[] arguments)
        {
            try
            {
                // throwOnError is true, so a wrong type name fails here instead of returning null,
                // and the flags find a static method whether it is public or not. Invoke writes
                // out-parameter results back into the same arguments array, which is how callers
                // later read upload[1], render[1] and query[1] and query[2].
                return AddIn.GetType("Autodesk.RaaS.RevitAddin." + type, true).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                    .Invoke(null, arguments);
            }
            catch (TargetInvocationException e)
            {
                // Unwrapping the reflection wrapper lets tests assert on the add-in's own
                // exception type name, such as AuthenticationException or UploadException.
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Sets all three fields together; signed out means logged-out with an empty user name and
        /// an empty token.
        /// </summary>
        private static void SignIn(bool signedIn)
        {
            AdWebServicesBase.GetInstance().LoggedIn = signedIn;
            AdWebServicesBase.GetInstance().UserName = signedIn ? "renderer" : string.Empty;
            AdWebServicesBase.GetInstance().AccessToken = signedIn ? "token-064" : string.Empty;
        }

        [Fact]
        public void RenderAndGalleryStopAtTheSignInWhenSignedOut()
        {
            SignIn(false);
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "Autodesk.RaaS.RevitAddin"))
            {
                // The command binding is logged when the add-in starts, before any model is open.
                Assert.Contains("binds command ID_PHOTO_RENDER_IN_CLOUD", output.ToString());
                session.Open(Model());
                Assert.Equal("executed", session.Run("ID_PHOTO_RENDER_IN_CLOUD"));
                Assert.Equal("executed", session.Run("ID_PHOTO_RENDER_GALLERY"));
            }
            // Both commands above reported "executed", yet no begin line was logged, so each
            // returned at the sign-in step before starting any work.
            Assert.DoesNotContain("Raas: Begin", output.ToString());
        }

        [Fact]
        public void RenderIsDisabledForAReadOnlyModelOrInViewerMode()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "Autodesk.RaaS.RevitAddin"))
            {
                // Open returns an object whose Document can be marked read-only, which the
                // command's availability check sees as "disabled".
                session.Open(Model()).Document.IsReadOnly = true;
                Assert.Equal("disabled", session.Run("ID_PHOTO_RENDER_IN_CLOUD"));
                // Clears read-only first, so the next "disabled" comes from viewer mode alone.
                session.ActiveUIDocument.Document.IsReadOnly = false;
                session.UIApplication.IsViewerModeActive = true;
                Assert.Equal("disabled", session.Run("ID_PHOTO_RENDER_IN_CLOUD"));
                // The gallery only needs a model.
                SignIn(false);
                Assert.Equal("executed", session.Run("ID_PHOTO_RENDER_GALLERY"));
            }
        }

        [Fact]
        public void SignedInRenderCollectsTheViewsAndRunsUpToTheSettingsWindow()
        {
            // The first-run notice was accepted before: its stamp stands.
            var stamp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RaaSForRevitAddin",
                File.GetLastWriteTime(AddIn.Location).Ticks.ToString());
            // The stamp's file name is the add-in assembly's last-write ticks, so it matches only
            // this build of the assembly, and its presence skips the first-run notice.
            Directory.CreateDirectory(Path.GetDirectoryName(stamp));
            File.WriteAllText(stamp, string.Empty);
            SignIn(true);
            var output = new StringWriter();
            try
            {
                using (var session = TestHost.Start(output, "Autodesk.RaaS.RevitAddin"))
                {
                    var model = Model();
                    // Points the model's path at an existing file, so the run counts it as saved
                    // and goes on to export its views.
                    model["path"] = Path.Combine(Host.HostSession.AddInsFolder, "..", "examples", "render.json");
                    session.Open(model);
                    var outcome = session.Run("ID_PHOTO_RENDER_IN_CLOUD");
                    // The settings window is a WPF window, which can't open here.
                    Assert.StartsWith("failed: ", outcome);
                    Assert.Contains("Raas: Finish preparing views", output.ToString());
                    // An unsaved model stops before the views are exported.
                    model["path"] = "unsaved.rvt";
                    session.Open(model);
                    Assert.Equal("executed", session.Run("ID_PHOTO_RENDER_IN_CLOUD"));
                    // Exactly one begin line across both runs: the first run logged it, and the
                    // unsaved second run ended before reaching it.
                    Assert.Single(output.ToString().Split('\n'), line => line.Contains("Raas: Begin getting view"));
                }
            }
            finally
            {
                // Runs even when an assert fails, so the signed-in state set above never leaks
                // into other tests.
                SignIn(false);
            }
        }

        [Fact]
        public void ExportedSceneIsUploadedAndItsJobsAreRenderedOrFailed()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "Autodesk.RaaS.RevitAddin"))
            {
                var document = session.Open(Model()).Document;
                // A fresh GUID per run keeps scene files from different runs apart in the shared
                // temp folder.
                var scene = Path.Combine(Path.GetTempPath(), "render-" + Guid.NewGuid().ToString("N") + ".spd");
                SPDExporter.Initialize(document, "2025");
                var missing = new List<string>();
                var errorViews = string.Empty;
                // Element 3 yields NoView and element 2 yields Succeeded. missing and errorViews
                // are passed by ref, so the asserts after the second export read what that export
                // filled in: the missing texture path and the view name "Entrance".
                Assert.Equal(SPDExportStatus.NoView, SPDExporter.Export3dViews(scene, new List<ElementId> { new ElementId(3) }, ref missing, ref errorViews));
                Assert.Equal(SPDExportStatus.Succeeded, SPDExporter.Export3dViews(scene, new List<ElementId> { new ElementId(2) }, ref missing, ref errorViews));
                Assert.Equal(new[] { "examples/missing-brick.png" }, missing);
                Assert.Equal("Entrance", errorViews);
                var written = JObject.Parse(File.ReadAllText(scene));
                // The scene file stores the RPC asset's content as Base64; decoding it gives back
                // the asset's text.
                Assert.Equal("RPC oak tree", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String((string)written["assets"][0]["rpc"])));
                Assert.Equal(new[] { "Front Wall" }, written["elements"].Select(e => (string)e["name"]));

                // Signed out, no request leaves; with no service there, the upload fails as a network error.
                SignIn(false);
                // Slot 1 is the out parameter that receives the uploaded scene's address. The same
                // array is reused for every upload call, so after the successful upload upload[1]
                // holds that address.
                var upload = new object[] { scene, null, CancellationToken.None };
                Assert.Equal("AuthenticationException", Assert.ThrowsAny<Exception>(() => Call("RenderServiceEntry", "UploadFile", upload)).GetType().Name);
                SignIn(true);
                try
                {
                    // Signed in but with nothing listening yet, the request fails as a network
                    // error rather than an authentication error.
                    Assert.Equal("NetWorkException", Assert.ThrowsAny<Exception>(() => Call("RenderServiceEntry", "UploadFile", upload)).GetType().Name);
                    var storage = Path.Combine(Path.GetTempPath(), "render-service-" + Guid.NewGuid().ToString("N"));
                    // The server keeps the scene in the storage folder and is disposed at the end
                    // of the block, which stops it.
                    using (var service = new RenderService.RenderServer(storage, new Uri("http://localhost:48064/")))
                    {
                        service.Start();
                        Call("RenderServiceEntry", "UploadFile", upload);
                        var job = new JObject
                        {
                            ["SceneFileUri"] = (string)upload[1],
                            ["Renderings"] = new JArray(new JObject { ["RenderCameraName"] = "Entrance" }, new JObject { ["RenderCameraName"] = "{3D}" }),
                        };
                        // Slot 1 receives the list of job id and name pairs, one per rendering in
                        // the job JSON: two here.
                        var render = new object[] { job.ToString(), null, CancellationToken.None };
                        Call("RenderServiceEntry", "Render", render);
                        var jobs = (System.Collections.IList)render[1];
                        Assert.Equal(2, jobs.Count);
                        // Select is lazy, so these status queries run only when Assert.Equal
                        // enumerates them, which happens before the storage folder is deleted.
                        var statuses = jobs.Cast<Autodesk.RaaS.API.RequestResponse.JobIdNamePair>().Select(pair =>
                        {
                            // Slots 1 and 2 receive the job's status and its progress, joined as
                            // "name: status progress".
                            var query = new object[] { pair.id, null, null };
                            Call("RenderServiceEntry", "QueryRenderStatus", query);
                            return $"{pair.name}: {query[1]} {query[2]}";
                        });
                        // Only the exported view is in the scene.
                        Assert.Equal(new[] { "Entrance: COMPLETED 100", "{3D}: FAILED 0" }, statuses);
                        // Storage that refuses the scene (its folder is gone) fails the upload: no address comes back to render.
                        Directory.Delete(storage, true);
                        // The server is still running but its folder is gone, so storing fails and
                        // the add-in raises UploadException.
                        Assert.Equal("UploadException", Assert.ThrowsAny<Exception>(() => Call("RenderServiceEntry", "UploadFile", upload)).GetType().Name);
                    }
                }
                finally
                {
                    SignIn(false);
                }
            }
        }

        [Fact]
        public void JobJsonGetsTheChosenViewsSizes()
        {
            var views = AddIn.GetType("Autodesk.RaaS.RevitAddin.RevitAPIHelper", true);
            var viewNameId = AddIn.GetType("Autodesk.RaaS.RevitAddin.ViewNameID", true);
            // The dictionary is made by reflection because the view name/id type is only reachable
            // by name from the loaded assembly.
            var dictionary = (System.Collections.IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(string), viewNameId));
            dictionary["Entrance"] = Activator.CreateInstance(viewNameId, new ElementId(2), "Entrance");
            // Passing true lets CreateInstance use a non-public parameterless constructor.
            var setting = Activator.CreateInstance(AddIn.GetType("Autodesk.RaaS.RevitAddin.RenderSetting", true), true);
            var ids = new List<ElementId> { new ElementId(2) };
            var arguments = new object[] { ids };
            // Computes image sizes for the selected view ids; the setting then carries the 800 by
            // 600 size read back below.
            setting.GetType().GetMethod("getOrCheckImagesizeForSelection").Invoke(setting, arguments);
            // "Gone" has no entry in the dictionary, so its rendering gets no resolution fields,
            // while "Entrance" gets the setting's size.
            var json = (string)Call("RetrievedJsonModifier", "SetRenderResolutionToJsonString",
                new[] { "{\"Renderings\":[{\"RenderCameraName\":\"Entrance\"},{\"RenderCameraName\":\"Gone\"}]}", dictionary, setting });
            var renderings = JObject.Parse(json)["Renderings"];
            Assert.Equal(800, (int)renderings[0]["RenderResolutionX"]);
            Assert.Equal(600, (int)renderings[0]["RenderResolutionY"]);
            Assert.Null(renderings[1]["RenderResolutionX"]);
            // Names are read back in JSON order, including ones with no dictionary entry.
            Assert.Equal(new[] { "Entrance", "Gone" }, (string[])Call("RetrievedJsonModifier", "GetSelectedViewNamesFromJsonString", new object[] { json }));
        }

        [Fact]
        public void BlobBufferHoldsOnlyABlobAssetsContentGrowingPastItsFirstSize()
        {
            // Only a BlobProperty asset yields a buffer: an Appearance asset returns a zero
            // pointer and size 0 even though it has blob bytes.
            Assert.Equal(IntPtr.Zero, RevitAPIInternalAcess.GetPropertyBlobBuffer(new Asset { AssetType = AssetType.Appearance, Blob = new byte[] { 1 } }, out int size));
            Assert.Equal(0, size);
            Assert.Equal(IntPtr.Zero, RevitAPIInternalAcess.GetPropertyBlobBuffer(new Asset { AssetType = AssetType.BlobProperty }, out size));
            // 300000 bytes, each value wrapping modulo 256, more than the buffer's first size, so
            // the copy must grow it.
            var large = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
            var buffer = RevitAPIInternalAcess.GetPropertyBlobBuffer(new Asset { AssetType = AssetType.BlobProperty, Blob = large }, out size);
            try
            {
                Assert.Equal(large.Length, size);
                var copy = new byte[size];
                Marshal.Copy(buffer, copy, 0, size);
                Assert.Equal(large, copy);
            }
            finally
            {
                // The caller owns the returned unmanaged buffer and frees it with FreeHGlobal.
                Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
