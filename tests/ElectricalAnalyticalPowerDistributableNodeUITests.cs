/*
 * Runs the downstream-phases command of the electrical analytical node add-in against a JSON model
 * holding a three-phase panel, two loads and a circuit fed from it. The selection, read-only flag
 * and family flag decide whether the command is enabled; with the panel selected, the run reaches
 * the dialog. The last test builds the dialog's view model directly inside an open transaction,
 * reads the listed downstream nodes and their phase choices, picks a phase and checks what is
 * saved.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.Addin.ElectricalAnalyticalPowerDistributableNodeUI;
using Autodesk.Revit.DB;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class ElectricalAnalyticalPowerDistributableNodeUITests
    {
        private const string Manifest = "Autodesk.Revit.Addin.ElectricalAnalyticalPowerDistributableNodeUI";
        private const string Command = "ID_RBS_SHOW_DOWNSTREAM_CONNECTED_PHASES";

        private static JObject Node(long id, string name, object parameters, string category = "OST_ElectricalAnalyticalNodes") =>
            JObject.FromObject(new { id, @class = "ElectricalAnalyticalNode", category, name, parameters });

        /// <summary>A three-phase panel feeding a two-pole load on B-C and a one-pole load, and a circuit.</summary>
        private static JObject Panel(params long[] selection)
        {
            // Nodes 2, 3 and 4 each name node 1 as UpstreamNode. Node 4 is in the circuits
            // category with InvalidState 1, and Load 1 has neither pole count nor phase set.
            var model = TestHost.Model(
                Node(1, "Panel LP-1", new { NumberOfPhases = 3 }),
                Node(2, "Load 2", new { UpstreamNode = new { id = 1 }, NumberOfPoles = 2, ConnectedPhases = "PhaseBC" }),
                Node(3, "Load 1", new { UpstreamNode = new { id = 1 } }),
                Node(4, "Circuit 1", new { UpstreamNode = new { id = 1 }, InvalidState = 1 }, "OST_ElectricalCircuits"));
            // The given IDs become the model's initial selection, so Panel(1) opens with the panel
            // selected.
            model["selection"] = new JArray(selection);
            return model;
        }

        [Fact]
        public void TheCommandRunsUpToTheDownstreamNodesDialog()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, Manifest))
            {
                session.Open(Panel(1));
                // Mono has no WPF: the dialog is where the job stops.
                Assert.Contains("PresentationFramework", session.Run(Command));
            }
            Assert.Contains("binds command " + Command, output.ToString());
        }

        [Fact]
        public void TheCommandNeedsOneValidNodeInAnEditableProject()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                // Each following step changes one condition: the circuit alone, two nodes, the
                // invalid node 5, the panel in a read-only document, then the panel in a family.
                // Read-only is reset before the family flag is set, so each "disabled" has a
                // single cause.
                var model = Panel(4);
                ((JArray)model["elements"]).Add(Node(5, "Load 3", new { InvalidState = 1 }));
                var document = session.Open(model).Document;
                Assert.Equal("disabled", session.Run(Command));
                session.ActiveUIDocument.Selection.SetElementIds(new[] { new ElementId(1), new ElementId(2) });
                Assert.Equal("disabled", session.Run(Command));
                session.ActiveUIDocument.Selection.SetElementIds(new[] { new ElementId(5) });
                Assert.Equal("disabled", session.Run(Command));
                session.ActiveUIDocument.Selection.SetElementIds(new[] { new ElementId(1) });
                document.IsReadOnly = true;
                Assert.Equal("disabled", session.Run(Command));
                document.IsReadOnly = false;
                document.IsFamilyDocument = true;
                Assert.Equal("disabled", session.Run(Command));
            }
        }

        [Fact]
        public void TheDialogListsTheDownstreamNodesAndWritesThePhasePicked()
        {
            using (var session = TestHost.Start(new StringWriter(), Manifest))
            {
                var document = session.Open(Panel(1)).Document;
                // What the dialog binds to, while the command's transaction is open.
                var transaction = new Transaction(document, "Update connected phase");
                transaction.Start();
                var panel = new PowerDistributableNodeViewModel(document, new ElementId(1));
                // The nodes come back in name order, not in the order of their IDs (4, 3, 2).
                Assert.Equal(new[] { "Circuit 1", "Load 1", "Load 2" }, panel.DownstreamNodeVMs.Select(n => n.Name));
                var load = panel.DownstreamNodeVMs[2];
                // The Id joins the category's display name and the node name with an underscore.
                Assert.Equal("Electrical Analytical Nodes_Load 2", load.Id);
                // A two-pole load on a three-phase panel offers the three phase pairs, and the
                // stored "PhaseBC" shows as "B-C".
                Assert.Equal(new[] { "A-B", "B-C", "C-A" }, load.AvailableConnectedPhases.Select(p => p.Text));
                Assert.Equal("B-C", load.CurrentConnectedPhase.Text);
                // Load 1 has no ConnectedPhases parameter and still shows "A".
                Assert.Equal("A", panel.DownstreamNodeVMs[1].CurrentConnectedPhase.Text);
                load.CurrentConnectedPhase = load.AvailableConnectedPhases.First();
                transaction.Commit();
                var saved = session.Save();
                Assert.Equal("PhaseAB", (string)saved["elements"].Single(e => (long)e["id"] == 2)["parameters"]["ConnectedPhases"]);
            }
        }
    }
}
