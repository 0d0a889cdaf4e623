using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.SiteUI.ADP;
using Autodesk.SiteUI.Handlers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The toposolid cut-void stability setting. Mono has no WPF: the command's handler names the settings window's type,
    /// so Mono can't compile it, and the host reports it failed; the window's OK (a transaction that sets the stability)
    /// is followed through the code only.
    /// </summary>
    public class SiteUITests
    {
        private const string Manifest = "Autodesk.SiteUI";
        private const string Command = "ID_SITE_BOOLEAN_PERTURBATION_UI";

        private static JObject Site() => TestHost.Model(
            JObject.FromObject(new { id = 1, @class = "ProjectInfo", name = "Project Information", parameters = new { CutVoidStability = 0 } }),
            JObject.FromObject(new { id = 2, @class = "Toposolid", name = "Toposolid 1", points = new[] { new[] { 0.0, 0.0, 0.0 } } }));

        [Fact]
        public void CommandNeedsAModelAndRunsUpToTheSettingsWindow()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, Manifest))
            {
                session.Open(Site());
                var console = Console.Out;
                var shown = new StringWriter();
                Console.SetOut(shown);
                try
                {
                    // Mono can't load the window: either the handler can't compile, or the window fails and the error is shown.
                    var outcome = session.Run(Command);
                    Assert.True(outcome.Contains("PresentationFramework") || outcome == "executed" && shown.ToString().Contains("could not be opened"), outcome);
                }
                finally
                {
                    Console.SetOut(console);
                }
                session.Save();
                session.UIApplication.ActiveUIDocument = null;
                Assert.Equal("disabled", session.Run(Command));
            }
            Assert.Contains("binds command " + Command, output.ToString());
            Assert.Contains("saved Test: no changes", output.ToString());
        }

        [Fact]
        public void CheckboxClickIsSentAsAWaypointOfTheAddIn()
        {
            var output = new StringWriter();
            using (TestHost.Start(output, Manifest))
            {
                ADPDataCollector.Instance.collectADPData(ADPDataCollector.s_booleanPerturbationWaypoint,
                    new Dictionary<string, string> { { "Rvt.SiteUI.BooleanPerturbation.MaxFactorCheckBox", "True" } });
            }
            Assert.Contains("AdpData: addin=3e6d5b0a-0460-4c1f-9a46-0046c0de0046;scope=Plugin, Device, Time;type=Waypoint, Perfomance;"
                + "waypoint Rvt.SiteUI.BooleanPerturbation;Rvt.SiteUI.BooleanPerturbation.MaxFactorCheckBox=True", output.ToString());
        }

        [Fact]
        public void AnErrorIsShownInATaskDialog()
        {
            var console = Console.Out;
            var shown = new StringWriter();
            Console.SetOut(shown);
            try
            {
                ErrorMessageBox.Show("The dialog could not be opened.");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Equal("[TaskDialog] Site: The dialog could not be opened. -> Close", shown.ToString().Trim());
        }
    }
}
