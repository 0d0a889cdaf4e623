// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Geometry.Polyline3d, with the members its callers use.
namespace Autodesk.AdvanceSteel.Geometry
{
    public partial class Polyline3d
    {
        public Polyline3d() { }
        /// <summary>Adds a vertex with its segment information at the end.</summary>
        public void Append(global::Autodesk.AdvanceSteel.Geometry.Point3d point, global::Autodesk.AdvanceSteel.Geometry.VertexInfo info, bool close)
        {
            var vertices = new global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.Geometry.Point3d>(Vertices ?? new global::Autodesk.AdvanceSteel.Geometry.Point3d[0]) { point };
            Vertices = vertices.ToArray();
            VertexCount = Vertices.Length;
        }
        public global::Autodesk.AdvanceSteel.Geometry.Point3d[] Vertices { get; set; }
        public dynamic VertexInformation { get; set; }
        public int VertexCount { get; set; }
        public void GetVertexAt(int p0, out global::Autodesk.AdvanceSteel.Geometry.Point3d p1) { p1 = default; }
        public void GetVertexInfoAt(int p0, out global::Autodesk.AdvanceSteel.Geometry.VertexInfo p1) { p1 = default; }
        public void Reinitialize() { }
        public dynamic PolyNormal { get; set; }
        public void Project(global::Autodesk.AdvanceSteel.Geometry.Plane p0, object p1) { }
        public void IntersectWith(global::Autodesk.AdvanceSteel.Geometry.Polyline3d p0, out global::Autodesk.AdvanceSteel.Geometry.Point3d[] p1) { p1 = default; }
        public bool IsDisjointInside(global::Autodesk.AdvanceSteel.Geometry.Polyline3d p0) { return default; }
        public global::Autodesk.AdvanceSteel.Geometry.Vector3d Normal { get; set; }
        public Polyline3d(global::Autodesk.AdvanceSteel.Geometry.Point3d[] p0, global::Autodesk.AdvanceSteel.Geometry.VertexInfo[] p1, bool p2, bool p3) { }
        public static global::Autodesk.AdvanceSteel.Geometry.Polyline3d CreateFromVerticesAndBulges(global::Autodesk.AdvanceSteel.Geometry.Point3d[] p0, object p1, global::Autodesk.AdvanceSteel.Geometry.Vector3d p2, bool p3) { return default; }
        public bool IsValid { get; set; }
    }
}
