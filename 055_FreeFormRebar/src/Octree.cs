/*
 * Node of MeshIntersection's tree: leaves have Children null and hold each mesh's triangle
 * indices, while inner nodes hold children.
 */
using System.Collections.Generic;

namespace FreeFormRebar
{
    public class Octree
    {
        public Octree()
        {
            Children = new List<Octree>();
            M1Indices = new List<int>();
            M2Indices = new List<int>();
        }

        public List<Octree> Children { get; set; }
        public List<int> M1Indices { get; set; }
        public List<int> M2Indices { get; set; }
    }
}
