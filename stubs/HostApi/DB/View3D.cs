// Stand-in for the host's API: a 3D view of the model; its orientation ("eye; up; forward", each "x y z") and perspective are kept in
// its parameters, looking down from above by default.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class View3D : View
    {
        public View3D(Document document) : base(document)
        {
            ViewType = ViewType.ThreeD;
        }

        public bool IsPerspective => ParameterStore.TryGetValue("IsPerspective", out var value) && System.Convert.ToBoolean(value);

        public ViewOrientation3D GetOrientation()
        {
            var text = ParameterStore.TryGetValue("Orientation", out var value) ? (string)value : "0 0 10; 0 1 0; 0 0 -1";
            var points = text.Split(';').Select(p => p.Trim().Split(' ').Select(double.Parse).ToArray()).Select(c => new XYZ(c[0], c[1], c[2])).ToArray();
            return new ViewOrientation3D(points[0], points[1], points[2]);
        }

        public void SetOrientation(ViewOrientation3D orientation) =>
            ParameterStore["Orientation"] = string.Join("; ", new[] { orientation.EyePosition, orientation.UpDirection, orientation.ForwardDirection }
                .Select(p => System.FormattableString.Invariant($"{p.X} {p.Y} {p.Z}")));
    }
}
