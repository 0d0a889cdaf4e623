/*
 * Tests a coordination-model add-in: its startup, how it resolves a cloud view from a served set
 * of JSON answers, which derivative-manifest resources it selects and how it makes link paths
 * relative to a saved host model. It also covers which external-data links count as cloud links
 * and how the links dialog's data side creates, unloads, reloads and removes link servers. Cloud()
 * writes a temporary folder of JSON answers, which ConfigServer serves at a local address once
 * LightboxCore.ServiceEndpoint points there. Session tests start the host with only this add-in
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.CoordinationModelDB;
using Autodesk.CoordinationModelDB.ForgeUtils;
using Autodesk.Revit.DB;
using CloudConfigService;
using LightboxCore.Derivatives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>Part 073, coordination-model data: its DB application, cloud look-ups, manifests and paths.</summary>
    public class CoordinationModelDBTests
    {
        /// <summary>
        /// Item lineage id used in the item's folder path and in its index answer.
        /// </summary>
        private const string ItemId = "urn:adsk.wipprod:dm.lineage:Ab3-x_9";
        /// <summary>
        /// Derivative id of version 2; it also names the folder of the served manifest.
        /// </summary>
        private const string VersionUrn = "dXJuOmFkc2sud2lwcHJvZDpmcy5maWxlOnZmLkFiMy14Xzk_dmVyc2lvbj0y";

        /// <summary>
        /// Creates any missing folders, then writes the body as Json.NET text, replacing an
        /// existing file.
        /// </summary>
        internal static void Write(string root, string path, object body)
        {
            var file = Path.Combine(root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(body));
        }

        /// <summary>
        /// A manifest child of role geometry whose graphics child's urn is what a view of that name
        /// resolves to.
        /// </summary>
        private static object Geometry(string name, string guid, string graphics) => new
        {
            role = "geometry", name, guid, children = new[] { new { role = "graphics", urn = graphics } },
        };

        /// <summary>The cloud service's answers for one account, project, item (two versions) and its manifest.</summary>
        private static string Cloud()
        {
            // A unique folder per call, so servers from different tests never share answers.
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cloud073-" + Guid.NewGuid().ToString("N"))).FullName;
            // The hub's region, EMEA, becomes the view's ProjectRegion; hub and project names open
            // its folder chain.
            Write(root, "project/v1/hubs/b.acc1/index.json", new { data = new { id = "b.acc1", attributes = new { name = "Hub", region = "EMEA" } } });
            Write(root, "project/v1/hubs/b.acc1/projects/b.proj1", new { data = new { id = "b.proj1", attributes = new { name = "Tower" } } });
            var item = $"data/v1/projects/b.proj1/items/{ItemId}";
            // The display name gives the model name, and pathInProject ends the folder chain:
            // Hub/Tower/Models.
            Write(root, item + "/index.json", new { data = new { id = ItemId, attributes = new { displayName = "site.nwd", pathInProject = "/Models" } } });
            // Of the two versions the second, number 2, is the latest: it gives CurrentVersion 2,
            // DisplayVersion 7 from its revision label, and the derivative id used to find its
            // manifest.
            Write(root, item + "/versions", new
            {
                data = new object[]
                {
                    new { type = "versions", id = "v1", attributes = new { name = "site_v1.nwd", versionNumber = 1 } },
                    new
                    {
                        type = "versions", id = "urn:adsk.wipprod:fs.file:vf.Ab3-x_9?version=2",
                        attributes = new { name = "site.nwd", versionNumber = 2, extension = new { data = new { revisionDisplayLabel = 7 } } },
                        relationships = new { derivatives = new { data = new { id = VersionUrn } } },
                    },
                },
            });
            // The svf derivative has two geometry views, 3D and Plan, each pointing to its own
            // graphics file.
            Write(root, $"modelderivative/v2/regions/eu/designdata/{VersionUrn}/manifest", new
            {
                urn = VersionUrn,
                derivatives = new[] { new { outputType = "svf", children = new[] { Geometry("3D", "g-3d", "urn:x/output/0/3d.svf"), Geometry("Plan", "g-plan", "urn:x/output/1/plan.svf") } } },
            });
            return root;
        }

        [Fact]
        public void TheDBApplicationStartsFromItsManifest()
        {
            var output = new StringWriter();
            using (TestHost.Start(output, "Autodesk.CoordinationModelDB"))
            {
                // True while the host runs, false after it is disposed.
                Assert.True(CoordinationModelDBApplication.StartUpSucceeded());
            }
            Assert.Contains("CoordinationModelDBApplication started, Succeeded", output.ToString());
            Assert.False(CoordinationModelDBApplication.StartUpSucceeded());
        }

        [Fact]
        public void ACloudViewResolvesToItsLatestVersionAndViewSource()
        {
            var root = Cloud();
            using (var server = new ConfigServer(root, new Uri("http://localhost:48173/")))
            {
                server.Start();
                // Every cloud request of ExtractViewData goes to the local server from here on.
                LightboxCore.ServiceEndpoint.Address = new Uri("http://localhost:48173/");
                var viewData = Utils.ExtractViewData("acc1", "proj1", ItemId, "Plan");
                Assert.Equal("b.proj1", viewData.ProjectId);
                Assert.Equal("EMEA", viewData.ProjectRegion);
                Assert.Equal("Hub/Tower/Models", viewData.FolderChain);
                Assert.Equal("2", viewData.CurrentVersion);
                Assert.Equal("7", viewData.DisplayVersion);
                Assert.Equal("site.nwd", viewData.ModelName);
                Assert.Equal("Cloud", viewData.PathType);
                // The data source is the manifest's address followed by the Plan view's graphics
                // urn.
                Assert.EndsWith($"modelderivative/v2/designdata/{VersionUrn}/manifest/urn:x/output/1/plan.svf", viewData.DataSource);

                // A malformed file id fails before any request; a view the manifest lacks has no source.
                Assert.Throws<Autodesk.Revit.Exceptions.ApplicationException>(() => Utils.ExtractViewData("acc1", "proj1", "file 1", "Plan"));
                var missing = Assert.Throws<Autodesk.Revit.Exceptions.ApplicationException>(() => Utils.ExtractViewData("acc1", "proj1", ItemId, "Section"));
                Assert.Contains("Section", missing.Message);
                // An account the service does not know is an error; no account at all is no view.
                Assert.Throws<AggregateException>(() => Utils.ExtractViewData("acc2", "proj1", ItemId, "Plan"));
                // An empty account returns null rather than throwing.
                Assert.Null(Utils.ExtractViewData("", "proj1", ItemId, "Plan"));
            }
        }

        [Fact]
        public void ManifestResourcesAreFoundBesideTheirCommonFolder()
        {
            // An svf derivative with a graphics and a resource entry, plus a thumbnail derivative.
            var manifest = JsonConvert.DeserializeObject<Manifest>(JsonConvert.SerializeObject(new
            {
                urn = "urn:base",
                derivatives = new object[]
                {
                    new { outputType = "svf", children = new object[]
                    {
                        new { role = "graphics", urn = "urn:base/out/a/0.svf" },
                        new { role = "resource", urn = "urn:base/out/a/0.pf" },
                    } },
                    new { outputType = "thumbnail", children = new object[] { new { role = "graphics", urn = "urn:base/t.png" } } },
                },
            }));
            var resources = DerivativeManifestsUtils.FindRelevantResources(manifest);
            // The svf's folder is stripped from every path; the property database files come with it.
            Assert.Equal(new[] { "0.svf", "0.pf", "objects_attrs.json.gz", "objects_vals.json.gz", "objects_avs.json.gz", "objects_offs.json.gz", "objects_ids.json.gz" },
                resources.Select(r => r.LocalFileName));
            // The property database files get urns in the svf's folder.
            Assert.Equal("urn:base/out/a/objects_ids.json.gz", resources.Last().Urn);
            // Without a resource entry there is no common folder: what was found keeps its path.
            var graphicsOnly = JsonConvert.DeserializeObject<Manifest>(JsonConvert.SerializeObject(new
            {
                urn = "urn:base",
                derivatives = new[] { new { outputType = "svf", children = new[] { new { role = "graphics", urn = "urn:base/out/a/0.svf" } } } },
            }));
            Assert.Equal(new[] { "/out/a/0.svf" }, DerivativeManifestsUtils.FindRelevantResources(graphicsOnly).Select(r => r.LocalFileName));
            // A null manifest yields an empty result rather than an exception.
            Assert.Empty(DerivativeManifestsUtils.FindRelevantResources(null));
        }

        [Fact]
        public void LinkPathsAreMadeRelativeToTheSavedModel()
        {
            using (var session = TestHost.Start(new StringWriter(), "Autodesk.CoordinationModelDB"))
            {
                var document = session.Open(TestHost.Model()).Document;
                // A fixed folder name; the link file need not exist for these path calls.
                var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "links073")).FullName;
                var link = Path.Combine(folder, "sub dir", "site.nwd");
                // An unsaved model keeps the absolute path.
                Assert.Equal(link, PathUtilities.MakeRelativePathToDocument(document, link));
                // Giving the document a path is what makes the relative form possible.
                document.PathName = Path.Combine(folder, "host.rvt");
                var relative = PathUtilities.MakeRelativePathToDocument(document, link);
                Assert.Equal(Path.Combine("sub dir", "site.nwd"), relative);
                // Making the relative path absolute again returns the original link path.
                Assert.Equal(link, PathUtilities.MakeAbsolutePathFromDocument(document, relative));
                Assert.True(PathUtilities.AreThosePathsEquivalent(document, relative, link));
                Assert.False(PathUtilities.AreThosePathsEquivalent(document, relative, Path.Combine(folder, "other.nwd")));
            }
        }

        [Fact]
        public void OnlyLinksOfTheServerWithProjectAndItemAreCloudLinks()
        {
            // A link whose parameters carry a project id and an item id, with the given server id.
            ExternalDataType Link(Guid server, string project, string item) => new ExternalDataType(Guid.NewGuid(), server,
                new Dictionary<string, string> { ["ProjectId"] = project, ["ItemId"] = item });
            Assert.True(Utilities.IsValidAutodeskDocsLink(Link(BIM360ExternalDataTypeServer.Id, "b.p", ItemId)));
            // An item id made only of a space is not a valid item.
            Assert.False(Utilities.IsValidAutodeskDocsLink(Link(BIM360ExternalDataTypeServer.Id, "b.p", " ")));
            Assert.False(Utilities.IsValidAutodeskDocsLink(Link(Guid.NewGuid(), "b.p", ItemId)));
            // Null is rejected instead of throwing.
            Assert.False(Utilities.IsValidAutodeskDocsLink(null));
        }

        /// <summary>A row of the links dialog, as its data side fills it.</summary>
        private class Row : INavisworksLinkStatus
        {
            public string LinkName { get; set; }
            public string SavedPath { get; set; }
            public NavisworksLinkPathType SavedPathType { get; set; }
            public string AbsolutePath { get; set; }
            public NavisworksLinkPositionType Positioning { get; set; }
            public NavisworksLinkStatusType Status { get; set; }
            public long FileSizeBytes { get; set; }
            public int InstancesCount { get; set; }
        }

        [Fact]
        public void TheLinksDialogLinksUnloadsReloadsFromAnotherFileAndRemovesWhatItNoLongerLists()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dialog073-" + Guid.NewGuid().ToString("N"))).FullName;
            // Files of one and two bytes, so the reported file size tells which file a link reads.
            File.WriteAllText(Path.Combine(folder, "a.nwd"), "a");
            File.WriteAllText(Path.Combine(folder, "b.nwc"), "bb");
            using (var session = TestHost.Start(new StringWriter(), "Autodesk.CoordinationModelDB"))
            {
                var document = session.Open(TestHost.Model()).Document;
                document.PathName = Path.Combine(folder, "host.rvt");
                var row = new Row { SavedPath = Path.Combine(folder, "a.nwd"), Positioning = NavisworksLinkPositionType.OriginToOrigin };
                // Creating the server fills the row: loaded status, absolute path type because the
                // saved path is absolute, the file's size, and an identity transform for
                // origin-to-origin placement.
                Assert.True(CoordinationModelDBManagement.CreateServer(document, row, out var server));
                server.UpdateLinkStatus();
                Assert.Equal(NavisworksLinkStatusType.Loaded, row.Status);
                Assert.Equal(NavisworksLinkPathType.Absolute, row.SavedPathType);
                Assert.Equal(1, row.FileSizeBytes);
                Assert.True(server.Data.GetInitialTransform().IsIdentity);

                // The second unload fails because the path is already unloaded.
                Assert.True(CoordinationModelDBManagement.UnloadServer(document, row.SavedPath));
                Assert.False(CoordinationModelDBManagement.UnloadServer(document, row.SavedPath));
                // Reloading from another file updates the same row: its saved path becomes
                // relative to the host model.
                Assert.True(CoordinationModelDBManagement.ReloadServer(document, row.SavedPath, out server, "b.nwc", Path.Combine(folder, "b.nwc")));
                server.UpdateLinkStatus();
                Assert.Equal("b.nwc", row.SavedPath);
                Assert.Equal(NavisworksLinkPathType.Relative, row.SavedPathType);
                Assert.Equal(2, row.FileSizeBytes);
                // One instance came with the reloaded link; this adds a second, as the count after
                // the next update shows.
                Assert.True(CoordinationModelDBManagement.CreateInstanceForServer(document, "b.nwc", NavisworksLinkPositionType.OriginToOrigin));
                server.UpdateLinkStatus();
                Assert.Equal(2, row.InstancesCount);

                // A row no longer listed loses its link and instances; a path never linked can't be reloaded.
                CoordinationModelDBManagement.ApplyDialogChanges(document, new INavisworksLinkStatus[0]);
                Assert.Empty(NavisworksServerManagement.GetListOfServers(document));
                Assert.Empty(document.AllElements);
                Assert.False(CoordinationModelDBManagement.ReloadServer(document, "b.nwc", out server));
            }
        }
    }
}
