/*
 * Tests the analytical automation add-in with the script engine add-in loaded. Each test gets its
 * own temp folder for the engine's user data and the host journal; the constructor swaps these
 * statics in and Dispose puts them back. Sample writes a script graph into the engine's samples
 * folder. The add-in runs it on the analytical elements it picks from the selection, and the
 * engine reports its end in the journal, which the test polls. The last test reads a connectivity
 * report directly through JObjectConverter.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.AnalyticalAutomationTools.Logic;
using Autodesk.Revit.ApplicationServices;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The analytical automation add-in (part 020), its scripts run by the engine stand-in through part 069's player application.</summary>
    public class AnalyticalAutomationToolsTests : IDisposable
    {
        private const string AnalyticalToPhysical = "ID_ANALYTICAL_TO_PHYSICAL_RUN_DYNAMO";
        /// <summary>
        /// A fresh folder per test instance, since xUnit builds a new instance for each test.
        /// </summary>
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "analytical-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// The previous values are kept so that Dispose can restore these process-wide settings.
        /// </summary>
        private readonly string m_engineFolder = Dynamo.Core.PathManager.UserDataDirectory;
        private readonly string m_journal = Journal.FilePath;

        public AnalyticalAutomationToolsTests()
        {
            // Both settings are static and shared by the whole process, so they point into this
            // test's folder before any host starts.
            Dynamo.Core.PathManager.UserDataDirectory = Path.Combine(m_folder, "engine");
            Journal.FilePath = Path.Combine(m_folder, "journal.txt");
            // The add-in's script player lives as long as the host's process: each test's host starts a new one.
            typeof(Autodesk.AnalyticalAutomationTools.Application).Assembly.GetType("Autodesk.AnalyticalAutomationTools.DynamoScriptPlayer")
                .GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public void Dispose()
        {
            Dynamo.Core.PathManager.UserDataDirectory = m_engineFolder;
            Journal.FilePath = m_journal;
        }

        /// <summary>Installs a sample script of the engine's analytical automation samples: its id, its input node and its sliders.</summary>
        private void Sample(string scriptId, string inputNode, params (string id, double value, double min, double max)[] sliders)
        {
            // Scripts go into the samples folder under the user data directory just set. Each gets
            // a random .dyn name, so only the Uuid inside the file identifies it.
            var folder = Directory.CreateDirectory(Path.Combine(Dynamo.Core.PathManager.UserDataDirectory, "samples", @"Revit\AnalyticalAutomation")).FullName;
            // The graph has a selection node with the given id and an output "selected", then a
            // code block with an input "in", then one slider node per tolerance.
            var nodes = new JArray(new JObject { ["ConcreteType"] = "Dynamo.Nodes.DSModelElementsSelection, DSRevitNodesUI", ["Id"] = inputNode,
                ["Outputs"] = new JArray(new JObject { ["Id"] = "selected" }) },
                new JObject { ["ConcreteType"] = "Dynamo.Graph.Nodes.CodeBlockNodeModel, DynamoCore", ["Id"] = Guid.NewGuid().ToString("N"),
                    ["Inputs"] = new JArray(new JObject { ["Id"] = "in" }) });
            foreach (var (id, value, min, max) in sliders)
            {
                nodes.Add(new JObject { ["ConcreteType"] = "CoreNodeModels.Input.DoubleSlider, CoreNodeModels", ["Id"] = id, ["InputValue"] = value, ["MinimumValue"] = min, ["MaximumValue"] = max });
            }
            // Uuid carries the script id. The single connector wires the selection's output to the
            // code block's input.
            var graph = new JObject { ["Uuid"] = scriptId, ["Name"] = "Sample", ["Nodes"] = nodes, ["Connectors"] = new JArray(new JObject { ["Start"] = "selected", ["End"] = "in" }) };
            File.WriteAllText(Path.Combine(folder, Guid.NewGuid().ToString("N") + ".dyn"), graph.ToString());
        }

        private static JObject Element(long id, string category) => JObject.FromObject(new { id, @class = "Element", category, name = category + id });

        private static JObject Model(params long[] selection)
        {
            // Elements 1 and 3 are analytical and 2 is a wall. View 10 is a plan and 11 a sheet,
            // so a test can make either active.
            var model = TestHost.Model(Element(1, "OST_AnalyticalMember"), Element(2, "OST_Walls"), Element(3, "OST_AnalyticalPanel"),
                JObject.FromObject(new { id = 10, @class = "View", category = "OST_Views", name = "Level 1" }),
                JObject.FromObject(new { id = 11, @class = "ViewSheet", category = "OST_Sheets", name = "A101" }));
            model["activeView"] = 10;
            model["selection"] = new JArray(selection);
            return model;
        }

        [Fact]
        public void AnalyticalToPhysicalRunsTheSampleScriptOnThePickedAnalyticalElements()
        {
            // The journal line checked below names this input node, which ties the sample to the
            // command.
            Sample("90bc6ec1-e5af-445f-82ae-b8ade9459b82", "5362c0a92cd548f49ede3b4a4c9b8857");
            using (var session = TestHost.Start(new StringWriter(), "Dynamo", "Autodesk.AnalyticalAutomationTools"))
            {
                session.Open(Model(1, 2, 3));
                Assert.Equal("executed", session.Run(AnalyticalToPhysical));
                // The walls are not analytical: the pick leaves them out; the selection is cleared after.
                Assert.Empty(session.ActiveUIDocument.Selection.GetElementIds());
                // The engine finishes later, so the host is idled every 50 ms until the journal
                // shows the task's end, for at most 30 seconds. A last 200 ms lets the final lines
                // land.
                var clock = Stopwatch.StartNew();
                while (!File.ReadAllText(Journal.FilePath).Contains("RunScript task finished.") && clock.Elapsed < TimeSpan.FromSeconds(30))
                {
                    session.Idle();
                    Thread.Sleep(50);
                }
                Thread.Sleep(200);
            }
            var journal = File.ReadAllText(Journal.FilePath);
            // RunScript lists the ids handed to the script: 1 and 3, with the wall left out.
            Assert.Contains("RunScript 1,3", journal);
            Assert.Contains("Dynamo script with input node 5362c0a92cd548f49ede3b4a4c9b8857 finished with success.", journal);
            Assert.True(Autodesk.Revit.DB.SupressJournalingTransactions.IsJournaling);
        }

        [Fact]
        public void AScriptWithTheIdButNotTheInputNodeIsNotRun()
        {
            // Same script id but a random input node: the add-in finds the sample yet refuses it.
            Sample("90bc6ec1-e5af-445f-82ae-b8ade9459b82", Guid.NewGuid().ToString("N"));
            var shown = new StringWriter();
            var console = Console.Out;
            // Dialogs and pick prompts are checked on the console, so it is captured here and
            // restored in finally even if an assertion throws.
            Console.SetOut(shown);
            try
            {
                using (var session = TestHost.Start(new StringWriter(), "Dynamo", "Autodesk.AnalyticalAutomationTools"))
                {
                    session.Open(Model(1));
                    Assert.Equal("executed", session.Run(AnalyticalToPhysical));
                    // Nothing was picked: the selection stays.
                    Assert.Single(session.ActiveUIDocument.Selection.GetElementIds());
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            // The dialog text is compared with the add-in's R149 resource rather than a literal.
            // No "[pick]" line shows the selection was never replaced.
            Assert.Contains("[TaskDialog] " + Autodesk.AnalyticalAutomationTools.Properties.Resources.R149, shown.ToString());
            Assert.DoesNotContain("[pick]", shown.ToString());
        }

        [Fact]
        public void AnalyticalToPhysicalIsDisabledOnSheets()
        {
            using (var session = TestHost.Start(new StringWriter(), "Dynamo", "Autodesk.AnalyticalAutomationTools"))
            {
                var model = Model(1);
                // Making the sheet active is the only change from the other tests.
                model["activeView"] = 11;
                session.Open(model);
                Assert.Equal("disabled", session.Run(AnalyticalToPhysical));
            }
        }

        [Fact]
        public void TheHostsPhysicalToAnalyticalToolTakesTheSamplesSlidersAsTolerances()
        {
            // Four slider ids, each with a value, minimum and maximum. The reply gives them in
            // this order under the tool's names, each as "value (min to max)", joined by "; ".
            Sample("c1119b23-a788-4a4b-adc9-5507adca943d", "4a03a11ac8fd4046b0e0f660c1c992a7",
                ("e5e665727d634e5dae09dfe95b17a587", 0.3, 0, 1), ("27b12df6e11a4ab69a272b32ce0eea6a", 0.5, 0, 2),
                ("7cb81fb7f0a147089c898ffeea7db7cc", 0.4, 0.1, 2), ("28272c1fa6f74b6280d484d6c1cc76ca", 0.25, 0, 1));
            using (var session = TestHost.Start(new StringWriter(), "Dynamo", "Autodesk.AnalyticalAutomationTools"))
            {
                session.Open(Model());
                Assert.Equal("InPlaneMeshTolerance 0.3 (0 to 1); ColumnWallMatchingDistance 0.5 (0 to 2); FloorElementMatchingDistance 0.4 (0.1 to 2); "
                    + "BeamMatchingDistance 0.25 (0 to 1)", session.Run("ANALYTICAL_AUTOMATION_TOLERANCES"));
            }
        }

        [Fact]
        public void WithoutTheSampleTheToolGetsNoTolerances()
        {
            using (var session = TestHost.Start(new StringWriter(), "Dynamo", "Autodesk.AnalyticalAutomationTools"))
            {
                session.Open(Model());
                // With no sample of that id, the reply is an empty string, not an error.
                Assert.Equal(string.Empty, session.Run("ANALYTICAL_AUTOMATION_TOLERANCES"));
            }
        }

        [Fact]
        public void TheConnectivityReportIsReadIntoGroupsOfElements()
        {
            // The groups are comma lists in which the empty entry is dropped, leaving "1 2" and
            // "3". Boundary-condition lists are flattened with duplicates kept, giving 5, 6, 6. An
            // empty OpeningNodes string gives no ids.
            var report = new JObjectConverter(JObject.Parse(@"{ ""ConnectivityPercentage"": 75.5, ""TotalNodesCount"": 8, ""UnconnectedNodes"": ""4,7"",
                ""UnconnectedAElems"": [ ""1,2"", """", ""3"" ], ""AnElemsThatNeedBC"": [ ""5,6"", ""6"" ], ""OpeningNodes"": """" }"));
            Assert.True(report.IsValid);
            Assert.Equal(75.5, report.ConnectivityPercentage);
            Assert.Equal(new long[] { 4, 7 }, report.UnconnectedAnalyticalNodes.Select(id => id.Value));
            Assert.Equal(new[] { "1 2", "3" }, report.UnconnectedGroups.Select(g => string.Join(" ", g.Select(id => id.Value))));
            Assert.Equal(new long[] { 5, 6, 6 }, report.ElemsRequireBoundaryConditions.Select(id => id.Value));
            Assert.Empty(report.OpeningNodes);

            // A non-numeric id, x, makes the report invalid, yet TotalNodesCount is still read. A
            // null object is invalid as well.
            var broken = new JObjectConverter(JObject.Parse(@"{ ""TotalNodesCount"": 3, ""UnconnectedNodes"": ""4,x"" }"));
            Assert.False(broken.IsValid);
            Assert.Equal(3, broken.TotalNodesCount);
            Assert.False(new JObjectConverter(null).IsValid);
        }
    }
}
