// Stand-in for the host's API: the id that an add-in gives a piece of geometry it adds to an element.
namespace Autodesk.Revit.DB
{
    public class ExternalGeometryId
    {
        public ExternalGeometryId(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public override bool Equals(object obj) => obj is ExternalGeometryId other && other.Id == Id;

        public override int GetHashCode() => Id?.GetHashCode() ?? 0;
    }
}
