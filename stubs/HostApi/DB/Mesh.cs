// Stand-in for the host's API: a triangulated mesh.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Mesh : GeometryObject
    {
        private readonly List<MeshTriangle> m_triangles;

        /// <summary>Stand-in plumbing.</summary>
        public Mesh(IList<MeshTriangle> triangles)
        {
            m_triangles = triangles.ToList();
        }

        public int NumTriangles => m_triangles.Count;
        public MeshTriangle get_Triangle(int index) => m_triangles[index];
        public Mesh get_Transformed(Transform transform) =>
            new Mesh(m_triangles.Select(t => new MeshTriangle(transform.OfPoint(t.get_Vertex(0)), transform.OfPoint(t.get_Vertex(1)), transform.OfPoint(t.get_Vertex(2)))).ToList());
    }
}
