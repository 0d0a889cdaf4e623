// Stand-in for the steel modelling library: a plate in its definition plane, its outer contour and thickness, and the contour geometry its callers need.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Geometry;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class Plate : MainAlias
    {
        private Polyline3d m_contour = new Polyline3d();

        public Plate() : this(new Plane(), Point3d.kOrigin) { }

        /// <summary>A plate in the plane, its origin at the point; its contour is set after.</summary>
        public Plate(Plane plane, Point3d origin)
        {
            DefinitionPlane = new Plane(origin, plane.Normal);
        }

        public Plane DefinitionPlane { get; private set; }
        public Vector3d PlateNormal => new Vector3d(DefinitionPlane.Normal);
        public double Thickness { get; set; } = 10.0;
        /// <summary>Where the plate lies about its plane: 0 on the positive side, -1 on the other, -0.5 centred.</summary>
        public double Portioning { get; set; }

        public override eObjectType Type() => eObjectType.kPlate;
        protected internal override IEnumerable<eObjectType> Kinds() => new[] { eObjectType.kPlateObj, eObjectType.kAnyPlate };

        /// <summary>Sets the outer contour (projected on the plate's plane); the features whose points fall outside it are erased and told.</summary>
        public bool SetOuterContour(Polyline3d contour, out IEnumerable<ObjectId> deletedFeatures, out IEnumerable<ObjectId> addedFeatures)
        {
            addedFeatures = new List<ObjectId>();
            if (contour == null || contour.VertexCount < 3)
            {
                deletedFeatures = new List<ObjectId>();
                return false;
            }
            var projected = new Polyline3d(contour.Vertices.Select(p => p.OrthoProject(DefinitionPlane)).ToArray(), contour.VertexInformation, true, true);
            var outside = Resolve(GetFeatures()).OfType<PlateContourNotch>().Where(n => !projected.IsDisjointInside(n.GetPolygon())).ToList();
            deletedFeatures = outside.Select(n => n.GetObjectId()).ToList();
            foreach (var notch in outside)
                DelFeature(notch);
            m_contour = projected;
            MarkModified();
            return true;
        }

        public Polyline3d GetOuterContour(Matrix3d transformation) =>
            new Polyline3d(m_contour.Vertices.Select(transformation.OfPoint).ToArray(), m_contour.VertexInformation, true, true);

        public Polyline3d GetOuterContour(Matrix3d transformation, bool withFeatures, bool withOpenings, Modeler.BodyContext.eBodyContext bodyContext) => GetOuterContour(transformation);

        /// <summary>The contour on the plate's face, the given part of the thickness along its normal.</summary>
        public void GetBaseContourPolygon(double thicknessFactor, out Polyline3d polygon)
        {
            var offset = PlateNormal * (Thickness * (thicknessFactor + Portioning));
            polygon = new Polyline3d(m_contour.Vertices.Select(p => p + offset).ToArray(), m_contour.VertexInformation, true, true);
        }

        /// <summary>The contour's vertex nearest the point, and the edge that starts there.</summary>
        public void GetEdgeAndVertex(Point3d point, out int edge, out int vertex)
        {
            var vertices = m_contour.Vertices;
            vertex = vertices.Length == 0 ? -1 : Enumerable.Range(0, vertices.Length).OrderBy(i => vertices[i].DistanceTo(point)).First();
            edge = vertex;
        }

        public override void TransformBy(Matrix3d transformation)
        {
            DefinitionPlane = new Plane(transformation.OfPoint(DefinitionPlane.Origin), transformation.OfVector(DefinitionPlane.Normal));
            m_contour = GetOuterContour(transformation);
            MarkModified();
        }

        public override void Accept(VisitorBase visitor) => visitor.visit_Plate(this);
    }
}
