// Stand-in for the host's API: a plane that model curves are drawn on; kept in the model as its origin and normal.
namespace Autodesk.Revit.DB
{
    public class SketchPlane : Element
    {
        public SketchPlane(Document document) : base(document) { }

        public static SketchPlane Create(Document document, Plane plane)
        {
            if (!document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            }
            var sketchPlane = new SketchPlane(document) { Location = new LocationPoint(Transform.CreateTranslation(plane.Origin)) };
            sketchPlane.ParameterValues["Normal"] = $"{plane.Normal.X},{plane.Normal.Y},{plane.Normal.Z}";
            document.AddElement(sketchPlane);
            return sketchPlane;
        }
    }
}
