// Stand-in for the host's API: the geometry objects of an element.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> m_objects = new List<GeometryObject>();

        /// <summary>Stand-in plumbing: adds a geometry object.</summary>
        public void Add(GeometryObject geometryObject) => m_objects.Add(geometryObject);
        public IEnumerator<GeometryObject> GetEnumerator() => m_objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
