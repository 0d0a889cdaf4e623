/*
 * Checks the member forces add-in in two ways. The first goes through a test host session that
 * selects one analytical member and runs the forces command. The second works directly on the
 * MemberForces and PhysicalQuantitie types. MemberForces values combine with +, and each component
 * carries a Status (Single, Multiple or Released) that the merge, edit and grid-row tests trace.
 */
using System.IO;
using Autodesk.Revit.DB;
using MemberForcesUI;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Part 097: the member forces server that the host hands the selected analytical members, the merge of several members' end
    /// forces into one grid, and the grid's values in the document's units.
    /// </summary>
    public class MemberForcesUITests
    {
        private static JObject Member(long id, string category, string forces, string releases) => JObject.FromObject(new
        {
            id, @class = "AnalyticalMember", category, name = "M" + id, parameters = new { MemberForces = forces, ReleaseConditions = releases },
        });

        [Fact]
        public void TheHostHandsTheSelectedMembersToTheServerWhichRunsUpToItsGrid()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "MemberForcesUI"))
            {
                var model = TestHost.Model(Member(1, "OST_BeamAnalytical", "start: 10 0 5 0 0 2; end: -10 0 5 0 0 -2", "start: 0 0 0 1 0 0; end: 0 0 0 0 0 0"));
                // Selecting element 1 is what makes the host hand this member to the server.
                model["selection"] = new JArray(1);
                session.Open(model);
                var outcome = session.Run("STRUCTURAL_MEMBER_FORCES");
                // Mono has no WPF: the run ends where the grid's window is made, and the member keeps its forces.
                Assert.Contains("PresentationFramework", outcome);
                // Saving the model shows the member's forces are unchanged after the interrupted
                // run.
                Assert.Contains("start: 10 0 5", session.Save().ToString());
            }
            Assert.Contains("adds server Internal Forces Server to MemberForcesService (active)", output.ToString());
            Assert.Contains("host: member forces of 1 go to Internal Forces Server", output.ToString());
        }

        /// <summary>
        /// Builds one member end with force (fx, 0, 5) and moment (0, 0, mz). releaseFx sets the
        /// second flag given to ReleaseConditions, which the merge reads as a released X force.
        /// </summary>
        private static MemberForces End(double fx, double mz, bool releaseFx = false) =>
            new MemberForces(true, new XYZ(fx, 0, 5), new XYZ(0, 0, mz), new Autodesk.Revit.DB.Structure.ReleaseConditions(true, releaseFx, false, false, false, false, false));

        [Fact]
        public void MergedMembersShowAValueOnlyWhereAllAgreeAndNoneIsReleased()
        {
            // Fx 10 against 12 with X released gives Released rather than Multiple. Fz 5 and 5
            // agree, and Mz 2 and 2 agree, so both stay Single.
            var merged = End(10, 2) + End(12, 2, releaseFx: true);
            Assert.Equal(Status.Released, merged.ForceStatus.X);
            Assert.Equal(Status.Single, merged.ForceStatus.Z);
            Assert.Equal(Status.Single, merged.MomentStatus.Z);

            // Without the release, Fx 10 against 12 and Mz 2 against 3 differ and become Multiple,
            // while Fy 0 and 0 stays Single.
            merged = End(10, 2) + End(12, 3);
            Assert.Equal(Status.Multiple, merged.ForceStatus.X);
            Assert.Equal(Status.Multiple, merged.MomentStatus.Z);
            Assert.Equal(Status.Single, merged.ForceStatus.Y);
            // The values are the last member's.
            Assert.Equal(12, merged.Force.X);
        }

        [Fact]
        public void AnEditReachesOnlyTheComponentsThatShowOneValue()
        {
            var edited = new MemberForces(true, new XYZ(7, 8, 9), new XYZ(1, 2, 3));
            edited.ForceStatus.Y = Status.Multiple;
            edited.ForceStatus.Z = Status.Released;
            // With X Single, Y Multiple and Z Released, the result keeps 7 for X and takes 200 and
            // 300 for Y and Z.
            var force = edited.updateModifiedForce(new XYZ(100, 200, 300));
            Assert.Equal(new[] { 7.0, 200.0, 300.0 }, new[] { force.X, force.Y, force.Z });
            // The moment's components all keep their Single status, and the result keeps 1, 2, 3.
            var moment = edited.updateModifiedMoment(new XYZ(100, 200, 300));
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, new[] { moment.X, moment.Y, moment.Z });
        }

        [Fact]
        public void GridValuesAreShownAndReadInTheDocumentsUnits()
        {
            var units = new Units(UnitSystem.Metric);
            // 1000 N in internal units (kg·ft/s²).
            var row = new PhysicalQuantitie("Fx ", 1000 / 0.3048, Status.Single, 1, Status.Multiple, SpecTypeId.Force, units);
            // Start holds Single 1000/0.3048, shown in the metric force unit as 1.00 kN; End holds
            // Multiple 1.
            Assert.Equal("Fx (kN)", row.RowHeaderName);
            Assert.Equal("1.00", row.Start.ValueText);
            // Several values show none.
            Assert.Equal("", row.End.ValueText);
            // Typing into a Multiple cell makes it Single and stores 2.5 kN converted back to
            // 2500/0.3048 internal units.
            row.End.ValueText = "2.5";
            Assert.Equal(Status.Single, row.End.IsMulti);
            Assert.Equal(2500 / 0.3048, row.End.Value, 6);
            row.Start.ValueText = "abc";
            // Text that does not parse leaves the value at 0.
            Assert.Equal(0, row.Start.Value);
            // A Released component's cell cannot be edited.
            Assert.False(new PhysicalQuantitie("Mx", 0, Status.Released, 0, Status.Single, SpecTypeId.Moment, units).Start.IsCellEnable);
        }
    }
}
