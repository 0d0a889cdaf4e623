// Stand-in for the host's API: a placed instance of a family.
namespace Autodesk.Revit.DB
{
    public class FamilyInstance : Element
    {
        public FamilyInstance(Document document) : base(document)
        {
            Location = new LocationPoint(XYZ.Zero);
        }

        /// <summary>True when the instance's placement holds a reflection.</summary>
        public bool Mirrored => Location is LocationPoint point && point.Placement.HasReflection;

        public Transform GetTransform() => Location is LocationPoint point ? new Transform(point.Placement) : Transform.Identity;
    }
}
