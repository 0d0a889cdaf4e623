// Stand-in for the host's API: geometry that an add-in adds to an element, under its own id.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class AugmentationGeometryObject
    {
        public AugmentationGeometryObject(ExternalGeometryId geometryId, GeometryObject geometryObject)
            : this(geometryId, new List<GeometryObject> { geometryObject }) { }

        public AugmentationGeometryObject(ExternalGeometryId geometryId, IList<GeometryObject> geometryObjects)
        {
            GeometryId = geometryId;
            GeometryObjects = new List<GeometryObject>(geometryObjects);
        }

        public ExternalGeometryId GeometryId { get; }
        public IList<GeometryObject> GeometryObjects { get; }
        public ExternallyTaggedNonBRepUsage Usage { get; private set; }

        public void SetUsage(ExternallyTaggedNonBRepUsage usage) => Usage = usage;
    }
}
