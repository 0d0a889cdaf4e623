// Stand-in for the host's API: one triangle of a mesh.
namespace Autodesk.Revit.DB
{
    public class MeshTriangle
    {
        private readonly XYZ[] m_vertices;

        /// <summary>Stand-in plumbing.</summary>
        public MeshTriangle(XYZ vertex0, XYZ vertex1, XYZ vertex2)
        {
            m_vertices = new[] { vertex0, vertex1, vertex2 };
        }

        public XYZ get_Vertex(int index) => m_vertices[index];
    }
}
