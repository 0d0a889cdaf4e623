using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.ProcessPower.ProjectManagerUI;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Host;
using Newtonsoft.Json.Linq;
using PlantCloudService;
using PnIDModeler;
using PnIDModeler.Models;
using PnIDModeler.ViewModels;
using RevitModelingHost;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Part 098 is a library that its host add-in, part 066, starts (ClientApp.Initialize with 066's RevitHostApp) and
    /// calls: these tests start 066 and call 098's jobs as 066 does, over the plant cloud service stand-in serving
    /// examples/pnid-project.json where the modeler's PnPCloudConfig.json points.
    /// </summary>
    public class PnIDModelerTests : IDisposable
    {
        /// <summary>Each test signs in; the next test's user starts signed out again.</summary>
        public void Dispose() => AdWebServicesBase.GetInstance().SignIn(false);

        private static readonly string Example = Path.Combine(HostSession.AddInsFolder, "..", "examples", "pnid-project.json");

        private static PlantCloudServer Serve()
        {
            var server = new PlantCloudServer(JObject.Parse(File.ReadAllText(Example)), new Uri("http://localhost:48095/"));
            server.Start();
            return server;
        }

        /// <summary>Starts the host add-in, signs in and opens a model.</summary>
        private static HostSession Start(StringWriter output)
        {
            var session = TestHost.Start(output, "RevitModelingHost");
            AdWebServicesBase.GetInstance().AccessToken = "token-1";
            AdWebServicesBase.GetInstance().SignIn(true);
            session.Open(TestHost.Model());
            return session;
        }

        /// <summary>The current document's context, with the cloud project selected and the lines of drawing 1 cached.</summary>
        private static PnIdModelerContext OpenProject(out LineInfoViewModel line)
        {
            var context = PnIdModelerContext.createPnIDModelerContext(ClientApp.HostApp.getCurrentRevitDocHashCode());
            context.SelectedProject = P360OpenProjectDialogViewModel.OpenPnIdProject("US", "prj-1", true);
            line = context.createLineInfoListCache("US", new PnIDKey("prj-1", "1")).Single();
            return context;
        }

        private static string Entry(PartInfoViewModel part) => part.RowType == PartRowType.PipeLines ? part.PartTag + "@" + part.Index : part.PartTag;

        [Fact]
        public void TheDocumentsContextBuildsALineGroupsPartListFromTheCloudProject()
        {
            using (var server = Serve())
            using (var session = Start(new StringWriter()))
            {
                Assert.IsType<RevitHostApp>(ClientApp.HostApp);
                int document = ClientApp.HostApp.getCurrentRevitDocHashCode();
                try
                {
                    var context = OpenProject(out LineInfoViewModel line);
                    Assert.Same(context, PnIdModelerContext.getPnIdModelerContext());
                    Assert.Same(context, PnIdModelerContext.createPnIDModelerContext(document));
                    Assert.Equal("Water Treatment Plant", context.SelectedProject.Name);
                    Assert.Equal("b.prj-1", context.SelectedProject.ProjectId);
                    Assert.Equal("CW-100", line.LineTag);

                    var key = new PnIDKey("prj-1", "1", line.LineId);
                    context.createPartListCache("US", key);
                    // Each pipe line of the group is followed by its parts, the line again at the next position after each;
                    // the reducer between the two lines stays inline; the pump and the vessel are the group's ends.
                    Assert.Equal(new[] { "CW-100@0", "V-101", "CW-100@1", "V-102", "CW-100@2", "R-101", "CW-100@0", "V-103", "CW-100@1" },
                        context.getInlinePartList(key).Select(Entry));
                    Assert.Equal(PartRowType.Reducer, context.getInlinePartList(key)[5].RowType);
                    Assert.Equal(PartRowType.InlineAssets, context.getInlinePartList(key)[1].RowType);
                    Assert.Equal("P-101", context.getStartPart(key).PartTag);
                    Assert.Equal(PartRowType.MechanicalEquipment, context.getStartPart(key).RowType);
                    Assert.Equal("TK-101", context.getEndPart(key).PartTag);
                    // The project's services: the picklist's with their descriptions, and those only line groups name.
                    Assert.Equal(new[] { "CW=Cooling Water", "PW=", "ST=Steam" }, context.AvailablePnIDServiceNames.Select(s => s.Key + "=" + s.Value));
                    // The cache leaves the drawing out of its key: the line group is the same on every drawing.
                    Assert.Same(context.getInlinePartList(key), context.getInlinePartList(new PnIDKey("prj-1", "2", line.LineId)));
                    // Picklist values and line groups past the first page are read too.
                    lock (server.Data)
                        server.Data["pageSize"] = 1;
                    Assert.Equal(new[] { "CW", "PW", "ST" }, ClientApp.GetServicesList().Keys);
                }
                finally
                {
                    PnIdModelerContext.removePnIDModelerContext(document);
                }
                Assert.Null(PnIdModelerContext.getPnIdModelerContext());
            }
        }

        [Fact]
        public void TheSearchMatchesLineTagsIgnoringCase()
        {
            using (Serve())
            using (var session = Start(new StringWriter()))
            {
                try
                {
                    var context = OpenProject(out LineInfoViewModel line);
                    var lines = context.createLineInfoListCache("US", new PnIDKey("prj-1", "2")).Concat(new[] { line }).ToList();
                    SearchText.setSearchText("pw-1");
                    Assert.Equal(new[] { "PW-110" }, lines.Where(l => SearchText.satisfySearch(l.LineTag)).Select(l => l.LineTag));
                    // A blank name never matches a search; clearing the search matches every line again.
                    Assert.False(SearchText.satisfySearch(" "));
                    SearchText.clearSearchText();
                    Assert.Equal(2, lines.Count(l => SearchText.satisfySearch(l.LineTag)));
                }
                finally
                {
                    PnIdModelerContext.removePnIDModelerContext(ClientApp.HostApp.getCurrentRevitDocHashCode());
                }
            }
        }

        [Fact]
        public void ThePartsListShowsTheSelectedLinesGroupWithItsHandlesForTheViewer()
        {
            using (Serve())
            using (var session = Start(new StringWriter()))
            {
                try
                {
                    var context = OpenProject(out LineInfoViewModel line);
                    var parts = new PartsListViewModel();
                    parts.SelectedLine = line;
                    // Reading the list fetches the selected line's group.
                    Assert.Equal(9, parts.PartsList.Count);
                    Assert.Equal("P-101", parts.StartPart.PartTag);
                    Assert.Equal("TK-101", parts.EndPart.PartTag);
                    // The viewer zooms to the drawing handles of the group's entries: a pipe line's handle at each of its positions.
                    Assert.Equal("[\"2A0\",\"3A1\",\"2A0\",\"3A2\",\"2A0\",\"3A3\",\"2A1\",\"3A4\",\"2A1\"]", parts.getLineGroupHandlers());
                }
                finally
                {
                    PnIdModelerContext.removePnIDModelerContext(ClientApp.HostApp.getCurrentRevitDocHashCode());
                }
            }
        }

        [Fact]
        public void ASelectionInTheViewerPlacesThePartWhoseDrawingHandleItIs()
        {
            using (Serve())
            using (var session = Start(new StringWriter()))
            {
                var doc = session.Open(TestHost.Model(JObject.FromObject(new { id = 10, @class = "Family", category = "OST_PipeAccessory", name = "Check Valve" }),
                    JObject.FromObject(new { id = 11, @class = "FamilySymbol", category = "OST_PipeAccessory", name = "CV 100", parameters = new { Family = "10", Mark = "" } }))).Document;
                using (var transaction = new Transaction(doc, "Map"))
                {
                    transaction.Start();
                    RevitModelingHost.RevitHelpers.PnIDDataStorageUtils.SetSettingsData(doc, RevitModelingHost.RevitHelpers.PnIDDataStorageUtils.PipeAccessoryMappingField, new Dictionary<string, string> { ["CheckValve"] = "11" });
                    RevitModelingHost.RevitHelpers.PnIDDataStorageUtils.SetSettingsData(doc, RevitModelingHost.RevitHelpers.PnIDDataStorageUtils.PropertyMappingField, new Dictionary<string, string> { ["Tag"] = "Mark" });
                    transaction.Commit();
                }
                // The host's application, as the add-in takes it when the host is idle (under Mono its start stops at the pane).
                GlobalInfo.s_UIApplication = session.UIApplication;
                try
                {
                    OpenProject(out LineInfoViewModel line);
                    var parts = new PartsListViewModel { SelectedLine = line };
                    // An ignored valve (a part not yet mapped is only un-ignored): the viewer's selection of its handle places it.
                    ClientApp.HostApp.IgnorePart(parts.PartsList.Single(p => p.PartTag == "V-102"), true);
                    parts.PlacePartFromHandle("3A2");
                    var placed = doc.GetElement(session.ActiveUIDocument.Selection.GetElementIds().Single());
                    Assert.Equal("V-102", placed.LookupParameter("Mark").AsString());
                    Assert.Equal(11, placed.GetTypeId().Value);
                }
                finally
                {
                    PnIdModelerContext.removePnIDModelerContext(ClientApp.HostApp.getCurrentRevitDocHashCode());
                }
            }
        }

        [Fact]
        public void CloudRequestsCarryTheUsersTokenAndRegionAndNeedASignIn()
        {
            using (Serve())
            using (var session = Start(new StringWriter()))
            {
                var client = AdWebServices.CreateSignedClient("EMEA", "http://localhost:48095/p360data/Projects");
                Assert.Equal("Bearer token-1", client.DefaultRequestHeaders.Authorization.ToString());
                Assert.Equal("EMEA", client.DefaultRequestHeaders.GetValues(AdWebServices.x_ads_region).Single());
                // Without a region the requests go to the US one.
                Assert.Equal("US", AdWebServices.CreateSignedClient(null, "http://localhost:48095/").DefaultRequestHeaders.GetValues(AdWebServices.x_ads_region).Single());

                AdWebServicesBase.GetInstance().SignIn(false);
                Assert.Null(P360OpenProjectDialogViewModel.OpenPnIdProject("US", "prj-1"));
                Assert.ThrowsAny<Exception>(() => P360OpenProjectDialogViewModel.OpenPnIdProject("US", "prj-1", true));
            }
        }

        [Fact]
        public void TheProjectsSubstitutionPalettesAreDownloadedOnceAndKeptReadOnly()
        {
            string file = Path.Combine(Path.GetTempPath(), "pnid-" + Guid.NewGuid().ToString("N"), CloudDocumentService.SYMBOLFILENAME);
            using (var server = Serve())
            using (var session = Start(new StringWriter()))
            {
                try
                {
                    var project = P360OpenProjectDialogViewModel.OpenPnIdProject("US", "prj-1", true);
                    var item = CloudDocumentService.GetProjectItem("US", "prj-1", CloudDocumentService.FILEITEM, CloudDocumentService.SYMBOLFILENAME);
                    CloudDocumentService.DownloadPlantItem(project, item, file, true, true);
                    Assert.Contains("<Symbol name=\"GateValve\">", File.ReadAllText(file));
                    Assert.True(new FileInfo(file).IsReadOnly);
                    Assert.Equal(item.ModifiedAt.Value.UtcDateTime, File.GetLastWriteTimeUtc(file));

                    // The local copy is as new as the project's: it is not fetched again.
                    lock (server.Data)
                        server.Data["objects"].First(o => (string)o["key"] == CloudDocumentService.SYMBOLFILENAME)["text"] = "<SubstitutionPalettes />";
                    CloudDocumentService.DownloadPlantItem(project, item, file, true, true);
                    Assert.Contains("GateValve", File.ReadAllText(file));
                }
                finally
                {
                    if (File.Exists(file))
                        File.SetAttributes(file, FileAttributes.Normal);
                    Directory.Delete(Path.GetDirectoryName(file), true);
                }
            }
        }

        [Fact]
        public void ThePartTypeMappingIsExportedToXmlAndImportedBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pnid-mapping-" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(folder, "exported", "PartTypeMapping.xml");
            try
            {
                // Exporting creates the file's folders.
                ClientApp.ClassMapping.ToXmlFile(file);
                var imported = PnIDRevitClassMapping.FromXmlFile(file);
                Assert.Equal(new[] { "EngineeringItems", "HandValves", "PipeLines" },
                    imported.PartTypeMappingCollection.Cast<PartTypeMapping>().Select(m => m.PnIDClassName));
                var table = imported.TranslationTableCollection.Cast<TranslationTable>().Single();
                Assert.Equal("PnPClassName", table.PnIDProperty);
                Assert.Contains(table.TranslationTableEntries.Cast<TranslationTableEntry>(), e => e.PnIDEntry == "GateValve" && e.RevitEntry == "Gate Valve");

                // A file of another shape is refused, and left closed.
                File.WriteAllText(file, "<Settings><Value>1</Value></Settings>");
                Assert.Throws<InvalidOperationException>(() => PnIDRevitClassMapping.FromXmlFile(file));
                File.Delete(file);
            }
            finally
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TelemetryIsSentThroughTheHostWithTheModelersAttributes()
        {
            var output = new StringWriter();
            using (var session = Start(output))
            {
                // Without the host's application nothing can be sent.
                PnIDWaypoint.Instance.setApplication(null);
                Assert.Throws<Exception>(() => PnIDWaypoint.Instance.collectADPData(new Dictionary<string, string>()));

                PnIDWaypoint.Instance.setApplication(session.UIApplication.Application);
                if (RevitHostApp.AddinIdForUPI == null)
                    RevitHostApp.AddinIdForUPI = new AddInId(new Guid("5e0f3a0c-0660-4a66-9d66-066000000066"));
                PnIDWaypoint.Instance.collectADPData(new Dictionary<string, string> { [PnIDWaypoint.att_pnidDrawingCount] = "3" });
                Assert.Contains("scope=Model;type=Waypoint;waypoint Rvt.PnidModeling;Rvt.Attr.DrawingCount=3", output.ToString());
            }
        }
    }
}
