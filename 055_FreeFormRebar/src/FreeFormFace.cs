/*
 * Wraps a Revit Face with the Transform that places it in document space, so callers can pass and
 * receive document-space points, curves and normals while the geometry queries run in the face's
 * own coordinates. Most queries map their input through ReverseTransform, ask the Face or its
 * underlying surface, then map the answer back through Transform. Instances come from a rebar
 * constraint's target host face or from an explicit face and transform, and both constructors fill
 * a cached bounding box that later cutting-plane and intersection checks read. Further methods
 * intersect the face with curves, other faces and solids, split curves on its edge loops, measure
 * along curves to the face, and lazily find the element solid that carries the face.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FreeFormRebar {
    public class FreeFormFace {
        /// <summary>
        /// Keeps instances from being built except through the public constructors or the static
        /// factory.
        /// </summary>
        private FreeFormFace() { }
        /// <summary>
        /// Axis-aligned box of the tessellated edge points, already in document space because
        /// setBBox tessellates edges moved by Transform; it stays null when there is no face or no
        /// edge, and GetBBoxCorners then reports false.
        /// </summary>
        private BoundingBox bbox;
        /// <summary>
        /// Cached solid: IntersectRevitFaceWithCreatedFace sets it on a created face to the
        /// extrusion of its outline, and GetSolid returns it without touching the document whenever
        /// it is non-null.
        /// </summary>
        private Solid solid;
        /// <summary>
        /// Null when a constructor received null input; methods that test for this return null,
        /// false or an empty list.
        /// </summary>
        public Face Face {
            get;
            set;
        }
        /// <summary>
        /// Maps face coordinates to document coordinates; both constructors start it at Identity so
        /// the later OfPoint and Inverse calls always have a transform to work with.
        /// </summary>
        public Transform Transform {
            get;
            set;
        }
        public double Offset {
            get;
            set;
        }
        /// <summary>
        /// Computed on every read, so it follows later changes to Transform; it carries
        /// document-space ("Trf") points into the face's own coordinates.
        /// </summary>
        public Transform ReverseTransform {
            get { return Transform.Inverse; }
        }
        /// <summary>
        /// Used by Equals to match faces and by GetSolid to find the host element in the document.
        /// </summary>
        public Reference Reference {
            get;
            set;
        }
        /// <summary>
        /// Cover distance of the target, filled from the constraint's cover type by
        /// GetFreeFormFacesFromConstraint and zero otherwise.
        /// </summary>
        public double CoverDistance {
            get;
            set;
        }
        /// <summary>
        /// This method will construct a FreeFormFace using the host of a rebar 
        /// </summary>
        /// <param name="constraint">The constraint whose host face will be used</param>
        /// <param name="nTargetIndex">The index of the host face/target in the collection</param>
        public FreeFormFace(RebarConstraint constraint, int nTargetIndex) {
            // Transform is set before the null check, so an instance made from a null constraint
            // still has an identity transform next to its null Face.
            Transform = Transform.Identity;
            CoverDistance = 0;
            if (null == constraint) {
                return;
            }
            // The API writes the host's transform into the Transform object passed in, so
            // this.Transform must already exist before this call.
            this.Face = constraint.GetTargetHostFaceAndTransform(nTargetIndex, this.Transform);
            Reference = constraint.GetTargetHostFaceReference(nTargetIndex);
            // setBBox must run after both Face and Transform are set, because it tessellates edges
            // already moved into document space.
            setBBox();
        }

        /// <summary>
        /// A null trf keeps the identity transform; the Reference comes from the face itself, and
        /// GetFreeFormFacesFromConstraint later replaces it with the constraint's reference.
        /// </summary>
        public FreeFormFace(Face face, Transform trf) {
            Transform = Transform.Identity;
            CoverDistance = 0;
            if (null == face) {
                return;
            }
            this.Face = face;
            if (null != trf) { this.Transform = trf; }
            Reference = Face.Reference;
            setBBox();

        }
        /// <summary>
        /// Check whether 2 faces are the same
        /// </summary>
        /// <param name="oFace">FreeFormFace</param>
        /// <returns>whether the faces are the same and no exceptions</returns>
        public Boolean Equals(FreeFormFace oFace) {
            //oFace is in Document space!
            //Since we don't have the constraint objects, we use the References instead
            if ((null == this.Face) || (null == oFace)) {
                // A wrapper without a Face never equals anything, itself included.
                return false;
            }
            // Matching references win first, since two wrappers of the same host face can hold
            // different Face objects.
            if ((null != this.Reference) && (null != oFace.Reference) && this.Reference.Equals(oFace.Reference)) { 
                return true; 
            }
            // Without usable references, falls back to comparing the two Face objects with ==;
            // IsFaceInList relies on this overload.
            return this.Face == oFace.Face;
        }

        public Boolean HasValidFace() {
            return null != this.Face;
        }

        public Boolean isPlanarFace() {
            // PlanarFace is Revit's subclass for flat faces, so any curved face gives false.
            return null!=(this.Face as PlanarFace);
        }
        /// <summary>
        /// The point counts as on the face only when it projects inside the face's boundaries and
        /// the projection distance is within the distance-to-face tolerance; a point beyond the
        /// edges gives false even if it lies on the extended surface.
        /// </summary>
        public Boolean isPointOnFace(XYZ pointTrf) {
            IntersectionResult irOrig;
            if (null == ProjectPointOnFace(pointTrf, out irOrig)) {
                return false;
            }
            var offset = irOrig?.Distance;
            return DoubleUtils.IsZero(offset, DoubleUtils.GetDistToFaceTolerance());
        }
        /// <summary>
        /// The normal is computed in face coordinates at uvPoint and carried into document space by
        /// trf when given, else by this.Transform; OfVector ignores translation, so only rotation
        /// affects it.
        /// </summary>
        public XYZ ComputeNormal(UV uvPoint, Transform trf=null) {
            if (null == this.Face) {
                return null;
            }
            var norm = this.Face.ComputeNormal(uvPoint);
            if (null != trf) {
                return trf.OfVector(norm);
            }
            return Transform.OfVector(norm);
        }
        /// <summary>
        /// When the point projects inside the face, the normal comes from that hit's UV; otherwise
        /// it falls back to the unbounded surface projection, whose normal output is already in
        /// document space.
        /// </summary>
        public XYZ GetNormalForPoint(XYZ pointTrf, Transform trf=null) {
            IntersectionResult ir;
            ProjectPointOnFace(pointTrf, out ir, trf);
            if (null == ir) {
                XYZ tempNorm = null;
                ProjectPointOnSurface(pointTrf, out tempNorm);
                return tempNorm;
            }
            // With an override, trf maps document to face, so its Inverse maps the normal back;
            // without one, null lets ComputeNormal use this.Transform.
            return ComputeNormal(ir.UVPoint, trf?.Inverse);
        }
        /// <summary>
        /// The mesh stays in face coordinates and is not moved by Transform.
        /// </summary>
        public Mesh Triangulate() {
            if (null == this.Face) {
                return null;
            }
            return this.Face.Triangulate();
        }
        /// <summary>
        /// Loops stay in face coordinates, and a missing face gives an empty list rather than null.
        /// </summary>
        public List<CurveLoop> GetEdgesAsCurveLoops() {
            if (null == this.Face) {
                return new List<CurveLoop>();
            }
            return this.Face.GetEdgesAsCurveLoops().ToList();
        }

        /// <summary>
        /// Projects a point onto an edge curve given in the face's coordinate system
        /// </summary>
        /// <param name="pointTrf"></param>
        /// <returns></returns>
        public IntersectionResult ProjectPointOnEdge(Curve edgeOrig, XYZ pointTrf, Transform overrideTrf = null) {
            // When overrideTrf is given, it replaces ReverseTransform as the document-to-face
            // mapping for the point.
            if (null == edgeOrig) {
                return null;
            }
            //We need to use the face's coordinate system to perform the translation, not the doc's
            var newPoint = null == overrideTrf ? ReverseTransform.OfPoint(pointTrf) : overrideTrf.OfPoint(pointTrf);
            var ir = edgeOrig.Project(newPoint);//We don't have to use a transformed curve: we're doing this in 
            // The result's XYZPoint and Parameter stay in face coordinates; unlike
            // ProjectPointOnFace, nothing maps the point back to document space.
            return ir;
        }
        /// <summary>
        /// Face.Project returns null when the point does not project inside the face's boundaries,
        /// so a null result here means "off the bounded face" and the out parameter keeps the raw
        /// face-space hit (UV, distance) for isPointOnFace and GetNormalForPoint.
        /// </summary>
        public XYZ ProjectPointOnFace(XYZ pointTrf, out IntersectionResult irOrig, Transform overrideTrf = null) {
            // Cleared first so every early return leaves the caller a defined null.
            irOrig = null;
            if (null == this.Face) {
                return null;
            }
            //We need to use the face's coordinate system to perform the translation, not the doc's
            var newPoint = null == overrideTrf ? ReverseTransform.OfPoint(pointTrf) : overrideTrf.OfPoint(pointTrf);
            irOrig = this.Face.Project(newPoint);
            if (null == irOrig) {
                return null;
            }

            // With overrideTrf, the hit goes back through overrideTrf.Inverse; without it, through
            // Transform, which is identity when none was supplied.
            return null == overrideTrf ? null != this.Transform ? this.Transform.OfPoint(irOrig.XYZPoint) : irOrig.XYZPoint : overrideTrf.Inverse.OfPoint(irOrig.XYZPoint);
        }
        public XYZ ProjectPointOnFace(XYZ pointTrf, Transform overrideTrf = null) {
            IntersectionResult irOrig;
            return ProjectPointOnFace(pointTrf, out irOrig, overrideTrf);
        }

        /// <summary>
        /// Tries three projections in falling strictness: onto the bounded face (OnFace), onto the
        /// face's unbounded surface (OnSurface), then onto the line from
        /// GeomUtils.getDataForFaceExtension (OnEdgeExtent). The first one that yields a point sets
        /// the status and the normal used. On success the projected point is moved along that
        /// normal to give offsetPointTrf.
        /// </summary>
        public FreeFormFaceProjectionStatus OffsetPoint(XYZ pointTrf, double offset,
                                             out XYZ projectedPointTrf, out XYZ offsetPointTrf,
                                             out XYZ normalTrf, out XYZ tangentTrf,
                                             out double distanceToFace) {
            normalTrf = null;
            tangentTrf = null;
            offsetPointTrf = null;
            // MaxValue stays as the distance whenever no projection succeeds.
            distanceToFace = double.MaxValue;

            var success = FreeFormFaceProjectionStatus.Failed;
            projectedPointTrf = this.ProjectPointOnFace(pointTrf);

            XYZ offsetP = null;
            if (null != projectedPointTrf) {
                // GetNormalForPoint repeats the projection to get the UV at which the normal is
                // computed.
                normalTrf = this.GetNormalForPoint(pointTrf);
                success = FreeFormFaceProjectionStatus.OnFace;
            }
            else {
                projectedPointTrf = this.ProjectPointOnSurface(pointTrf, out normalTrf);
                if (null != projectedPointTrf) {
                    success = FreeFormFaceProjectionStatus.OnSurface;
                }
                else {
                    //try to get closer to user input:
                    //get longest edge from face using bbox
                    var line = GeomUtils.getDataForFaceExtension(this, pointTrf, out tangentTrf, out normalTrf, out offsetP);
                    if (null != line) {
                        success = FreeFormFaceProjectionStatus.OnEdgeExtent;
                    }
                    // A null result ends the method with Failed and projectedPointTrf null.
                    projectedPointTrf = GeomUtils.projectOnLine(pointTrf, line, offsetP);
                    if (null == projectedPointTrf) {
                        return FreeFormFaceProjectionStatus.Failed;
                    }
                }
            }
            if (success != FreeFormFaceProjectionStatus.Failed) {
                distanceToFace = pointTrf.DistanceTo(projectedPointTrf);
                // The offset length is |offset|, or the input point's own distance to its
                // projection when offset is zero within 1e-9; for example, offset 0 and a point
                // 0.3 from the face give an offset point 0.3 from the projection. The normal and
                // the signed offset go to switchDirIfNegativeValue.
                offsetPointTrf = FreeFormCurveUtils.OffsetPoint(projectedPointTrf,
                    GeomUtils.switchDirIfNegativeValue(normalTrf, offset), Math.Abs(DoubleUtils.IsZero(offset, 1e-9) ? distanceToFace : offset));
            }
            return success;
        }
        /// <summary>
        /// Projects a point onto the (possibly extended) face's surface
        /// </summary>
        /// <param name="pointTrf"></param>
        /// <returns></returns>
        public XYZ ProjectPointOnSurface(XYZ pointTrf, out XYZ normal) {
            UV uvPoint = null;
            var distance = double.MaxValue;
            normal = null;
            if (null == pointTrf) {
                return null;
            }

            var realFace = this.Face;
            var surf = realFace.GetSurface();
            if (null != surf) {
                try {
                    //We need to use the face's coordinate system to perform the projection, not the doc's
                    surf.Project(null != ReverseTransform ? ReverseTransform.OfPoint(pointTrf) : pointTrf, out uvPoint, out distance);
                    if (null != uvPoint) {
                        var ret = realFace.Evaluate(uvPoint);
                        normal = realFace.ComputeNormal(uvPoint);
                        if (null != Transform) {
                            ret = Transform.OfPoint(ret);
                            normal = Transform.OfVector(normal);
                        }
                        return ret;
                    }
                }
                catch {
                    // Any exception from projecting or evaluating gives null rather than
                    // propagating.
                    return null;//can't project onto the given surface
                }
            }
            return null;
        }

        public XYZ ProjectPointOnSurface(XYZ pointTrf) {
            XYZ normal;
            return ProjectPointOnSurface(pointTrf, out normal);
        }
        /// <summary>
        /// Finds the face's edge which contains the given point
        /// </summary>
        /// <param name="pointTrf"></param>
        /// <returns></returns>
        public Edge GetEdgeContainingPoint(XYZ pointTrf, out XYZ BasisXTrf) {
            // Walks every edge of every loop in order and returns the first edge whose curve
            // passes within 1e-9 of the point in face coordinates; BasisXTrf then holds the unit
            // tangent there in document space. Without a match, both the edge and BasisXTrf are
            // null.
            BasisXTrf = null;
            var real = null != Transform ? ReverseTransform.OfPoint(pointTrf) : pointTrf;
            var arrarr = this.Face.EdgeLoops;
            for (var i = 0; i < arrarr.Size; i++) {
                var arr = arrarr[i];
                for (var j = 0; j < arr.Size; j++) {
                    var edge = arr[j];
                    // AsCurveFollowingFace orients the curve in this face's loop direction, so the
                    // tangent follows the face's loop rather than the edge's own direction.
                    var curve = edge.AsCurveFollowingFace(Face);
                    var ir = curve.Project(real);
                    if (null != ir && DoubleUtils.IsZero(ir.Distance, 1e-9)) {
                        // ComputeDerivatives with false takes the raw parameter that Project
                        // returned; BasisX is the first derivative, transformed into document
                        // space before being normalized.
                        BasisXTrf = Transform.OfVector(curve.ComputeDerivatives(ir.Parameter, false).BasisX).Normalize();
                        return edge;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Intersects the curve from the parameter with this face
        /// </summary>
        /// <returns>The bar intersections found; may be empty if the curve doesn't intersect this face</returns>
        public List<BarIntersection> getBarIntersections(Curve curveTrf) {
            // The curve is moved into face space and intersected with the face, and each hit is
            // projected back onto the curve for its parameter. Bound curves keep every hit;
            // unbound ones keep only hits that DoubleUtils.IsLessThan places after parameter 0
            // within the face tolerance.
            List<BarIntersection> returnIi = new List<BarIntersection>();
            if (null == curveTrf) {
                return returnIi;
            }
            IntersectionResultArray resarr = null;
            // Face.Intersect needs the curve in the face's own coordinates.
            var realCurve = curveTrf.CreateTransformed(ReverseTransform);
            try {
                var res = Face.Intersect(realCurve, out resarr);
                // Only an Overlap result carries intersection points; every other result adds
                // nothing.
                if (SetComparisonResult.Overlap == res) {/*only add if within proximity OR curve has bound(lowest priority)*/
                    foreach (IntersectionResult ir in resarr) {
                        var isectOrig = realCurve.Project(ir.XYZPoint);
                        if (null != isectOrig) {
                            var inProximity = false;
                            if (curveTrf.IsBound) {
                                inProximity = true;
                            }
                            else {
                                if(DoubleUtils.IsLessThan(0, isectOrig.Parameter, DoubleUtils.GetDistToFaceTolerance())) { 
                                    inProximity = true;
                                }
                            }
                            if (inProximity) {
                                var bi = new BarIntersection();
                                // OnCurve is set only for bound curves, by comparing the hit and
                                // its projection on the curve after both go to document space;
                                // unbound curves always get false.
                                bi.OnCurve = realCurve.IsBound ? Transform.OfPoint(isectOrig.XYZPoint).IsAlmostEqualTo(Transform.OfPoint(ir.XYZPoint)) : false;
                                // Pairs the face-space hit with this face so callers can map it
                                // back through this face's Transform.
                                bi.CurveIntersection = new KeyValuePair<IntersectionResult, FreeFormFace>(ir, this);
                                returnIi.Add(bi);
                            }
                        }
                    }
                }
            }
            catch {
                //some issue parsing this face, continue
            }
            // An exception keeps the hits already collected and returns them.
            return returnIi;
        }
        public SetComparisonResult IntersectWithCurve(Curve curveTrf, out IntersectionResultArray results) {
            results = null;
            if (null == curveTrf) {
                // A null curve reports RightEmpty with null results; otherwise results stay in
                // face coordinates.
                return SetComparisonResult.RightEmpty;
            }
            var realCurve = curveTrf.CreateTransformed(ReverseTransform);
            return Face.Intersect(realCurve, out results);
        }

        /// <summary>
        /// Intersects this face with the created face using both solids and meshes, because solids not always retrieve faithfully the exact points
        /// </summary>
        /// <param name="face"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        public List<IntersectionInfo> IntersectWith(FreeFormFace face, Document doc) {
            // Solid-based intersection runs first when DebugModes enables it. Mesh triangulation
            // is the fallback when that throws or finds nothing and triangulation is enabled. Each
            // curve found becomes one IntersectionInfo pairing this face with the other. The
            // result is an empty list when neither path yields curves, and null only if curves
            // ends up null.
            var returnList = new List<IntersectionInfo>();
            // This IntersectionInfo carries no curve; it only hands both faces to the intersection
            // helpers.
            var ii = new IntersectionInfo(this, face, null);
            IList<Curve> curves = new List<Curve>();
            try {
                if (DebugModes.isSolidIntersectionEnabled()) {
                    curves = SolidIntersections.GetIntersectionFrom(doc, ii);
                }
            }
            catch { }
            if (null == curves || 0 == curves.Count) {
                if (DebugModes.isTriangulationEnabled()) {
                    curves = MeshIntersection.CalculateIntersection(ii);
                }
            }
            if (null == curves) {
                return null;
            }
            foreach (var curve in curves) {
                var IIres = new IntersectionInfo(this, face, curve);
                returnList.Add(IIres);
            }
            return returnList;
        }

        public FaceIntersectionFaceResult intersectWithUsingRevitAPI(FreeFormFace otherFace, out IList<Curve> intersectionCurvesTrf,
                                                                    Boolean curveInsideFaceBoundingBox = false, Boolean splitWithOuterLoop = false) {
            intersectionCurvesTrf = null;
            Curve curveOrig = null;
            // The API intersects the two Face objects as they are, with neither wrapper's
            // Transform applied; at most one curve comes back.
            var result = this.Face.Intersect(otherFace.Face, out curveOrig);
            if (null == curveOrig) {
                return FaceIntersectionFaceResult.NonIntersecting;
            }
            var curveTrf = curveOrig.CreateTransformed(this.Transform);

            // Without the bounding-box check, the single curve is returned in document space
            // together with the API's own result.
            if (false == curveInsideFaceBoundingBox) {
                intersectionCurvesTrf = new List<Curve>();
                intersectionCurvesTrf.Add(curveTrf);
                return result;
            }

            XYZ minOrig, maxOrig;
            if (!this.GetBBoxCorners(out minOrig, out maxOrig)) {
                return FaceIntersectionFaceResult.NonIntersecting;
            }
            // Example: a box from (0,0,0) to (2,2,0) grows to (-1,-1,-1) through (3,3,1) before
            // the endpoint test.
            minOrig -= new XYZ(1, 1, 1);
            maxOrig += new XYZ(1, 1, 1);//increased, avoid floating point issues
            if (GeomUtils.isSmallerOrEqualThen(minOrig, curveTrf.GetEndPoint(0)) && GeomUtils.isSmallerOrEqualThen(curveTrf.GetEndPoint(0), maxOrig) &&
                GeomUtils.isSmallerOrEqualThen(minOrig, curveTrf.GetEndPoint(1)) && GeomUtils.isSmallerOrEqualThen(curveTrf.GetEndPoint(1), maxOrig)) {
                if (splitWithOuterLoop) {
                    // Both endpoints lie in the grown box; the split may still come back null, and
                    // the status is Intersecting regardless. Without splitWithOuterLoop, this path
                    // falls through to NonIntersecting.
                    intersectionCurvesTrf = this.SplitCurveWithOuterLoop(curveTrf);
                    return FaceIntersectionFaceResult.Intersecting;
                }
            }
            return FaceIntersectionFaceResult.NonIntersecting;
        }

        /// <summary>
        /// Tries to find a solid on doc using created face as reference (boundaries, center)
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="createdFace"></param>
        /// <param name="createdFaceOrigin"></param>
        /// <returns></returns>
        public List<IntersectionInfo> IntersectRevitFaceWithCreatedFace(Document doc, FreeFormFace createdFace, XYZ createdFaceOrigin) {
            // Works only for created faces with exactly one edge loop. It builds the outline in
            // document space, extrudes it 10 units against the face's planar normal, and stores
            // that solid on the created face so the solid intersection can use it. The mesh
            // fallback runs when the solid path throws or finds nothing. Null comes back when
            // solid intersection is disabled, for multi-loop faces, when no curves are found, or
            // on any exception.
            try {
                if (!DebugModes.isSolidIntersectionEnabled()) {
                    return null;
                }
                var edGroups = createdFace.Face.EdgeLoops;
                // A face with holes has more than one loop and is not handled here.
                if (1 != edGroups.Size) {
                    return null;
                }
                var edges = edGroups[0];
                var curveLoop = new CurveLoop();

                foreach (Edge ed in edges) {
                    if (null==ed) {
                        continue;
                    }
                    var curve = ed.AsCurve();
                    if (null == curve) {
                        continue;
                    }
                    // Edges are in face coordinates, so each is moved by the created face's
                    // Transform; CurveLoop.Append throws when a curve does not continue from the
                    // previous one, and the outer catch then yields null.
                    curveLoop.Append(curve.CreateTransformed(createdFace.Transform));
                }

                IList<CurveLoop> profiles = new List<CurveLoop>();
                profiles.Add(curveLoop);
                // getPlanarFaceNormal is already in document space, matching the transformed
                // profile.
                createdFace.solid = GeometryCreationUtilities.CreateExtrusionGeometry(profiles, createdFace.getPlanarFaceNormal()*-1, 10);
                var ii = new IntersectionInfo(this, createdFace, null);
                IList<Curve> curves = new List<Curve>();
                var failed = false;
                try {
                    curves = SolidIntersections.GetIntersectionFrom(doc, ii);
                    if (null == curves || 0 == curves.Count) {
                        failed = true;
                    }
                }
                catch {
                    failed = true;
                }
                if (failed) {
                    if (DebugModes.isTriangulationEnabled()) {
                        curves = MeshIntersection.CalculateIntersection(ii);
                    }
                }
                if (null == curves || 0 == curves.Count) {
                    return null;
                }

                var retIi = new List<IntersectionInfo>();
                foreach (var curve in curves) {
                    var newii = new IntersectionInfo(this, createdFace, null);
                    // Both curve fields get the same document-space curve; the IntersectionInfo
                    // constructor is given none.
                    newii.CurveTrf = curve;
                    newii.OriginalIntersectionTrf = curve;
                    retIi.Add(newii);
                }
                return retIi;
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Edge curves are taken in face coordinates (identity transform) and each endpoint is then
        /// moved into document space; GetSolid compares these points against solid vertices.
        /// </summary>
        public List<XYZ> GetFacePoints() {
            var crvs = this.GetAllCurvesFromFreeFormFace(Transform.Identity);
            var endPts = CurveUtils.GetEndPointsFromCurves(crvs);
            for (int i = 0; i < endPts.Count; i++) {
                endPts[i] = this.Transform.OfPoint(endPts[i]);
            }
            return endPts;
        }
        /// <summary>
        /// Samples the curve at normalized parameters 0, 0.5 and 1, values exact in binary, so the
        /// loop runs three times. Every sample must project inside the face and land on itself, so
        /// a curve that only touches the face at its ends fails at the midpoint.
        /// </summary>
        public Boolean ContainsCurve(Curve crvTrf) {
            if (null == crvTrf) {
                return false;
            }
            for(var i=0.0;i<=1;i+=0.5) {
                var parameter = crvTrf.Evaluate(i,true);
                var proj = ProjectPointOnFace(parameter);
                if (null == proj) {
                    return false;
                }
                if (!proj.IsAlmostEqualTo(parameter)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Each edge loop is intersected, edge by edge in document space, with the curve, and the
        /// hits are gathered as raw parameters ordered along the curve. The first loop that meets
        /// both endpoints decides the result: an odd count gives null, an even count is cut into
        /// consecutive pairs. Example with normalized values [0, 0.3, 0.6, 1]: pieces [0, 0.3] and
        /// [0.6, 1]. Loops missing either endpoint are skipped, and null comes back if none
        /// qualifies.
        /// </summary>
        public IList<Curve> SplitCurveWithOuterLoop(Curve curveToSplitTrf) {
            if (null == curveToSplitTrf) {
                return null;
            }
            var pStart = curveToSplitTrf.GetEndPoint(0);
            var pEnd = curveToSplitTrf.GetEndPoint(1);
            var loops = this.Face.EdgeLoops;
            foreach (EdgeArray loop in loops) {
                var startFound = false;
                var endFound = false;
                // Holds raw parameters but is ordered by normalized parameter, which keeps the
                // start first and the end last.
                var parameterList = new List<double>();
                for (int j = 0; j < loop.Size; j++) {
                    var curve = loop[j].AsCurve().CreateTransformed(this.Transform);
                    if (null == curve) {
                        continue;
                    }
                    IntersectionResultArray results = null;
                    curveToSplitTrf.Intersect(curve, out results);
                    if (null != results) {
                        for (int i = 0; i < results.Size; i++) {
                            if (results[i].XYZPoint.IsAlmostEqualTo(pStart)) {
                                if (!startFound) {
                                    if (0 == parameterList.Count) {
                                        parameterList.Add(curveToSplitTrf.ComputeRawParameter(0));
                                    }
                                    else {
                                        // Inserting at index 0 keeps the start ahead of interior
                                        // hits already collected.
                                        parameterList.Insert(0, curveToSplitTrf.ComputeRawParameter(0));
                                    }
                                    startFound = true;
                                }
                                continue;
                            }
                            else if (results[i].XYZPoint.IsAlmostEqualTo(pEnd)) {
                                if (!endFound) {
                                    parameterList.Add(curveToSplitTrf.ComputeRawParameter(1));
                                    endFound = true;
                                }
                                continue;
                            }
                            // Interior hits are placed by the normalized parameter of their
                            // projection, before the first larger entry, so the list stays sorted.
                            var projection = curveToSplitTrf.Project(results[i].XYZPoint);
                            if (null == projection) {
                                continue;
                            }
                            var added = false;
                            for (int k = 0; k < parameterList.Count; k++) {/*sort the parameter list by entry*/
                                if (curveToSplitTrf.ComputeNormalizedParameter(parameterList[k]) > /*is bigger*/curveToSplitTrf.ComputeNormalizedParameter(projection.Parameter)) {
                                    added = true;
                                    parameterList.Insert(k, projection.Parameter);
                                    break;
                                }
                            }
                            if (!added) {
                                parameterList.Add(projection.Parameter);
                            }                            
                        }
                    }
                }
                if (startFound && endFound) {
                    if (0 != parameterList.Count % 2) {/*If not even then no bounds*/
                        return null;
                    }
                    IList<Curve> resultingCurves = new List<Curve>();
                    for (int i = 0; i < parameterList.Count; i += 2) {
                        try{
                            var originalCurve = curveToSplitTrf.Clone();
                            // Each pair bounds a fresh clone; a pair MakeBound rejects throws and
                            // is skipped, so the list can hold fewer pieces than pairs.
                            originalCurve.MakeBound(parameterList[i], parameterList[i + 1]);
                            resultingCurves.Add(originalCurve);
                        }
                        catch{}
                    }
                    return resultingCurves;
                }
            }
            return null;
        }



        public List<Curve> GetAllCurvesFromFreeFormFace(Transform trf=null) {
            // A null trf uses this.Transform, so by default the curves come back in document
            // space.
            return CurveUtils.GetAllCurvesFromFace(Face, null == trf ? this.Transform : trf);
        }
        /// <summary>
        /// Makes one wrapper per target that has a host face, each with its own transform filled by
        /// the API, the constraint's reference, and the cover distance when the constraint is to
        /// cover. Targets without a face are skipped, so list positions need not match target
        /// indices.
        /// </summary>
        public static List<FreeFormFace> GetFreeFormFacesFromConstraint(RebarConstraint constraint) {
            var Faces = new List<FreeFormFace>();
            for (int i = 0; i < constraint.NumberOfTargets; i++) {
                // A fresh transform per target, because the API writes into it and each wrapper
                // keeps its own.
                var trf = Transform.Identity;
                var face = constraint.GetTargetHostFaceAndTransform(i, trf);
                if (null == face) {
                    continue;
                }
                var reference = constraint.GetTargetHostFaceReference(i);
                double distToFace = 0;
                if (constraint.IsToCover()) {
                    var coverType = constraint.GetTargetCoverType(i);
                    if (null != coverType) {
                        distToFace = coverType.CoverDistance;
                    }
                }

                var resFace = new FreeFormFace(face, trf);
                resFace.CoverDistance = distToFace;
                resFace.Reference = reference;
                Faces.Add(resFace);
            }
            return Faces;
        }

        /// <summary>
        /// Intersects the curve with the face in face space and, for each accepted hit, takes the
        /// length along the curve between the reference point's projection and the hit by bounding
        /// a copy between their two parameters; the smallest length wins. Example: a line along X
        /// with the reference projecting at x=2 and the face hit at x=7 gives 5. A throwing
        /// intersection or no hit gives double.MaxValue.
        /// </summary>
        public double MeasureDistanceToPointOnCurve(Curve curveTrf, XYZ refPointTrf) {
            var returnLength = double.MaxValue;
            var realCurve = curveTrf.CreateTransformed(ReverseTransform);
            var realRef = ReverseTransform.OfPoint(refPointTrf);
            IntersectionResultArray resArr = null;
            var result = SetComparisonResult.Disjoint;
            try {
                result = Face.Intersect(realCurve, out resArr);
            }
            catch {
                return returnLength;
            }
            if (SetComparisonResult.Overlap == result && null != resArr && 0 < resArr.Size) {
                for (int i = 0; i < resArr.Size; i++) {
                    var resOrig = resArr[i];
                    var projOnCurve = realCurve.Project(resOrig.XYZPoint);
                    if (null == projOnCurve) {
                        continue;
                    }
                    if (!realCurve.IsBound && !(0 < projOnCurve.Parameter) && !DoubleUtils.IsZero(projOnCurve.Parameter, 1e-9)) {
                        continue;/*unbound curves only count intersections at or after the curve's start*/
                    }
                    var projRef = realCurve.Project(realRef);
                    if (null == projRef) {
                        continue;
                    }
                    var cropped = realCurve.Clone();
                    var distance = double.MaxValue;
                    try {
                        // Min and Max order the two parameters so MakeBound gets start before end.
                        cropped.MakeBound(DoubleUtils.Min(projRef.Parameter, projOnCurve.Parameter, 1e-9), DoubleUtils.Max(projRef.Parameter, projOnCurve.Parameter, 1e-9));
                        distance = cropped.Length;//transformation doesn't matter
                    }
                    catch {
                        // MakeBound rejects parameters that are equal or too close, so a reference
                        // point sitting on the hit reports 0.
                        return 0;
                    }
                    if (distance < returnLength) {
                        returnLength = distance;
                    }
                }
            }
            return returnLength;
        }

        /// <summary>
        /// Corners are in document space, because the box was built from transformed edge points.
        /// </summary>
        public bool GetBBoxCorners(out XYZ minPointTrf, out XYZ maxPointTrf) {
            minPointTrf = null;
            maxPointTrf = null;
            if (null == bbox) {
                return false;
            }
            minPointTrf = bbox.Min;
            maxPointTrf = bbox.Max;
            return true;
        }

        /// <summary>
        /// Null for curved faces; the normal is carried into document space by Transform.
        /// </summary>
        public XYZ getPlanarFaceNormal() {
            XYZ ret = null;
            var pFace = this.Face as PlanarFace;
            if (null != pFace) {
                ret = Transform.OfVector(pFace.FaceNormal);
            }
            return ret;
        }
        /// <summary>
        /// Checks if the given FreeFormFace is in the List using this.Equals(oFace)
        /// </summary>
        /// <param name="Faces">List to check for face</param>
        /// <param name="Face">FreeFormFace</param>
        /// <returns>true if face is in list</returns>
        public static bool IsFaceInList(List<FreeFormFace> Faces, FreeFormFace Face) {
            // Each entry's Equals is called with Face as argument, so a null Face never matches.
            if (Faces == null) { return false; }

            foreach (FreeFormFace vFace in Faces) {
                if (vFace.Equals(Face)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// -1 means no index found yet; GetSolid sets it to the position of the matching solid in
        /// GeomUtils.GetElementSolids.
        /// </summary>
        private int solidIdx = -1;
        /// <summary>
        /// A cached -1 is not remembered as a miss, so every call with -1 reruns GetSolid; when
        /// this.solid is already set, GetSolid returns early and the index stays as it was.
        /// </summary>
        public int GetSolidIndex(Document doc) {
            if (-1 != solidIdx) {
                return solidIdx;
            }
            GetSolid(doc);
            return solidIdx;
        }
        /// <summary>
        /// Returns the cached solid if any; otherwise it loads the referenced element's solids and
        /// takes a lone solid directly. With several, it picks the first solid whose distinct edge
        /// endpoints gain nothing when this face's points are merged in. Example: a solid with 8
        /// distinct corners and a face whose 4 points are among them gives a union of 8, a match,
        /// while one foreign point gives 9. The found solid is not stored in this.solid.
        /// </summary>
        public Solid GetSolid(Document doc) {
            if (null != this.solid) { return this.solid; }
            solidIdx = -1;
            var elem = doc.GetElement(this.Reference);
            var solids = GeomUtils.GetElementSolids(elem);
            if (0 == solids.Count) {
                return null;
            }
            if (1 == solids.Count) {
                solidIdx = 0;
                return solids[0];
            }

            List<XYZ> thisEndPts = this.GetFacePoints();
            for (int i = 0; i < solids.Count; i++) {
                var slid = solids[i];
                if (null == slid) {
                    continue;
                }
                List<XYZ> facePts = new List<XYZ>();
                foreach (Face f in slid.Faces) {
                    facePts.AddRange(CurveUtils.GetEndPointsFromCurves(CurveUtils.GetAllCurvesFromFace(f, Transform.Identity)));

                }
                var slidEndPts = facePts.Distinct(new XyzEqualityComparer()).ToList();
                var unitEndPts = thisEndPts.Concat(slidEndPts).Distinct(new XyzEqualityComparer()).ToList();
                if (slidEndPts.Count == unitEndPts.Count) {
                    solidIdx = i;
                    return slid;
                }
            }
            return null;
        }

        public FreeFormFace getCuttingFace(Plane planeTrf) {
            FreeFormFace ret = null;
            // The plane must be given; the cut is sized from this face's bounding box.
            if (null == planeTrf || null == this) {
                return null;
            }
            //we make finite cutting plane
            XYZ mini = new XYZ();
            XYZ maxi = new XYZ();
            if (!GetBBoxCorners(out mini, out maxi)) {
                return null;
            }
            // Each box corner pairs with its opposite on one of these four diagonals, so a plane
            // with corners on both sides crosses at least one, and missing all four means the
            // plane misses the box.
            var ln1 = Line.CreateBound(mini, maxi);

            var ln2 = Line.CreateBound(new XYZ(mini.X, maxi.Y, maxi.Z), new XYZ(maxi.X, mini.Y, mini.Z));
            var ln3 = Line.CreateBound(new XYZ(mini.X, maxi.Y, mini.Z), new XYZ(maxi.X, mini.Y, maxi.Z));
            var ln4 = Line.CreateBound(new XYZ(mini.X, mini.Y, maxi.Z), new XYZ(maxi.X, maxi.Y, mini.Z));
            if (null == FreeFormCurveUtils.IntersectWithLine(planeTrf, ln1) &&
                null == FreeFormCurveUtils.IntersectWithLine(planeTrf, ln2) &&
                null == FreeFormCurveUtils.IntersectWithLine(planeTrf, ln3) &&
                null == FreeFormCurveUtils.IntersectWithLine(planeTrf, ln4)) {
                return null;
            }
            UV uvMin = new UV();
            UV uvMax = new UV();
            var dist = 0.0;
            planeTrf.Project(mini, out uvMin, out dist);
            planeTrf.Project(maxi, out uvMax, out dist);
            // Rebuilds each projected corner from its UV as origin + U·XVec + V·YVec, giving the
            // box corners dropped onto the plane.
            var newMin = planeTrf.XVec * uvMin.U + planeTrf.YVec * uvMin.V + planeTrf.Origin;
            var newMax = planeTrf.XVec * uvMax.U + planeTrf.YVec * uvMax.V + planeTrf.Origin;
            var dirVec = (newMax - newMin).Normalize();
            var lengthCut = (maxi - mini).GetLength();
            // Pushing each point out by the box diagonal length along both plane axes makes the
            // cut reach past the whole box; a diagonal of 5 moves each point 5 units along each
            // axis.
            var newPoint1 = newMin - planeTrf.XVec * lengthCut - planeTrf.YVec * lengthCut;
            var newPoint2 = newMax + planeTrf.XVec * lengthCut + planeTrf.YVec * lengthCut;
            var dirNew = (newPoint2 - newPoint1).Normalize();
            var distMiddle = newPoint2.DistanceTo(newPoint1);
            var middlePoint = newPoint1 + dirNew * (distMiddle / 2);
            // Reflecting the diagonal direction in a plane with normal XVec flips its XVec part,
            // giving a second direction; two equal-length diagonals crossing at middlePoint make
            // the four corners a rectangle.
            var trf = Transform.CreateReflection(Plane.CreateByNormalAndOrigin(planeTrf.XVec, middlePoint));
            var targetDir = trf.OfVector(dirNew).Normalize();
            var corners = new List<XYZ>();
            corners.Add(newPoint1);
            corners.Add(newPoint1 + dirNew * (distMiddle / 2) + targetDir * (distMiddle / 2));
            corners.Add(newPoint2);
            corners.Add(newPoint1 + dirNew * (distMiddle / 2) - targetDir * (distMiddle / 2));
            for (int i = 0; i < corners.Count; i++) {
                // Corners go into face space so the resulting face can be wrapped with this face's
                // Transform.
                corners[i] = ReverseTransform.OfPoint(corners[i]);
            }
            IList<CurveLoop> profile = new List<CurveLoop>();
            var cl = new CurveLoop();
            for (int i = 0; i < 4; i++) {
                cl.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
            }
            profile.Add(cl);
            var normDir = ReverseTransform.OfVector(planeTrf.Normal);
            // Extruded 10 units along the plane normal, which is also carried into face space.
            var rectSolid = GeometryCreationUtilities.CreateExtrusionGeometry(profile, normDir, 10);
            foreach (Face f in rectSolid.Faces) {
                var pFace = f as PlanarFace;
                if (null == pFace) {
                    return null;
                }
                // The cap at the start of the extrusion faces against the extrusion direction, so
                // its normal dotted with normDir is -1; that profile face is returned.
                if (DoubleUtils.AreEqual(pFace.FaceNormal.DotProduct(normDir), -1, 1e-9)) {
                    ret = new FreeFormFace(f, this.Transform);
                    return ret;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs only while bbox is null, so the box is computed once. Every point of each edge's
        /// tessellation, in document space, grows the box, so curved edges widen it and not just
        /// their endpoints. A face with no edges leaves bbox null.
        /// </summary>
        private void setBBox() {
            if (null == bbox) {
                var curves = CurveUtils.GetAllCurvesFromFace(this.Face, this.Transform);
                if (0 >= curves.Count) {
                    return;
                }
                bbox = new BoundingBox();
                foreach (Curve curve in curves) {
                    if (null == curve) {
                        continue;
                    }
                    var lst = curve.Tessellate();
                    foreach (XYZ pt in lst) {
                        bbox.AddPoint(pt);
                    }
                }
            }
        }
    }
}
