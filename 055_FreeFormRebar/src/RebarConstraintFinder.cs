/*
 * Finds the host faces that the start and end of free-form bars should be trimmed or extended to,
 * and records start and end constraints in a RebarTrimExtendData. The constructor reads the custom
 * constraints for the requested handles: their faces become host faces, and targets with zero
 * offset go into per-handle ignore lists. Then, for each bar end, it reuses the existing
 * constraint or searches for the nearest face. Candidate faces come from the geometry of the host
 * faces' elements; each element is read once. Static helpers deal with bars made of two concentric
 * arcs of equal radius, and a small BoundingBox class tracks min and max points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;


namespace FreeFormRebar
{
    /// <summary>
    /// Holds the face sets and flags shared by the constructor, FindConstraintTargets and
    /// CreateConstraint; one instance serves one RebarTrimExtendData.
    /// </summary>
    public class RebarConstraintFinder
    {
        /// <summary>
        /// Ids of elements whose geometry has already been turned into candidate faces, so later
        /// searches don't read the same element twice.
        /// </summary>
        private List<ElementId> m_visitedElements = new List<ElementId>();
        private RebarTrimExtendData m_Data = null;
        private ComposedFace m_startTargetFaces;
        private ComposedFace m_endTargetFaces;
        /// <summary>
        /// Null until GetAllConstraintCandidates gathers at least one face; it is then reused by
        /// every later search.
        /// </summary>
        private IList<FreeFormFace> m_ConstraintCandidateFaces;
        /// <summary>
        /// Faces of the custom constraints whose handle tags were requested, including ignored
        /// ones; their elements are the source of candidate faces.
        /// </summary>
        private List<FreeFormFace> m_HostFaces;
        /// <summary>
        /// Cover flag for the start constraint; stays true unless ProcessExistingConstraint copies
        /// it from an existing start constraint.
        /// </summary>
        private bool m_StartToCover = true;
        private bool m_EndToCover = true;
        /// <summary>
        /// Set from the result of the first successful CreateStartConstraint; after that,
        /// CreateConstraint sends only the newly found faces instead of all start faces.
        /// </summary>
        private bool m_bStartFacesSetOnce = false;
        private bool m_bEndFacesSetOnce = false;
        /// <summary>
        /// Captured only when the cycle counter has changed; CreateConstraint then reuses their
        /// cover flag and offset in place of the finder's own values.
        /// </summary>
        private RebarConstraint m_initialStartConstraint = null;
        private RebarConstraint m_initialEndConstraint = null;

        /// <summary>
        /// Handle tags 0, 1 and 2 are treated as host, start and end. With
        /// overrideExistingConstraints set, both ends are searched even if they already have
        /// constraints.
        /// </summary>
        public RebarConstraintFinder(RebarTrimExtendData data, RebarCurveContainer RebarGeometry, IList<int> handles, bool overrideExistingConstraints = false)
        {
            FoundNewFaces = false;
            m_Data = data;
            RebarUpdateCurvesData cData = data.GetRebarUpdateCurvesData();

            m_startTargetFaces = new ComposedFace();
            m_endTargetFaces = new ComposedFace();

            m_HostFaces = new List<FreeFormFace>();
            IgnoredStartFaces = new List<FreeFormFace>();
            IgnoredEndFaces = new List<FreeFormFace>();
            IgnoredHostFaces = new List<FreeFormFace>();

            bool InvalidConstraintTargets = false;

            // Records the start and end constraints as they were before this cycle, so a rebuilt
            // constraint keeps the same cover choice and distance.
            if (cData.CycleCounterChanged)
            {
                m_initialStartConstraint = cData.GetStartConstraint();
                m_initialEndConstraint = cData.GetEndConstraint();
            }

            #region existing constraints
            foreach (var constraint in cData.GetCustomConstraints())
            {
                int handleTag = constraint.GetCustomHandleTag();
                if (handles.Contains(handleTag))
                {
                    // get faces
                    List<int> ltInvalidf = GetInvalidFaces(cData, constraint);
                    List<FreeFormFace> ltItems = FreeFormFace.GetFreeFormFacesFromConstraint(constraint);
                    // Each index is a target index of the constraint and picks the face from
                    // ltItems directly.
                    foreach (int i in ltInvalidf)
                    {
                        switch (handleTag)
                        {
                            case 0: //host
                                IgnoredHostFaces.Add(ltItems[i]);
                                break;
                            case 1: // start
                                IgnoredStartFaces.Add(ltItems[i]);
                                break;
                            case 2: //end
                                // With the NumberWithSpacing layout, zero-offset end faces are not
                                // ignored.
                                if (cData.GetLayoutRule() != RebarLayoutRule.NumberWithSpacing)
                                    IgnoredEndFaces.Add(ltItems[i]);
                                break;
                        }
                    }
                    // Ignored faces stay in the host list because their elements still supply
                    // candidates; SkipThisFace filters the faces themselves.
                    m_HostFaces.AddRange(ltItems);
                }
            }
            #endregion

            #region Find Constraints for each bar end
            // Pass 0 handles the start end of the bars, pass 1 the end.
            for (int iStart = 0; iStart < 2; iStart++)
            {
                bool start = (iStart == 0);

                // check existing constraints
                if (overrideExistingConstraints || !ProcessExistingConstraint(start, out InvalidConstraintTargets))
                {
                    // Assigned on each pass that searches, so after a start search and an end
                    // search it holds the end result.
                    FoundNewFaces = FindConstraintTargets(start, RebarGeometry.BarCurves);
                }

            }
            #endregion
            var changedHandle = cData.GetChangedCustomHandles();

            // InvalidConstraintTargets holds the out value of the last ProcessExistingConstraint
            // call, that is, of the end pass when it ran.
            SearchForConstraints = (InvalidConstraintTargets || cData.IsBarsNumberChanged || cData.IsLayoutChanged || cData.IsSpacingChanged || (changedHandle != null && changedHandle.Count > 0));
        }

        public bool SearchForConstraints { get; set; }
        public bool FoundNewFaces { get; set; }

        public RebarTrimExtendData Data { get { return m_Data; } }

        public ComposedFace StartFaces { get { return m_startTargetFaces; } set { m_startTargetFaces = value; } }
        public ComposedFace EndFaces { get { return m_endTargetFaces; } set { m_endTargetFaces = value; } }
        public List<FreeFormFace> IgnoredStartFaces { get; set; }
        public List<FreeFormFace> IgnoredEndFaces { get; set; }
        public List<FreeFormFace> IgnoredHostFaces { get; set; }

        public IList<FreeFormFace> HostFaces { get { return m_HostFaces; } }
        public bool isNbWithSpacing { get; set; }

        /// <summary>
        /// Single-bar form; callers pass barNb and barCount so the bar is treated as its place in
        /// the whole set and not as bar 0 of 1.
        /// </summary>
        public bool FindConstraintTargets(bool start, TrimExtendBarInfo BarCurve, ComposedFace newFaces = null, int barNb = -1, int barCount = -1)
        {
            return FindConstraintTargets(start, new List<TrimExtendBarInfo> { BarCurve }, newFaces, barNb, barCount);
        }

        /// <summary>
        /// For each bar, looks outward from the chosen end for the nearest candidate face, falling
        /// back to the bar's own segments. It merges the distinct faces into the start or end
        /// target set and into newFaces, stores each face's cover distance, and creates one
        /// constraint. It returns false if there are no candidates or no face was found.
        /// </summary>
        public bool FindConstraintTargets(bool start, List<TrimExtendBarInfo> BarCurves, ComposedFace newFaces = null, int barNb = -1, int barCount = -1)
        {
            //get all candidates

            if (GetAllConstraintCandidates())
            {
                List<FreeFormFace> NewHostFaces = new List<FreeFormFace>();
                // Position of the bar within BarCurves; SkipThisFace uses it as the bar number
                // unless barNb is given.
                int cnt = -1;

                foreach (var BarCurve in BarCurves)
                {
                    double minDistance = double.MaxValue;
                    cnt++;
                    XYZ point = start ? BarCurve.Bar.First().GetEndPoint(0) : BarCurve.Bar.Last().GetEndPoint(1);
                    // BasisX of the derivatives at the end parameter is the tangent in the
                    // direction of increasing parameter.
                    var trfm = start ? BarCurve.Bar.First().ComputeDerivatives(BarCurve.Bar.First().GetEndParameter(0), false) : BarCurve.Bar.Last().ComputeDerivatives(BarCurve.Bar.Last().GetEndParameter(1), false);
                    var dir = trfm.BasisX.Normalize();
                    // At the start the tangent points into the bar, so it is reversed to look
                    // outward; at the end it already points outward.
                    if (start)
                        dir = dir.Negate();

                    //  Find nearest face 
                    FreeFormFace nearestFace = null;

                    //search in the direction first
                    foreach (FreeFormFace candidateFace in m_ConstraintCandidateFaces)
                    {
                        // Example: with barCount 5, barNb 0 skips ignored start faces, barNb 4
                        // skips ignored end faces, and every bar skips ignored host faces.
                        if (SkipThisFace(candidateFace, barNb == -1 ? cnt : barNb, barCount == -1 ? BarCurves.Count : barCount))
                            continue;

                        // Unbounded line through the end point along the outward direction, used
                        // as the curve for the distance test.
                        var trf = Line.CreateUnbound(point, dir);
                        double distance = candidateFace.MeasureDistanceToPointOnCurve(trf, point);
                        if (distance < minDistance)
                        {
                            nearestFace = candidateFace;
                            minDistance = distance;
                        }
                    }
                    // nearestFace is set only if some candidate measured below double.MaxValue.
                    if (nearestFace != null)
                    {
                        if (!FreeFormFace.IsFaceInList(NewHostFaces, nearestFace))
                            NewHostFaces.Add(nearestFace);
                    }
                    else
                    {
                        // Fallback: walk the bar's segments from the end being constrained,
                        // measuring from each segment's start point at the start end and from its
                        // end point at the end end.
                        if (start)
                        {
                            for (int i = 0; i < BarCurve.Bar.Count; i++)
                            {
                                foreach (FreeFormFace candidateFace in m_ConstraintCandidateFaces)
                                {
                                    if (SkipThisFace(candidateFace, barNb == -1 ? cnt : barNb, barCount == -1 ? BarCurves.Count : barCount))
                                        continue;

                                    double distance = candidateFace.MeasureDistanceToPointOnCurve(BarCurve.Bar[i], BarCurve.Bar[i].GetEndPoint(0));
                                    if (distance < minDistance)
                                    {
                                        nearestFace = candidateFace;
                                        minDistance = distance;
                                    }
                                }
                                // Stop at the first segment where any face gives a finite
                                // distance, so faces near the bar end win over faces further along
                                // it.
                                if (minDistance < double.MaxValue)
                                    break;
                            }
                        }
                        else
                        {
                            for (int i = BarCurve.Bar.Count - 1; i >= 0; i--)
                            {
                                foreach (FreeFormFace candidateFace in m_ConstraintCandidateFaces)
                                {
                                    if (SkipThisFace(candidateFace, barNb == -1 ? cnt : barNb, barCount == -1 ? BarCurves.Count : barCount))
                                        continue;

                                    double distance = candidateFace.MeasureDistanceToPointOnCurve(BarCurve.Bar[i], BarCurve.Bar[i].GetEndPoint(1));
                                    if (distance < minDistance)
                                    {
                                        nearestFace = candidateFace;
                                        minDistance = distance;
                                    }
                                }
                                if (minDistance < double.MaxValue)
                                    break;
                            }
                        }
                        if (nearestFace != null)
                        {
                            if (!FreeFormFace.IsFaceInList(NewHostFaces, nearestFace))
                                NewHostFaces.Add(nearestFace);
                        }
                    }
                }

                int count = start ? m_startTargetFaces.Faces.Count : m_endTargetFaces.Faces.Count;

                foreach (FreeFormFace nf in NewHostFaces)
                {
                    if (start)
                    {
                        if (!FreeFormFace.IsFaceInList(m_startTargetFaces.Faces, nf))
                            m_startTargetFaces.Faces.Add(nf);
                    }
                    else
                    {
                        if (!FreeFormFace.IsFaceInList(m_endTargetFaces.Faces, nf))
                            m_endTargetFaces.Faces.Add(nf);
                    }
                    // newFaces lets the caller collect just the faces added by this call.
                    if (newFaces != null && !FreeFormFace.IsFaceInList(newFaces.Faces, nf))
                        newFaces.Faces.Add(nf);

                    // Cover distance comes from the face's host cover type and is 0 when that
                    // lookup fails.
                    double coverDistance = GetCoverDistance(nf.Face);
                    nf.CoverDistance = coverDistance;
                }

                // One constraint is made from the faces of all bars in this call, not one per bar.
                if (NewHostFaces.Count > 0)
                {
                    CreateConstraint(start, NewHostFaces);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Bar 0 checks the ignored start faces and bar MaxBarNb-1 checks the ignored end faces.
        /// With MaxBarNb 1, bar 0 takes the start branch only, so ignored end faces are not
        /// checked. Every bar checks ignored host faces.
        /// </summary>
        public bool SkipThisFace(FreeFormFace face, int barNb, int MaxBarNb)
        {
            bool bIgnored = false;
            if (barNb == 0)
                bIgnored = FreeFormFace.IsFaceInList(IgnoredStartFaces, face);
            else if (barNb == MaxBarNb - 1)
                bIgnored = FreeFormFace.IsFaceInList(IgnoredEndFaces, face);

            return bIgnored || FreeFormFace.IsFaceInList(IgnoredHostFaces, face);
        }

        /// <summary>
        /// Returns false when the end has no constraint or the constraint has no faces, so the
        /// caller searches instead. On success it copies the targets, cover flag and offset into
        /// the start or end state that CreateConstraint reads later.
        /// </summary>
        public bool ProcessExistingConstraint(bool start, out bool InvalidTargets)
        {
            InvalidTargets = false;
            RebarConstraint constraint = start ? m_Data.GetRebarUpdateCurvesData().GetStartConstraint() : m_Data.GetRebarUpdateCurvesData().GetEndConstraint();

            if (constraint == null) //i.e. the constraint has been added as part of the handles (user selected it to be edited)
                return false;

            IList<FreeFormFace> faces = FreeFormFace.GetFreeFormFacesFromConstraint(constraint);
            if (faces == null || faces.Count <= 0)
                return false;

            foreach (var face in faces)
            {
                // An existing target in any ignore list can't be kept, so an exception stops the
                // whole constructor.
                if (FreeFormFace.IsFaceInList(IgnoredStartFaces, face) || FreeFormFace.IsFaceInList(IgnoredEndFaces, face) || FreeFormFace.IsFaceInList(IgnoredHostFaces, face))
                    throw new InvalidTrimExtendFaceException();
            }

            // True when fewer or more faces were recovered than the constraint has targets; this
            // makes SearchForConstraints true.
            InvalidTargets = !(faces.Count == constraint.NumberOfTargets);

            if (start)
            {
                foreach (var face in faces)
                {
                    if (!FreeFormFace.IsFaceInList(m_startTargetFaces.Faces, face))
                        m_startTargetFaces.Faces.Add(face);
                }

                m_StartToCover = constraint.IsToCover();
                // The offset is read from the cover distance or the host-face distance, whichever
                // the constraint is measured to.
                m_startTargetFaces.Offset = m_StartToCover ? constraint.GetDistanceToTargetCover() : constraint.GetDistanceToTargetHostFace();
            }
            else
            {
                foreach (var face in faces)
                {
                    if (!FreeFormFace.IsFaceInList(m_endTargetFaces.Faces, face))
                        m_endTargetFaces.Faces.Add(face);
                }

                m_EndToCover = constraint.IsToCover();
                m_endTargetFaces.Offset = m_EndToCover ? constraint.GetDistanceToTargetCover() : constraint.GetDistanceToTargetHostFace();
            }
            return true;
        }

        /// <summary>
        /// Collects every bar's geometry from the update data and applies the list test below.
        /// </summary>
        public static bool CurvesCanBeExtendedToACircle(RebarTrimExtendData data)
        {
            int cnt = data.GetRebarUpdateCurvesData().GetBarsNumber();
            IList<IList<Curve>> curveLists = new List<IList<Curve>>();
            for (int i = 0; i < cnt; i++)
            {
                IList<Curve> crvs = data.GetRebarUpdateCurvesData().GetBarGeometry(i);
                curveLists.Add(crvs);
            }
            return CurvesCanBeExtendedToACircle(curveLists);
        }

        /// <summary>
        /// True only if every bar is exactly two arcs with the same centre (within the intersection
        /// epsilon) and the same radius (within 1e-9). A null list gives false and an empty list
        /// gives true.
        /// </summary>
        public static bool CurvesCanBeExtendedToACircle(IList<IList<Curve>> curveLists)
        {
            if (curveLists == null)
                return false;

           
            foreach (var crvs in curveLists)
            {
                if (crvs.Count != 2)
                    return false;

                Arc arc1 = crvs.ElementAt(0) as Arc;
                Arc arc2 = crvs.ElementAt(1) as Arc;

                if (arc1 == null || arc2 == null)
                    return false;

                if (!arc1.Center.IsAlmostEqualTo(arc2.Center, DoubleUtils.GetIntersectionEpsilon()))
                    return false;
                if (!DoubleUtils.AreEqual(arc1.Radius, arc2.Radius, 1e-9))
                    return false;

            }
            return true;
        }

        /// <summary>
        /// Lengthens or shortens each two-arc bar along its circle by the start and end offsets and
        /// stores the result as new bar geometry. Only arc1's start and arc2's end move, so the
        /// joint between the arcs stays closed for CurveLoop.Create.
        /// </summary>
        public static void ExtendCurvesAlongCircle(RebarTrimExtendData data, double dInitialOffset = 0.0)
        {
            if (data == null || data.GetRebarUpdateCurvesData() == null)
                return;

            int cnt = data.GetRebarUpdateCurvesData().GetBarsNumber();

            RebarConstraint sC = data.GetRebarUpdateCurvesData().GetStartConstraint();
            // Offset stays 0 when a start constraint exists but isn't to a host face or cover;
            // dInitialOffset applies only when there is no start constraint at all.
            double sOffset = 0;
            if (sC != null && sC.IsToHostFaceOrCover())
            {
                if (sC.IsToCover())
                    sOffset = sC.GetDistanceToTargetCover();
                else
                    sOffset = sC.GetDistanceToTargetHostFace();
            }
            else if (sC == null)
                sOffset = dInitialOffset;

            RebarConstraint eC = data.GetRebarUpdateCurvesData().GetEndConstraint();
            // The end has no fallback offset; without a suitable end constraint arc2 is left as
            // is.
            double eOffset = 0;
            if (eC != null && eC.IsToHostFaceOrCover())
            {
                if (eC.IsToCover())
                    eOffset = eC.GetDistanceToTargetCover();
                else
                    eOffset = eC.GetDistanceToTargetHostFace();
            }

            for (int i = 0; i < cnt; i++)
            {
                IList<Curve> crvs = data.GetRebarUpdateCurvesData().GetBarGeometry(i);
                Arc arc1 = crvs.ElementAt(0) as Arc;
                Arc arc2 = crvs.ElementAt(1) as Arc;

                if (arc1 == null || arc2 == null)
                    continue;

                if (!DoubleUtils.AreEqual(sOffset, 0.0, 1e-9))
                {
                    //trim arc1
                    double L1 = arc1.Length;
                    // The new arc length is reduced by whole turns until it is below L1 plus one
                    // turn. Example: radius 1 (turn about 6.283), L1 3, offset 10: L 13 drops once
                    // to 6.717, under 9.283.
                    double L = L1 + sOffset;
                    double revRadius = arc1.Radius * 2 * Math.PI;
                    while (!DoubleUtils.IsLessThan(L, L1 + revRadius, 1e-9))
                        L -= revRadius;
                    // A negative result (offset shorter than minus the arc length) leaves arc1
                    // unchanged.
                    if (!DoubleUtils.IsLessThan(L, 0.0, 1e-9))
                    {
                        double deltaAngle = L / arc1.Radius;
                        // L divided by radius becomes the parameter span; the start moves back
                        // from the fixed end, so arc1 grows or shrinks at its start.
                        double startParam = arc1.GetEndParameter(1) - deltaAngle;
                        arc1.MakeBound(startParam, arc1.GetEndParameter(1));
                    }
                }

                if (!DoubleUtils.AreEqual(eOffset, 0.0, 1e-9))
                {
                    //trim arc2  
                    double L1 = arc2.Length;
                    double L = L1 + eOffset;
                    double revRadius = arc2.Radius * 2 * Math.PI;
                    while (!DoubleUtils.IsLessThan(L, L1 + revRadius, 1e-9))
                        L -= revRadius;
                    if (!DoubleUtils.IsLessThan(L, 0.0, 1e-9))
                    {
                        double deltaAngle = L / arc2.Radius;
                        // Same as arc1 but keeps the start parameter and moves the end forward.
                        double endParam = arc2.GetEndParameter(0) + deltaAngle;
                        arc2.MakeBound(arc2.GetEndParameter(0), endParam);
                    }
                }

                //update geometry
                var crv_updated = new List<Curve>();
                crv_updated.Add(arc1);
                crv_updated.Add(arc2);

                data.AddBarGeometry(CurveLoop.Create(crv_updated));
            }
        }

        /// <summary>
        /// Uses the largest radius of the first arc of any two-arc bar and sets a start offset of a
        /// quarter circumference. Example: radius 0.5 gives 2π·0.5 ≈ 3.1416, so the offset is ≈
        /// 0.785. With no two-arc bar, the radius stays -1 and the returned value is about -1.571.
        /// </summary>
        public static double CreateStartEndConstraintsForCircularStirrups(RebarTrimExtendData data, bool overrideExistingConstraints)
        {
            RebarUpdateCurvesData cData = data.GetRebarUpdateCurvesData();
            if (cData == null)
                return 0.0;

            double radius = -1;

            //get the radius
            for (int i = 0; i < cData.GetBarsNumber(); i++)
            {
                var crvs = cData.GetBarGeometry(i);
                if (crvs.Count != 2)
                    continue;
                if (!(crvs.ElementAt(0) is Arc) || !(crvs.ElementAt(1) is Arc))
                    continue;

                Arc arc = crvs.ElementAt(0) as Arc;

                if (radius == -1)
                    radius = arc.Radius;
                else
                {
                    if (DoubleUtils.IsLessThan(radius, arc.Radius, 1e-9))
                        radius = arc.Radius;
                }
            }

            double offset = 2 * Math.PI * radius;
            List<Reference> hostfaces = new List<Reference>();

            if (cData.GetStartConstraint() == null || overrideExistingConstraints)
            {
                // Only the first custom constraint with host tag 0 supplies faces, because of the
                // break.
                foreach (var constraint in cData.GetCustomConstraints())
                {
                    int handleTag = constraint.GetCustomHandleTag();
                    if (handleTag == 0) //host
                    {
                        List<FreeFormFace> ltItems = FreeFormFace.GetFreeFormFacesFromConstraint(constraint);
                        foreach (var item in ltItems)
                        {
                            // Faces whose reference the constraint rejects are left out.
                            if (constraint.IsReferenceValidForConstraint(item.Reference))
                                hostfaces.Add(item.Reference);
                        }
                        break;
                    }
                }

                if (hostfaces.Count > 0)
                    data.CreateStartConstraint(hostfaces, false, offset * 0.25);
            }
            // hostfaces is filled only in the start branch, so when the start constraint is kept
            // the end constraint is not created either.
            if ((cData.GetEndConstraint() == null || overrideExistingConstraints) && hostfaces.Count > 0)
                data.CreateEndConstraint(hostfaces, false, 0.0);

            // Returns the quarter circumference whether or not any constraint was created.
            return offset * 0.25;

        }

        /// <summary>
        /// Validity is judged by the first custom constraint.
        /// </summary>
        public bool ValidateReference(Reference targetRef)
        {
            RebarConstraint constraint = m_Data.GetRebarUpdateCurvesData().GetCustomConstraints()[0];
            if (constraint == null)
                return false;

            return constraint.IsReferenceValidForConstraint(targetRef);
        }

        #region Private Methods

        /// <summary>
        /// When the cycle counter changed and an initial constraint exists, its cover flag and
        /// distance are reused. Otherwise the values from ProcessExistingConstraint, or the
        /// defaults of cover true and the face set's Offset, are used.
        /// </summary>
        private void CreateConstraint(bool start, List<FreeFormFace> newFaces = null)
        {
            bool bInitConstraint = (m_Data.GetRebarUpdateCurvesData().CycleCounterChanged && m_initialStartConstraint != null);
            bool bAddContraint = (m_Data.GetRebarUpdateCurvesData().CycleCounterChanged && m_initialEndConstraint != null);

            // Faces without a reference are dropped.
            List<Reference> refs = newFaces != null ? newFaces.Where(xx => xx.Reference != null).Select(xx => xx.Reference).ToList() : new List<Reference>();

            if (start)
            {
                // Before a first successful creation, all valid start references are sent; after
                // it, only those of faces found in this call.
                List<Reference> targetReferences = m_bStartFacesSetOnce ? refs : StartFaces.ValidRefs;
                CheckForValidRefs(ref targetReferences);
                if (targetReferences.Count <= 0)
                    return;

                // Stores the success of the create call, so a failed attempt sends the full face
                // set again next time.
                m_bStartFacesSetOnce = m_Data.CreateStartConstraint(targetReferences, bInitConstraint ? m_initialStartConstraint.IsToCover() : m_StartToCover, bInitConstraint ? (m_initialStartConstraint.IsToCover() ? m_initialStartConstraint.GetDistanceToTargetCover() : m_initialStartConstraint.GetDistanceToTargetHostFace()) : StartFaces.Offset);
            }
            else //end
            {
                List<Reference> targetReferences = m_bEndFacesSetOnce ? refs : EndFaces.ValidRefs;
                CheckForValidRefs(ref targetReferences);
                if (targetReferences.Count <= 0)
                    return;

                m_bEndFacesSetOnce = m_Data.CreateEndConstraint(targetReferences, bAddContraint ? m_initialEndConstraint.IsToCover() : m_EndToCover, bAddContraint ? (m_initialEndConstraint.IsToCover() ? m_initialEndConstraint.GetDistanceToTargetCover() : m_initialEndConstraint.GetDistanceToTargetHostFace()) : EndFaces.Offset);
            }
        }

        /// <summary>
        /// The index is decremented after RemoveAt so the element that shifted into slot i is
        /// checked too.
        /// </summary>
        private void CheckForValidRefs(ref List<Reference> refList)
        {
            for (int i = 0; i < refList.Count; i++)
            {
                if (!ValidateReference(refList[i]))
                {
                    refList.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Collects faces from the solids of a geometry element, recursing into instance symbol
        /// geometry with the instance transform. Returns null rather than an empty list when
        /// nothing is found.
        /// </summary>
        private List<FreeFormFace> GetFacesFromElement(GeometryElement geometryElement, Transform trf = null)
        {
            List<FreeFormFace> returnList = new List<FreeFormFace>();
            if (geometryElement != null)
            {
                foreach (GeometryObject gObj in geometryElement)
                {
                    Solid solid = gObj as Solid;
                    if (solid != null)
                    {
                        returnList.AddRange(GetFacesFromSolid(solid, trf == null ? Transform.Identity : Transform.Identity * trf));
                    }
                    else
                    {
                        GeometryInstance gInst = gObj as GeometryInstance;
                        if (gInst != null)
                        {
                            Transform t = gInst.Transform;
                            var ltgTemp = GetFacesFromElement(gInst.SymbolGeometry, t);

                            if (ltgTemp != null && ltgTemp.Count > 0)
                            {
                                foreach (var solidTemp in ltgTemp)
                                    returnList.Add(solidTemp);
                            }
                        }
                    }
                }
            }

            if (returnList.Count <= 0)
                return null;
            return returnList;
        }

        private IList<FreeFormFace> GetFacesFromSolid(Solid solid, Transform transform)
        {
            IList<FreeFormFace> faces = new List<FreeFormFace>();

            if (solid != null && solid.Faces != null && solid.Faces.Size > 0)
            {
                foreach (Face face in solid.Faces)
                {
                    // Faces without a reference can't become constraint targets, so they are
                    // skipped.
                    if (face.Reference != null)
                        faces.Add(new FreeFormFace(face, transform));
                }
            }
            return faces;
        }

        /// <summary>
        /// Any exception from the host data or cover lookup is swallowed, and the distance falls
        /// back to 0.
        /// </summary>
        private double GetCoverDistance(Face face)
        {
            try
            {
                var ho = RebarHostData.GetRebarHostData(Document.GetElement(face.Reference));
                var ct = ho.GetCoverType(face.Reference);
                return ct.CoverDistance;
            }
            catch { }

            return 0;
        }

        /// <summary>
        /// Returns target indices whose offset could be read and is zero within 1e-9; targets whose
        /// offset can't be read are not included.
        /// </summary>
        private List<int> GetInvalidFaces(RebarUpdateCurvesData cData, RebarConstraint constraint)
        {
            List<int> retIdx = new List<int>();
            for (int i = 0; i < constraint.NumberOfTargets; i++)
            {
                double offset = 0;
                if (ConstraintsUtils.getOffsetFromConstraintAtTarget(cData, constraint, i, out offset) && DoubleUtils.IsZero(offset, 1e-9))
                {
                    retIdx.Add(i);
                }
            }
            return retIdx;
        }

        #region internal functions to add valid candidate faces

        /// <summary>
        /// Builds the candidate list once from the elements owning the host faces. It returns true
        /// straight away if candidates already exist and false without a document or when no faces
        /// are found.
        /// </summary>
        private bool GetAllConstraintCandidates()
        {
            if (CandidatesCollected)
                return true;

            if (Document == null)
                return false;

            if (m_HostFaces.Count > 0)
            {
                List<FreeFormFace> faceReferences = new List<FreeFormFace>();

                foreach (var face in m_HostFaces)
                {
                    Options op = new Options();
                    // References must be computed, or every face would lack a Reference and
                    // GetFacesFromSolid would drop it.
                    op.ComputeReferences = true;

                    // get Element Id from host reference
                    ElementId elementId = face.Reference != null ? face.Reference.ElementId : null;

                    // Elements already visited are skipped, so a later call after an empty result
                    // adds only faces of new elements.
                    if (elementId != null && !m_visitedElements.Contains(elementId))
                    {
                        var geo = Document.GetElement(elementId).get_Geometry(op);
                        var items = GetFacesFromElement(geo);
                        if (items != null && items.Count > 0)
                            faceReferences.AddRange(items);

                        m_visitedElements.Add(elementId);
                    }
                }
                // Replaces the previous list with the faces gathered in this call.
                m_ConstraintCandidateFaces = faceReferences;
            }
            return CandidatesCollected;
        }

        private bool CandidatesCollected
        {
            get
            {
                return (m_ConstraintCandidateFaces != null && m_ConstraintCandidateFaces.Count > 0);
            }
        }

        private Document Document
        {
            get
            {
                return m_Data != null ? m_Data.GetRebarUpdateCurvesData().GetDocument() : null;
            }
        }



        #endregion
        #endregion

    }

    /// <summary>
    /// Starts with Min at the largest and Max at the smallest double, so the first point added sets
    /// both corners.
    /// </summary>
    class BoundingBox
    {
        public BoundingBox()
        {
            Min = new XYZ(Double.MaxValue, Double.MaxValue, Double.MaxValue);
            Max = new XYZ(Double.MinValue, Double.MinValue, Double.MinValue);
        }

        /// <summary>
        /// XYZ is immutable, so each axis change builds a new point. Example: Min (5,5,5) with
        /// point (2,7,1) becomes (2,5,5) and then (2,5,1).
        /// </summary>
        public void AddPoint(XYZ pnt)
        {
            if (Min.X > pnt.X)
                Min = new XYZ(pnt.X, Min.Y, Min.Z);
            if (Min.Y > pnt.Y)
                Min = new XYZ(Min.X, pnt.Y, Min.Z);
            if (Min.Z > pnt.Z)
                Min = new XYZ(Min.X, Min.Y, pnt.Z);

            if (Max.X < pnt.X)
                Max = new XYZ(pnt.X, Max.Y, Max.Z);
            if (Max.Y < pnt.Y)
                Max = new XYZ(Max.X, pnt.Y, Max.Z);
            if (Max.Z < pnt.Z)
                Max = new XYZ(Max.X, Max.Y, pnt.Z);

        }

        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }
}
