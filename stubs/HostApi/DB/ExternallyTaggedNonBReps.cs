// Stand-in for the host's API: the geometry objects that an add-in hands the host for an element.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ExternallyTaggedNonBReps
    {
        private readonly List<AugmentationGeometryObject> m_objects = new List<AugmentationGeometryObject>();

        public void Add(AugmentationGeometryObject geometryObject) => m_objects.Add(geometryObject);

        public IList<AugmentationGeometryObject> GetObjects() => new List<AugmentationGeometryObject>(m_objects);
    }
}
