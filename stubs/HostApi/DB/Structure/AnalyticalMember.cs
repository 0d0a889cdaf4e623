// Stand-in for the host's API: an analytical member (beam, column, brace) with the forces and release conditions at its ends, kept in
// its parameters so they are saved with the model: "MemberForces" and "ReleaseConditions", each end as "start|end: x y z x y z"
// (forces then moments; released components as 1 or 0), ends separated by ";".
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public class AnalyticalMember : Element
    {
        public AnalyticalMember(Document document) : base(document) { }

        /// <summary>The member's analytical line.</summary>
        public Curve GetCurve() => (Location as LocationCurve)?.Curve;

        private IEnumerable<(bool Start, double[] Values)> Ends(string parameter) =>
            (ParameterStore.TryGetValue(parameter, out var value) ? value as string : null ?? string.Empty)
                .Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries).Select(end => end.Split(':'))
                .Select(end => (end[0].Trim() == "start", end[1].Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()));

        /// <summary>The forces of the ends that have some: none, one or both.</summary>
        public IList<MemberForces> GetMemberForces() =>
            Ends("MemberForces").Select(end => new MemberForces(end.Start, new XYZ(end.Values[0], end.Values[1], end.Values[2]), new XYZ(end.Values[3], end.Values[4], end.Values[5]))).ToList();

        public IList<ReleaseConditions> GetReleaseConditions() =>
            Ends("ReleaseConditions").Select(end => new ReleaseConditions(end.Start, end.Values[0] != 0, end.Values[1] != 0, end.Values[2] != 0, end.Values[3] != 0, end.Values[4] != 0, end.Values[5] != 0)).ToList();

        /// <summary>Sets the forces of the end the value names; only inside a transaction.</summary>
        public void SetMemberForces(MemberForces memberForces)
        {
            if (!Document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not modifiable: no transaction is open.");
            }
            var ends = GetMemberForces().Where(end => end.Start != memberForces.Start).Append(memberForces).OrderBy(end => !end.Start);
            ParameterStore["MemberForces"] = string.Join("; ", ends.Select(end => (end.Start ? "start: " : "end: ") + string.Join(" ",
                new[] { end.Force.X, end.Force.Y, end.Force.Z, end.Moment.X, end.Moment.Y, end.Moment.Z }.Select(v => v.ToString("R", CultureInfo.InvariantCulture)))));
        }
    }
}
