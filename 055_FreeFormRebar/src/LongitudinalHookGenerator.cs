using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace FreeFormRebar
{
    /// <summary>
    /// Works out hook plane normals for both ends of every bar from the host faces, once before
    /// trim/extend and once after.
    /// </summary>
    class LongitudinalHookGenerator
    {
        IList<BarHooks> initialHookPlaneNormals = new List<BarHooks>();
        public double HostOffset { get; set; }

        public LongitudinalHookGenerator(RebarCurveContainer barGeom, IList<FreeFormFace> HostFaces)
        {
            // Keeps the host offset with the largest magnitude across all host targets, sign
            // included; it serves as the expected distance from a bar end to its host face.
            RebarConstraint HostConstraint = barGeom.CurvesData.GetCustomConstraints().Where(xx => xx.GetCustomHandleTag() == (int)SurfaceDistributionRebarHandles.HostSurface).FirstOrDefault();
            if (HostConstraint != null)
            {
                int HostTargets = HostConstraint.NumberOfTargets;
                for (int i = 0; i < HostTargets; i++)
                {
                    double tmpOffset;
                    if (ConstraintsUtils.getOffsetFromConstraintAtTarget(barGeom.CurvesData, HostConstraint, i, out tmpOffset))
                        if (Math.Abs(tmpOffset) > Math.Abs(HostOffset))
                            this.HostOffset = tmpOffset;
                }
            }

            initialHookPlaneNormals = calculateHookPlaneNormals(barGeom.BarCurves, HostFaces);

            // Hooks are only written back when something was computed, so bars keep their existing
            // hooks when no host faces are given.
            if (initialHookPlaneNormals != null && initialHookPlaneNormals.Count > 0)
                barGeom.Hooks = initialHookPlaneNormals;
        }

        /// <summary>
        /// Recomputes hooks on the trimmed/extended geometry and falls back to the pre-trim face
        /// normals for ends that no longer find a host face.
        /// </summary>
        public void ComputeFinalHookNormals(RebarCurveContainer barGeom, IList<FreeFormFace> HostFaces)
        {
            IList<BarHooks> finalHookPlaneNormals = calculateHookPlaneNormals(barGeom.BarCurves, HostFaces) ?? new List<BarHooks>();

            // k selects the bar end: 0 is the start of the first curve, 1 is the end of the last
            // curve.
            for (int k = 0; k < 2; k++)
            {
                for (int i = 0; i < finalHookPlaneNormals.Count; i++)
                {
                    // This indexes initialHookPlaneNormals by bar, so it relies on the bar count
                    // being unchanged by trim/extend.
                    if (finalHookPlaneNormals[i].GetHook(k) == null && initialHookPlaneNormals[i].GetHook(k) != null && initialHookPlaneNormals[i].GetFaceNorm(k) != null)
                    {
                        XYZ faceNorm = initialHookPlaneNormals[i].GetFaceNorm(k);
                        Transform trf = barGeom.BarCurves[i].Bar[k == 0 ? 0 : barGeom.BarCurves[i].Bar.Count - 1].ComputeDerivatives(k, true);
                        // Hook direction = face normal x end tangent, so it is perpendicular to
                        // both the bar and the face.
                        XYZ newHook = faceNorm.CrossProduct(trf.BasisX.Normalize()).Normalize();
                        finalHookPlaneNormals[i].SetHook(newHook, faceNorm, k);
                    }
                }
            }

            // An empty result falls back to a copy of the initial hooks so that the adjustment
            // below still has data.
            if (finalHookPlaneNormals.Count == 0 && initialHookPlaneNormals != null)
                finalHookPlaneNormals = new List<BarHooks>(initialHookPlaneNormals);

            if (finalHookPlaneNormals == null || finalHookPlaneNormals.Count == 0)
                return;

            // Coplanarity adjustment runs only after both ends of every bar have a hook.
            AdjustHookPlanes(barGeom.BarCurves, ref finalHookPlaneNormals);
            barGeom.Hooks = finalHookPlaneNormals;
        }

        /// <summary>
        /// Calculate the hook plane normals for each bar endpoint. At this point, we don't have the trim/extend yet.
        /// The initial bar ends are the endings of the bar curces and will be used to find a host surface for deterimning the hook orientation.
        /// The host surface (face) may be modified by trimextend, but this is not supperted and only the intersection with the original face will be computed
        /// </summary>
        /// <param name="BarCurves">Input list of bar geometry</param>
        /// <param name="reinfFaces">Host faces, written by consraint</param>
        /// <returns>Hook orientations. number of return items is the twice the number of bars (2 hooks per bar)</returns>
        private IList<BarHooks> calculateHookPlaneNormals(List<TrimExtendBarInfo> BarCurves, IList<FreeFormFace> reinfFaces)
        {
            if (reinfFaces == null || reinfFaces.Count == 0)
                return null;

            if (BarCurves == null || BarCurves.Count == 0)
                return null;

            IList<BarHooks> hookPlaneNormals = new List<BarHooks>();

            for (int k = 0; k < 2; k++)
            {
                int lastGoodValue = -1;
                int lastBadValue = -1;

                for (int i = 0; i < BarCurves.Count; i++)
                {
                    // Each BarHooks object is created during the start pass (k == 0) and reused
                    // for the end pass, so the two passes must keep the same bar order.
                    BarHooks barHook = k == 0 ? new BarHooks() : hookPlaneNormals[i];
                    XYZ currentTransformHook = null;
                    XYZ faceNorm = null;
                    // Take the first/last curve from the bar geometry
                    Curve curveOfInterest = k == 0 ? BarCurves[i].Bar.First() : BarCurves[i].Bar.Last();
                    // Get the start/end point of the selected curve
                    XYZ refPoint = curveOfInterest.GetEndPoint(k);
                    // Calculate the derivatives of the curve at the selected endpoint
                    XYZ tangent = curveOfInterest.ComputeDerivatives(k, true).BasisX.Normalize();
                    // minDistance is recorded but never compared, so the last matching face wins,
                    // not the nearest.
                    double minDistance = double.MaxValue;

                    foreach (FreeFormFace faceOrig in reinfFaces)
                    {
                        double distance = double.MaxValue;
                        XYZ tmpFaceNorm = null;
                        // Calculate the curve position and direction at the constraint face
                        XYZ transformCrossCurveProduct = computeHookDirection(refPoint, faceOrig, tangent, out distance, out tmpFaceNorm);
                        // We check if the face is in the plane of the hook above. So the found intersection should have a distance equivalent to the host offset
                        if (transformCrossCurveProduct != null &&
                            DoubleUtils.AreEqual(distance, Math.Abs(HostOffset), faceOrig.CoverDistance) &&
                            !DoubleUtils.AreEqual(tangent.AngleTo(transformCrossCurveProduct), Math.PI, 0.000000001) &&
                            !DoubleUtils.AreEqual(tangent.AngleTo(transformCrossCurveProduct), 0, 0.000000001))
                        {
                            currentTransformHook = transformCrossCurveProduct.Normalize();
                            minDistance = distance;
                            faceNorm = tmpFaceNorm;
                        }
                    }

                    if (currentTransformHook == null)
                    {
                        // When no face matches at the end point, the search moves along the bar
                        // for a usable face.
                        currentTransformHook = CurveUtils.findHookAlongBar(BarCurves[i].Bar, reinfFaces, k, this.HostOffset, out faceNorm);
                    }

                    if (currentTransformHook != null && !currentTransformHook.IsZeroLength())
                    {
                        barHook.SetHook(currentTransformHook, faceNorm, k);
                        // lastBadValue marks the first bar of the current run of failures; a
                        // success here closes that run.
                        if (lastBadValue != -1)
                        {
                            // We found a hook, but since lastGoodValue = -1, we didn't manage to compute the Hook of the previous rebar
                            // This should never happen since it is ensured by the CurveUtils.findHookAlongBar method
                            // while it still exist a non-null hook of the opposite direction (k % 2) for the same bar.

                            // But if we have localized failure (some rebars do not have a hook direction)
                            // We can try now to set the normal, the tangent and the curve
                            if (lastGoodValue == -1)
                            {
                                // We have three normal vector of interest, the first element is lastBadValue, and the second is the normal of the current hook
                                // we have still the normal vector of the curve, so we can rotate the whole frame used so far in handling the hook, so from 
                                // [lastBadValue, hook, normalCurve] to [normalLastGoodValue, hookLastGoodValue, normalCurveLastGoodValue]

                                for (; lastBadValue < i; lastBadValue++)
                                {
                                    // Failures before the first success take the current face
                                    // normal crossed with their own end tangent.
                                    Transform trf = BarCurves[lastBadValue].Bar[k == 0 ? 0 : BarCurves[lastBadValue].Bar.Count - 1].ComputeDerivatives(k, true);
                                    XYZ tmpFaceNormal = faceNorm.CrossProduct(trf.BasisX.Normalize()).Normalize();
                                    hookPlaneNormals[lastBadValue].SetHook(tmpFaceNormal, faceNorm, k);
                                }
                            }
                            else   
                            {
                                // We have localized failure on the hook computation, but we have a good starting and end point
                                // For each rebar with a failed hook, this can be linearly interpolated between the two manageable rebars
                                // It hook on factor becomes smaller closer to the good hook, while the faceNormal is kept constant from the "good side"
                                int midPointIterator = (i - lastBadValue) / 2;

                                for (; lastBadValue < i; lastBadValue++)
                                {
                                    if (i - lastBadValue > midPointIterator)
                                    {
                                        Transform trf = BarCurves[lastBadValue].Bar[k == 0 ? 0 : BarCurves[lastBadValue].Bar.Count - 1].ComputeDerivatives(k, true);
                                        XYZ tmpFaceNormal = hookPlaneNormals[lastGoodValue].GetFaceNorm(k).CrossProduct(trf.BasisX.Normalize()).Normalize();
                                        hookPlaneNormals[lastBadValue].SetHook(tmpFaceNormal, hookPlaneNormals[lastGoodValue].GetFaceNorm(k), k);
                                    }
                                    else
                                    {
                                        Transform trf = BarCurves[lastBadValue].Bar[k == 0 ? 0 : BarCurves[lastBadValue].Bar.Count - 1].ComputeDerivatives(k, true);
                                        XYZ tmpFaceNormal = faceNorm.CrossProduct(trf.BasisX.Normalize()).Normalize();
                                        hookPlaneNormals[lastBadValue].SetHook(tmpFaceNormal, faceNorm, k);
                                    }
                                }
                            }

                            // The failed run is resolved, so the failure marker is reset.
                            lastBadValue = -1;
                        }
                        lastGoodValue = i;
                    }
                    else
                    {
                        // Only the first failure of a run is recorded, so the run start is
                        // preserved.
                        if (lastBadValue == -1) lastBadValue = i;
                    }

                    // Only the start pass appends, keeping one entry per bar.
                    if (k == 0)
                        hookPlaneNormals.Add(barHook);
                }

                // Boundary condition for the bar list, if we have a bad value in the first or in the last element
                // This need to be threated in a different way, because we cannot take advantage of linearly interpolating inside the list of rebar
                if (lastGoodValue != BarCurves.Count - 1 && lastGoodValue != -1)
                {
                    for (; lastGoodValue + 1 < BarCurves.Count; lastGoodValue++)
                    {
                        Transform trf = BarCurves[lastGoodValue + 1].Bar[k == 0 ? 0 : BarCurves[lastGoodValue + 1].Bar.Count - 1].ComputeDerivatives(k, true);
                        XYZ tmpFaceNormal = hookPlaneNormals[lastGoodValue].GetFaceNorm(k).CrossProduct(trf.BasisX.Normalize()).Normalize();
                        hookPlaneNormals[lastGoodValue + 1].SetHook(tmpFaceNormal, hookPlaneNormals[lastGoodValue].GetFaceNorm(k), k);
                    }
                }
            }

            return hookPlaneNormals;
        }

        // Calculate the curve positioning at a certain point in Space (refPointTrf), a tangent/direction (tangenTrf) againts the Face (faceOrig)
        public static XYZ computeHookDirection(XYZ refPointTrf, FreeFormFace faceOrig, XYZ tangentTrf, out double distance, out XYZ faceNorm)
        {
            faceNorm = null;
            distance = double.MaxValue;
            IntersectionResult intRes = null;
            // We need to project the original point (refPointTrf) on the FreeFormFace
            // This has two possible outcomes:
            // i) The FreeFormFace intersects tangenTrf, and intRes is not empty
            // ii) The Face doesn't intersect tangenTrf, and intRes is empty. In that case we need to project the intersection point here above on tangenTrf, and take the distance of the projected point
            // from refPointTrft

            // We cannot perform a line-plane intersection, since tangenTrf is a vector
            XYZ testProject = faceOrig.ProjectPointOnFace(refPointTrf, out intRes, null);
            // Without a projection onto the face there is no distance or normal, and the face is
            // skipped by the caller.
            if (testProject == null || intRes == null) return null;

            try
            {
                distance = (double)intRes?.Distance;
                // The negated face normal points from the face toward the bar side; the cross
                // product with the tangent gives the hook direction before normalizing.
                faceNorm = faceOrig.ComputeNormal(intRes.UVPoint, null).Negate();
                return faceNorm.CrossProduct(tangentTrf);
            }
            catch
            {
                // If we hit any problem, we won't be able to compute the hook
                return null;
            }
        }

        /// <summary>
        /// Makes the two hooks of each bar agree: with a planar bar both are snapped onto the bar
        /// plane normal; with a straight line both are rotated about its direction.
        /// </summary>
        private void AdjustHookPlanes(IList<TrimExtendBarInfo> barGeometry, ref IList<BarHooks> hookPlaneNormals)
        {
            foreach (TrimExtendBarInfo curve in barGeometry)
            {
                XYZ axis = null;
                Plane curvePlane = null;

                if (curve.Bar.Count == 0)
                {
                    continue;
                }

                // if it is not a arc or a line then try to plane a plane into it
                if (curve.Bar.Count > 1)
                {
                    CurveLoop curveLoop = CurveLoop.Create(curve.Bar);
                    // check if this curveloop can actually create a plane
                    if (!curveLoop.HasPlane())
                    {
                        // Non-planar polyline bars keep their hooks as computed.
                        continue;
                    }
                    curvePlane = curveLoop.GetPlane();
                }
                else
                {
                    var arc = curve.Bar.ElementAt(0) as Arc;

                    if (arc != null)
                    {
                        // For arc, use its normal as axis
                        curvePlane = Plane.CreateByNormalAndOrigin(arc.Normal, arc.GetEndPoint(0));
                    }
                    else
                    {
                        var line = curve.Bar.ElementAt(0) as Line;

                        if (line != null)
                        {
                            axis = line.Direction;
                        }
                    }
                }

                // IndexOf depends on reference equality and on hookPlaneNormals matching the bar
                // order.
                XYZ hook0 = hookPlaneNormals[barGeometry.IndexOf(curve)].GetHook(0);
                XYZ hook1 = hookPlaneNormals[barGeometry.IndexOf(curve)].GetHook(1);
                if (hook0 == null || hook1 == null)
                    continue;

                double angleBetweenHooks = 0.0;
                double epsilon = DebugModes.GetHookPlaneNormalTolerance();

                // Rotate for coplanarity
                if (curvePlane == null)
                {
                    if (axis == null)
                        continue;
                    // For a line, the signed angle between hooks is measured around the line
                    // direction, giving a range of [0, 2π).
                    angleBetweenHooks = hook0.AngleOnPlaneTo(hook1, axis);
                }
                else
                {
                    // project to plane

                    int parallel = vecsAreParallel(hook0, curvePlane.Normal);
                    if (parallel == 0)
                    {
                        angleBetweenHooks = hook0.AngleOnPlaneTo(curvePlane.Normal, hook0.CrossProduct(curvePlane.Normal).Normalize());
                    }
                    else if (parallel == 1)
                    {
                        angleBetweenHooks = 0;
                    }
                    else
                    {
                        angleBetweenHooks = Math.PI;
                    }
                }

                // make sure that the hook plane normals have angle between them within (-epsilon, pi + epsilon)
                if (DoubleUtils.IsLessOrAlmostEqual(2 * Math.PI - angleBetweenHooks - epsilon, 0.0, 1e-9))
                    angleBetweenHooks = angleBetweenHooks - 2 * Math.PI;

                // cond1 means the angle is about 0 (hook along +normal), and cond2 means it is
                // about π (hook along -normal); only near-aligned hooks are snapped.
                bool cond1 = DoubleUtils.IsLessOrAlmostEqual(angleBetweenHooks - epsilon, 0.0, 1e-9);
                bool cond2 = DoubleUtils.IsLessOrAlmostEqual(angleBetweenHooks, Math.PI + epsilon, 1e-9) && !DoubleUtils.IsLessThan(angleBetweenHooks, Math.PI - epsilon, 1e-9);
                if (cond1 || cond2)
                {
                    // make hooks coplanar
                    if (curvePlane != null)
                    {
                        // The start hook is replaced by the exact ±plane normal, and its face
                        // normal stays unchanged.
                        XYZ newHook = cond2 ? -curvePlane.Normal : curvePlane.Normal;
                        hookPlaneNormals[barGeometry.IndexOf(curve)].SetHook(newHook, hookPlaneNormals[barGeometry.IndexOf(curve)].GetFaceNorm(0), 0);

                        int parallel = vecsAreParallel(hook1, curvePlane.Normal);
                        if (parallel == 0)
                        {
                            angleBetweenHooks = hook1.AngleOnPlaneTo(curvePlane.Normal, hook1.CrossProduct(curvePlane.Normal).Normalize());
                        }
                        else if (parallel == 1)
                        {
                            angleBetweenHooks = 0;
                        }
                        else
                        {
                            angleBetweenHooks = Math.PI;
                        }

                        if (DoubleUtils.IsLessOrAlmostEqual(2 * Math.PI - angleBetweenHooks - epsilon, 0.0, 1e-9))
                            angleBetweenHooks = 2 * Math.PI - angleBetweenHooks;
                        cond1 = DoubleUtils.IsLessOrAlmostEqual(angleBetweenHooks - epsilon, 0.0, 1e-9);
                        cond2 = DoubleUtils.IsLessOrAlmostEqual(angleBetweenHooks, Math.PI + epsilon, 1e-9) && !DoubleUtils.IsLessThan(angleBetweenHooks, Math.PI - epsilon, 1e-9);
                        if (cond1 || cond2)
                        {
                            newHook = cond2 ? -curvePlane.Normal : curvePlane.Normal;
                            hookPlaneNormals[barGeometry.IndexOf(curve)].SetHook(newHook, hookPlaneNormals[barGeometry.IndexOf(curve)].GetFaceNorm(1), 1);
                        }
                    }
                    else
                    {
                        // The rotation moves hook0 by half the angle and hook1 the opposite way by
                        // half the angle.
                        double rotationAngle = angleBetweenHooks / 2.0;
                        Transform rotation = Transform.CreateRotation(axis, rotationAngle);

                        // rotate both hooks (this will move them closer to each other, making angleBetweenHooks closer to pi)
                        hook0 = rotation.OfVector(hook0);
                        rotation = rotation.Inverse;
                        hook1 = rotation.OfVector(hook1);

                        hookPlaneNormals[barGeometry.IndexOf(curve)].SetHook(hook0, hookPlaneNormals[barGeometry.IndexOf(curve)].GetFaceNorm(0), 0);
                        hookPlaneNormals[barGeometry.IndexOf(curve)].SetHook(hook1, hookPlaneNormals[barGeometry.IndexOf(curve)].GetFaceNorm(1), 1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 1 when the vectors point the same way, -1 when opposite, and 0 otherwise,
        /// including when either vector is close to zero.
        /// </summary>
        private int vecsAreParallel(XYZ a, XYZ b)
        {
            double aLenSq = 0;
            double bLenSq = 0;

            double zeroLengthTolerance = DoubleUtils.GetTolerance() * DoubleUtils.GetTolerance();

            if ((aLenSq = a.DotProduct(a)) < zeroLengthTolerance || (bLenSq = b.DotProduct(b)) < zeroLengthTolerance)
                return 0;

            double p = a.DotProduct(b);
            // This is the squared cosine, p²/(|a|²|b|²), so it is compared against 1 - eps²
            // instead of taking a square root.
            double cosAngle = (p / aLenSq) * (p / bLenSq);


            if (cosAngle < (1.0 - DoubleUtils.GetRevitAngleEps() * DoubleUtils.GetRevitAngleEps()))
                return 0;

            return p > 0 ? 1 : -1;
        }
    }
}
