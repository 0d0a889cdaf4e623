// Stand-in for the host's API: a closed loop of points of an analytical surface, opening or space.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    public class Polyloop
    {
        private readonly List<XYZ> m_points;

        public Polyloop(IList<XYZ> points)
        {
            m_points = points.ToList();
        }

        public IList<XYZ> GetPoints() => m_points.ToList();

        /// <summary>Stand-in plumbing: the loops of a model file's parameter, "x y z, x y z, ..." a loop, loops apart by ";".</summary>
        internal static IList<Polyloop> Parse(string text) => (text ?? string.Empty)
            .Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries)
            .Select(loop => new Polyloop(loop.Split(',').Select(point => point.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).Select(c => new XYZ(c[0], c[1], c[2])).ToList()))
            .ToList();
    }
}
