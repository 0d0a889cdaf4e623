/*
 * Runs the site linker through a test host session: each test starts the host with the linker, and
 * in two tests also its UI server, opens a one-level model, runs a command string such as
 * LINK_TOPOGRAPHY followed by a file and checks the returned text, the saved element JSON, the
 * live document or the host's output. LandXML inputs are assembled as strings in a per-test temp
 * folder from Surface fragments and a units block. The cloud tests instead point the connector
 * service's static workspace root at that folder and write a zipped viewable package there.
 * Dispose clears that root and deletes the folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Autodesk.DesktopConnector.API;
using Newtonsoft.Json.Linq;
using SiteLinker;
using Xunit;

namespace Tests
{
    /// <summary>Parts 052 (site linker server) and 051 (its UI), through the host's Link Topography and Reload jobs.</summary>
    public class SiteLinkerTests : IDisposable
    {
        /// <summary>
        /// Unique per instance; xUnit creates the class anew for each test.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "SiteLinkerTests-" + Guid.NewGuid().ToString("N"));

        public SiteLinkerTests() => Directory.CreateDirectory(m_folder);

        public void Dispose()
        {
            // The workspace root is static, so resetting it keeps one test's drive from reaching
            // the next test, such as the one that expects no connector.
            DesktopConnectorService.WorkspaceRoot = null;
            Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Builds one TIN surface: points are P elements with an id and three coordinates, faces
        /// are F elements listing point ids, and an empty faces string gives a surface with none.
        /// </summary>
        private static string Surface(string name, string points, string faces) =>
            $"<Surface name=\"{name}\"><Definition surfType=\"TIN\"><Pnts>{points}</Pnts>{faces}</Definition></Surface>";

        /// <summary>
        /// Four corners and two triangles; by the feet check below, the first coordinate runs 0 to
        /// 40 m and the second 0 to 50 m, with heights near 100.
        /// </summary>
        private static readonly string Ground = Surface("Ground", "<P id=\"1\">0 0 100</P><P id=\"2\">0 50 101</P><P id=\"3\">40 50 102</P><P id=\"4\">40 0 101</P>",
            "<Faces><F>1 2 3</F><F>1 3 4</F></Faces>");

        private string LandXml(string name, string units, params string[] surfaces)
        {
            var path = Path.Combine(m_folder, name);
            // The field note's second triple, 1000 2000 10, is the origin the tests expect on the
            // project location; one test strips the empty ogcWktCode attribute to leave only the
            // system name.
            File.WriteAllText(path, "<?xml version=\"1.0\"?><LandXML version=\"1.2\">" + units
                + "<CoordinateSystem horizontalCoordinateSystemName=\"UTM84-33N\" ogcWktCode=\"\"><FieldNote>0 0 0, 1000 2000 10, 0, 1</FieldNote></CoordinateSystem>"
                + "<Surfaces>" + string.Concat(surfaces) + "</Surfaces></LandXML>");
            return path;
        }

        private const string Meters = "<Units><Metric linearUnit=\"meter\" /></Units>";

        /// <summary>
        /// Each test opens this model, whose only element is a Level with id 1, before running a
        /// command.
        /// </summary>
        private static JObject Model() => TestHost.Model(JObject.FromObject(new { id = 1, @class = "Level", name = "Level 1" }));

        [Fact]
        public void LinkTopographyLinksTheValidSurfacesInFeetAndPlacesTheSite()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "SiteLinker", "SiteLinkerUI"))
            {
                session.Open(Model());
                // Pond has two points and no faces, so it is the surface the link leaves out.
                var file = LandXml("site.xml", Meters, Ground, Surface("Pond", "<P id=\"1\">1 1 1</P><P id=\"2\">2 2 2</P>", ""));
                var result = session.Run("LINK_TOPOGRAPHY:" + file);
                Assert.Contains("toposolids Ground;", result);
                Assert.DoesNotContain("Pond", result);
                var saved = session.Save();
                // The saved JSON holds a single ProjectLocation, named DefaultLocation, with its
                // origin from the file's coordinate system.
                var location = saved["elements"].Single(e => (string)e["class"] == "ProjectLocation");
                Assert.Equal("DefaultLocation", (string)location["name"]);
                Assert.Equal("1000, 2000, 10", (string)location["parameters"]["Origin"]);
                // The surface that could not be read is shown once the link's transaction ends.
                Assert.Contains("Some surfaces could not be read", output.ToString());
                // The link's 40 m edge is kept in feet.
                var type = session.ActiveUIDocument.Document.AllElements.OfType<Autodesk.Revit.DB.Architecture.TopographyLinkType>().Single();
                // Worked number: Ground's largest first coordinate is 40 m, and 40 / 0.3048 ≈
                // 131.2336 ft, compared to six decimal places.
                Assert.Equal(40 / 0.3048, type.GetSurfacesData()[0].Points.Max(p => p.Y), 6);
            }
        }

        [Fact]
        public void ACoordinateSystemGivenOnlyByNameStillPlacesTheSite()
        {
            using (var session = TestHost.Start(new StringWriter(), "SiteLinker"))
            {
                session.Open(Model());
                var file = LandXml("named.xml", Meters, Ground);
                // Dropping ogcWktCode leaves the system only by name; both the origin and
                // GeoCoordinateSystemName still come through.
                File.WriteAllText(file, File.ReadAllText(file).Replace(" ogcWktCode=\"\"", ""));
                session.Run("LINK_TOPOGRAPHY:" + file);
                var elements = session.Save()["elements"];
                Assert.Equal("1000, 2000, 10", (string)elements.Single(e => (string)e["class"] == "ProjectLocation")["parameters"]["Origin"]);
                Assert.Equal("UTM84-33N", (string)elements.Single(e => (string)e["class"] == "SiteLocation")["parameters"]["GeoCoordinateSystemName"]);
            }
        }

        [Fact]
        public void ReloadFromAFileWithoutASurfaceReportsItRemoved()
        {
            using (var session = TestHost.Start(new StringWriter(), "SiteLinker"))
            {
                session.Open(Model());
                var hill = Surface("Hill", "<P id=\"1\">0 0 5</P><P id=\"2\">0 9 6</P><P id=\"3\">9 9 7</P>", "<Faces><F>1 2 3</F></Faces>");
                session.Run("LINK_TOPOGRAPHY:" + LandXml("a.xml", Meters, Ground, hill));
                // b.xml lacks Hill, so the reload reports Hill as LinkLoadBadData while Ground
                // reloads with its 4 points and 2 faces.
                var result = session.Run("RELOAD_TOPOGRAPHY:" + LandXml("b.xml", Meters, Ground));
                Assert.Contains("Ground: LinkLoaded", result);
                Assert.Contains("Hill: LinkLoadBadData", result);
                Assert.Contains("surfaces Ground: 4 points, 2 faces", result);
            }
        }

        [Fact]
        public void SurfacesOfOneGuidDescriptionAreJoinedOnTheirOwnPoints()
        {
            using (var session = TestHost.Start(new StringWriter(), "SiteLinker"))
            {
                session.Open(Model());
                // Giving both surfaces the same GUID description makes the link join them into one
                // surface.
                string Described(string surface) => surface.Replace("<Surface ", "<Surface desc=\"5b2f6c1e-1111-4222-8333-944455556666\" ");
                var hill = Surface("Hill", "<P id=\"1\">100 0 5</P><P id=\"2\">100 9 6</P><P id=\"3\">109 9 7</P>", "<Faces><F>1 2 3</F></Faces>");
                session.Run("LINK_TOPOGRAPHY:" + LandXml("joined.xml", Meters, Described(Ground), Described(hill)));
                var type = session.ActiveUIDocument.Document.AllElements.OfType<Autodesk.Revit.DB.Architecture.TopographyLinkType>().Single();
                var surface = type.GetSurfacesData().Single();
                // Ground's four points plus Hill's three; Hill's one face comes third in the face
                // list, after Ground's two.
                Assert.Equal(7, surface.Points.Count);
                // The hill's face stands on the hill's points (northing 100 m and more).
                Assert.All(surface.Faces[2], index => Assert.True(surface.Points[index].Y >= 100 / 0.3048 - 1e-6));
            }
        }

        [Fact]
        public void AnAcceptedAccuracyUpgradeReloadsTheLink()
        {
            using (var session = TestHost.Start(new StringWriter(), "SiteLinker"))
            {
                session.Open(Model());
                // The question's default answer (OK) is taken: the reload is asked for even with no link.
                Assert.Equal("no topography link", session.Run("TOPOGRAPHY_ACCURACY_UPGRADE"));
                session.Run("LINK_TOPOGRAPHY:" + LandXml("a.xml", Meters, Ground));
                // With a link present, the upgrade reloads it and reports like a reload, beginning
                // with Ground's status.
                Assert.StartsWith("Ground: LinkLoaded | link", session.Run("TOPOGRAPHY_ACCURACY_UPGRADE"));
            }
        }

        [Fact]
        public void AFileWithNoValidSurfaceIsNotLinked()
        {
            using (var session = TestHost.Start(new StringWriter(), "SiteLinker"))
            {
                session.Open(Model());
                // Its only surface has one point and no faces, so nothing is linked and no
                // TopographyLink element exists.
                Assert.Equal("not linked", session.Run("LINK_TOPOGRAPHY:" + LandXml("bad.xml", Meters, Surface("Line", "<P id=\"1\">0 0 0</P>", ""))));
                Assert.Empty(session.ActiveUIDocument.Document.AllElements.OfType<Autodesk.Revit.DB.Architecture.TopographyLink>());
            }
        }

        /// <summary>A cloud drawing in the connector's Docs drive: its viewable package (package.json, in kilometers) in the synced file.</summary>
        private string CloudDrawing()
        {
            // Setting the workspace root makes the connector service treat the test folder as its
            // drive, where BIMDocs/Hub/Project is listed as hub Hub with folder Project.
            DesktopConnectorService.WorkspaceRoot = m_folder;
            var project = Directory.CreateDirectory(Path.Combine(m_folder, "BIMDocs", "Hub", "Project")).FullName;
            var path = Path.Combine(project, "site.shared.dwg");
            // The .dwg is a zip archive holding package.json, from which the linker reads the
            // viewable mesh.
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("package.json").Open()))
                writer.Write("{ \"unit\": \"km\", \"meshes\": [ { \"surface\": \"s\", \"name\": \"Terrain\", \"vertices\": [0,0,0, 1,0,0, 1,1,0, 0,0,0, 1,1,0, 0,1,0] } ] }");
            // A plain file beside the drawing shows the folder listing returns non-drawing items
            // too.
            File.WriteAllText(Path.Combine(project, "notes.txt"), "not a drawing");
            return path;
        }

        [Fact]
        public void LinkTopographyOfACloudDrawingGoesThroughTheDesktopConnector()
        {
            var path = CloudDrawing();
            using (var session = TestHost.Start(new StringWriter(), "SiteLinker"))
            {
                session.Open(Model());
                var result = session.Run("LINK_TOPOGRAPHY:" + path);
                // Shared corners of the two triangles are one point.
                Assert.Contains("surfaces Terrain: 4 points, 2 faces", result);
            }
            var drive = new AutodeskDriveWrapper();
            // The drive wrapper lists the one hub and the folder's two items in name order, and a
            // path turned into an id and back comes out unchanged.
            Assert.Equal(new[] { "Hub" }, drive.ListDCHubs().Select(i => i.Name));
            var items = drive.ListDCFolders(drive.ConvertPathToId("Hub\\Project"));
            Assert.Equal(new[] { "notes.txt", "site.shared.dwg" }, items.Select(i => i.Name));
            Assert.Equal("Hub\\Project", drive.ConvertIdToPath(drive.ConvertPathToId("Hub\\Project")));
        }

        [Fact]
        public void ACloudDrawingWithoutTheConnectorIsNotLinked()
        {
            using (var session = TestHost.Start(new StringWriter(), "SiteLinker"))
            {
                session.Open(Model());
                // A cloud path with no workspace root behind it yields not linked.
                Assert.Equal("not linked", session.Run("LINK_TOPOGRAPHY:/nowhere/site.shared.dwg"));
            }
            // With the workspace root null, constructing the drive wrapper throws ApiException.
            Assert.Throws<ApiException>(() => new AutodeskDriveWrapper());
        }

        [Fact]
        public void LinkTopographyAsksTheUIServerForTheFileUpToItsWindow()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "SiteLinker", "SiteLinkerUI"))
            {
                session.Open(Model());
                // The dialog is a WPF window: without WPF (Mono) the dialog fails and nothing is linked.
                Assert.Equal("cancelled", session.Run("LINK_TOPOGRAPHY"));
            }
            // Although nothing was linked, the host's output shows it asked the UI server for the
            // file.
            Assert.Contains("host: asks SiteLinkerUI for the topography file to link", output.ToString());
        }
    }
}
