using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.DB.Structure;
using System.Linq;

namespace FreeFormRebar
{
    class RebarTransversalServer : IRebarUpdateServer
    {
        // this has to be null, otherwise it will try to Flip the newly generated curves to match the previous ones.
        IList<IList<Curve>> OldBar = null;

        /// <summary>
        /// Must set the magic number 6 for our transeversal rebar server
        /// </summary>
        public const int StartHandle = RebarTransversalConstants.CONSTRAINT_ID_DIR1;

        /// <summary>
        /// Must set the magic number 7 for our transeversal rebar server
        /// </summary>
        public const int EndHandle = RebarTransversalConstants.CONSTRAINT_ID_DIR2;

        /// <summary>
        /// This is the main interface method that generates the geometry for the rebar.
        /// A set of faces (one to three) are given as input, as well as other parameters
        /// that might have been selected in the UI. If an orientation reference was
        /// selected, then the stirrups will have to be created according to the constraints
        /// that govern that orientation, even if their shape might look somewhat deformed
        /// if their visualization is looked from the wrong angle.
        /// @param data provide all the information
        /// @return boolean true if result has been approved, or false if it has been rejected
        /// </summary>
        public bool GenerateCurves(RebarCurvesData data)
        {
            try
            {
                DoubleUtils.SetShortCurveLenghtTollerance(data.GetRebarUpdateCurvesData().GetDocument().Application.ShortCurveTolerance);
                RebarUpdateCurvesData updateData = data.GetRebarUpdateCurvesData();
                Document doc = updateData.GetDocument();
                string strErrorMessage = "";

                if (ConstraintsUtils.areOnlyWorkshopInstructionsChanged(updateData))
                {
                    return true;
                }

                ComposedFace distribPathFace1 = null;
                ComposedFace distribPathFace2 = null;
                ComposedFace hostFaces = null;
                ComposedFace startFaces = null;
                ComposedFace endFaces = null;
                FreeFormFace orientationFace = null;
                XYZ fixedVerticalDirection = null;

                int maxStirrupCorners = 0;
                bool bNeedToCloseLoop;

                if (!ProcessConstraints(updateData, out distribPathFace1, out distribPathFace2, out hostFaces,
                    out startFaces, out endFaces, out orientationFace, out bNeedToCloseLoop, out fixedVerticalDirection, out strErrorMessage))
                {
                    return postMessageAndReturnFalse(data, strErrorMessage);
                }

                IList<Curve> distribPath = getDistributionPath(distribPathFace1, distribPathFace2, doc, out strErrorMessage);
                if (distribPath == null)
                {
                    return postMessageAndReturnFalse(data, strErrorMessage);
                }

                List<Curve> untrimmedPath = new List<Curve>(distribPath);
                // adjusts the distribution path to start at the startFace and end at the start of the endFace
                // the values are offsetted along the actual curve path
                if (!AdjustDistributionPath(data, startFaces, endFaces, ref distribPath))
                {
                    return postMessageAndReturnFalse(data, "");
                }

                data.SetDistributionPath(distribPath);

                IList<Curve> distribStraightPath = new List<Curve>();
                if (updateData.AlignedFreeFormSetOrientationOptions == AlignedFreeFormSetOrientationOptions.UseAlignedFreeForm_SetOrientationToPath)
                {
                    if (!CreateStraightPath(orientationFace.getPlanarFaceNormal(), distribPath, ref distribStraightPath, out strErrorMessage))
                    {
                        return postMessageAndReturnFalse(data, strErrorMessage);
                    }
                }
                XYZ orientation = updateData.AlignedFreeFormSetOrientationOptions == AlignedFreeFormSetOrientationOptions.UseAlignedFreeForm_SetOrientationToPath ? orientationFace.getPlanarFaceNormal() : null;
                // The straight path replaces the real path for plane spacing only when it exists;
                // the trimmed real path is still stored as the distribution path above.
                List<Plane> allCuttingPlanes = getBestCuttingPlanes(hostFaces, distribStraightPath.Count == 0 ? distribPath : distribStraightPath, updateData, orientation, fixedVerticalDirection, out strErrorMessage);
                if (allCuttingPlanes == null || allCuttingPlanes.Count <= 0)
                {
                    return postMessageAndReturnFalse(data, strErrorMessage);
                }
                BarData prevBarData = new BarData();    // cache for the previously generated bar geometry
                BarData prevStirrupData = new BarData();// cache for the previously generated stirrup bar geometry
                // This runs before the loop so the first new bar can follow the direction of the
                // previous geometry; OldBar starts null so there is nothing to match on first use.
                BarGeomUtil.KeepDirectionForFirstBar(data, ref OldBar);
                // generate all stirrups
                IList<BarData> allBarData = new List<BarData>();
                for (int barIdx = 0; barIdx < allCuttingPlanes.Count; barIdx++)
                {
                    Plane trimmedCuttingPlane = allCuttingPlanes[barIdx];
                    // Null planes are skipped, so allBarData may hold fewer bars than there are
                    // planes.
                    if (trimmedCuttingPlane == null)
                        continue;
                    // setup the structure with the bar's data
                    BarData currentBarData = new BarData();
                    currentBarData.planeOrigin = trimmedCuttingPlane.Origin;
                    currentBarData.planeNormal = trimmedCuttingPlane.Normal;
                    currentBarData.planeXaxis = trimmedCuttingPlane.XVec.Normalize();
                    currentBarData.planeYaxis = trimmedCuttingPlane.YVec.Normalize();

                    currentBarData.barSegments = null;
                    currentBarData.orderedLoop = null;

                    List<IntersectionInfo> allIntersections = new List<IntersectionInfo>();
                    foreach (FreeFormFace hostSrface in hostFaces.Faces)
                    {
                        if (hostSrface == null) continue;
                        FreeFormFace sectionFace = hostSrface.getCuttingFace(trimmedCuttingPlane);
                        if (sectionFace == null) continue;
                        List<IntersectionInfo> intersections = hostSrface.IntersectRevitFaceWithCreatedFace(doc, sectionFace, trimmedCuttingPlane.Origin);
                        if (intersections != null)
                        {
                            allIntersections.AddRange(intersections);
                        }
                    }

                    var allBarGeometries = CurveCalculations.SplitIntoContinousCurveLoops(allIntersections);
                    // A plane that meets no host face stops the whole generation rather than
                    // skipping that bar.
                    if (allBarGeometries == null)
                    {
                        return postMessageAndReturnFalse(data, Properties.Resources.string_no_intersection_with_bar_plane);
                    }
                    // determine the best geometry based on the distribution path
                    if (bNeedToCloseLoop)
                    {
                        if (!StitchCurvesAsStirrup(data, ref currentBarData, allBarGeometries, distribPath, distribStraightPath, trimmedCuttingPlane, untrimmedPath))
                        {
                            return postMessageAndReturnFalse(data, "");
                        }
                    }
                    else
                    {
                        ComputeBarGeometry(ref currentBarData, allBarGeometries, distribPath, distribStraightPath, trimmedCuttingPlane);
                    }

                    // restore the geometry of the segment based on the neighbour bar before
                    IList<IntersectionInfo> orderedBarSegments = GetOrderedSegments(ref currentBarData,
                        prevBarData, prevStirrupData, ref allBarData, distribStraightPath.Count == 0 ? null : distribPath);

                    // if std bar, approximate to beziers each segment
                    if (!bNeedToCloseLoop)
                    {
                        ApproximateSegments(data, ref orderedBarSegments);
                    }

                    // compute the hook normal
                    currentBarData.hookNormal = GetHookNormal(orderedBarSegments, currentBarData.planeNormal);

                    // offset each segment along the hook normal
                    currentBarData.orderedLoop = GetOffsetCurves(orderedBarSegments, -currentBarData.hookNormal);
                    if (currentBarData.orderedLoop == null)
                    {
                        return postMessageAndReturnFalse(data, Properties.Resources.string_CantOffsetCurveLoop);
                    }
                    currentBarData.orderedLoop = correctUnconnectedCurves(currentBarData.orderedLoop);

                    // update the cache 
                    prevBarData = currentBarData;
                    // A bar counts as a stirrup when its first start point meets its last end
                    // point; only stirrups set the previous-stirrup cache and the corner count
                    // used by the Space key.
                    if (currentBarData.barSegments[0].CurveTrf.GetEndPoint(0).IsAlmostEqualTo(currentBarData.barSegments[currentBarData.barSegments.Count - 1].CurveTrf.GetEndPoint(1)))
                    {
                        prevStirrupData = currentBarData;
                        maxStirrupCorners = maxStirrupCorners < currentBarData.barSegments.Count ? currentBarData.barSegments.Count : maxStirrupCorners;
                    }

                    // append the generated bar geometry
                    allBarData.Add(currentBarData);
                }

                // When Space is pressed but no closed stirrup was built, the counter is reset and
                // the call accepts the existing bars without adding new geometry.
                if (data.GetRebarUpdateCurvesData().CycleCounterChanged && maxStirrupCorners == 0)
                {
                    data.GetRebarUpdateCurvesData().SetCycleCounter(0);
                    return true;
                }

                // process the space key counter
                ProcessSpaceKeyCounter(data, allBarData, maxStirrupCorners);

                // apply all the geometries generated
                return ApplyBarGeometriesAndHookNormals(data, allBarData);
            }
            catch
            {
                return postMessageAndReturnFalse(data, "");
            }
        }

        /// <summary>
        /// This method is used when the end extensions do not fit the rule as will 
        /// leave an uneven cover gap at the start or the end of the bar
        /// @param data provide all the information
        /// @return boolean true if result has been approved, or false if it has been rejected
        /// </summary>
        public bool TrimExtendCurves(RebarTrimExtendData data)
        {
            try
            {
                if (!DebugModes.isTrimExtendEnabled())
                {
                    return true;
                }

                if (ConstraintsUtils.areOnlyWorkshopInstructionsChanged(data.GetRebarUpdateCurvesData()))
                {
                    return true;
                }

                // if this is a new rebar being added then allow for the Manual change to take effect
                RebarCurveContainer barGeometryContainer = new RebarCurveContainer(data);

                // when the user hits the Space key to generate the next bar arrangement, we need to allow the stirrups to adjust
                // if the start and end extensions are causing leaps between the curve loops. This trim/extend must be run
                if (data.GetRebarUpdateCurvesData().CycleCounterChanged)
                {
                    bool bNeedsTrimExtend = false;
                    foreach (var bar in barGeometryContainer.BarCurves)
                    {
                        XYZ start = bar.Bar.ElementAt(0).Evaluate(0, true);
                        XYZ end = bar.Bar.ElementAt(bar.Bar.Count - 1).Evaluate(1, true);
                        if (start.IsAlmostEqualTo(end))
                        {
                            bNeedsTrimExtend = true;
                            break;
                        }
                    }

                    if (!bNeedsTrimExtend)
                    {
                        return true;
                    }
                }

                DoubleUtils.SetShortCurveLenghtTollerance(data.GetRebarUpdateCurvesData().GetDocument().Application.ShortCurveTolerance);

                bool flipDirection = false;
                // The previous bar being circular changes two things: the circle constraints are
                // rebuilt, and the general case reuses the previous pattern.
                bool bPrevBarIsCircular = OldBar != null && RebarConstraintFinder.CurvesCanBeExtendedToACircle(OldBar);
                if (RebarConstraintFinder.CurvesCanBeExtendedToACircle(data))
                {
                    double destinationAngle = RebarConstraintFinder.CreateStartEndConstraintsForCircularStirrups(data, !bPrevBarIsCircular);
                    RebarConstraintFinder.ExtendCurvesAlongCircle(data, destinationAngle);
                }
                else
                {
                    List<int> allManipulatorIds = new List<int>(); allManipulatorIds.Add(RebarTransversalConstants.CONSTRAINT_ID_HOST);
                    bool bUsePreviousPattern = bPrevBarIsCircular || data.GetRebarUpdateCurvesData().CycleCounterChanged;
                    RebarConstraintFinder cf = new RebarConstraintFinder(data, barGeometryContainer, allManipulatorIds, bUsePreviousPattern);
                    IList<Curve> previousBar = OldBar == null ? null : OldBar[0];
                    flipDirection = barGeometryContainer.FlipCurveDirectionForMirror(cf, previousBar);
                    TrimExtendUtils.ExecuteTrimExtend(barGeometryContainer, cf);
                }

                RebarUpdateCurvesData updateData = data.GetRebarUpdateCurvesData();
                for (int barIdx = 0; barIdx < updateData.GetNumberOfBars(); barIdx++)
                {
                    // The end-0 normal of each bar, flipped when mirroring, is written to both
                    // ends so start and end always share one termination normal.
                    XYZ n = updateData.GetTerminationPlaneNormalForBarIdx(0, barIdx) * (flipDirection ? -1 : 1);
                    updateData.SetTerminationPlaneNormalForBarIdx(0, barIdx, n);
                    updateData.SetTerminationPlaneNormalForBarIdx(1, barIdx, n);
                }
                return true;
            }
            catch (InvalidTrimExtendFaceException)
            {
                data.GetRebarUpdateCurvesData().ErrorMessage = Properties.Resources.string_trim_extend_invalid_faces;
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Set the handles to be exposed as manipulators in the UI for our rebar server (only the two start/end handles)
        /// </summary>
        public bool GetCustomHandles(RebarHandlesData data)
        {
            data.AddCustomHandle(RebarTransversalConstants.CONSTRAINT_ID_HOST);
            data.AddCustomHandle(RebarTransversalConstants.CONSTRAINT_ID_DISTRIB1);
            data.AddCustomHandle(RebarTransversalConstants.CONSTRAINT_ID_DISTRIB2);
            data.AddCustomHandle(RebarTransversalConstants.CONSTRAINT_ID_START_FACE);
            data.AddCustomHandle(RebarTransversalConstants.CONSTRAINT_ID_END_FACE);
            data.AddCustomHandle(RebarTransversalConstants.CONSTRAINT_ID_ORIENTATION);
            data.SetStartHandle(StartHandle);
            data.SetEndHandle(EndHandle);
            return true;
        }

        /// <summary>
        /// A verbose description for our server 
        /// </summary>
        public string GetDescription()
        {
            return Properties.Resources.string_external_server_transversal;
        }

        /// <summary>
        /// Any server-specific names of handles that are supported should be added here
        /// </summary>
        public bool GetCustomHandleName(RebarHandleNameData handleNameData)
        {
            switch (handleNameData.GetCustomHandleTag())
            {
                case RebarTransversalConstants.CONSTRAINT_ID_HOST:
                    handleNameData.SetCustomHandleName(Properties.Resources.string_host_surface);
                    break;
                case RebarTransversalConstants.CONSTRAINT_ID_DISTRIB1:
                    handleNameData.SetCustomHandleName(Properties.Resources.string_distribution_path1);
                    break;
                case RebarTransversalConstants.CONSTRAINT_ID_DISTRIB2:
                    handleNameData.SetCustomHandleName(Properties.Resources.string_distribution_path2);
                    break;
                case RebarTransversalConstants.CONSTRAINT_ID_START_FACE:
                    handleNameData.SetCustomHandleName(Properties.Resources.string_start_distribution_path);
                    break;
                case RebarTransversalConstants.CONSTRAINT_ID_END_FACE:
                    handleNameData.SetCustomHandleName(Properties.Resources.string_end_distribution_path);
                    break;
                case RebarTransversalConstants.CONSTRAINT_ID_ORIENTATION:
                    handleNameData.SetCustomHandleName(Properties.Resources.string_set_alignment);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Set the position of the manipulator shown in the UI for the start and end handles
        /// </summary>
        public bool GetHandlesPosition(RebarHandlePositionData data)
        {
            try
            {
                // The host grip sits at the box centre of the middle bar; for 5 bars that is bar
                // 2.
                int crtLevel = (int)Math.Floor(data.GetNumberOfBars() / 2d);
                var curve = data.GetBarGeometry(crtLevel);
                var center = getMiddleOfBoundingBox(curve);
                data.SetPosition(RebarTransversalConstants.CONSTRAINT_ID_HOST, center);

                IList<Curve> distribPath = data.GetDistributionPath();
                if (distribPath == null)
                {
                    return true;
                }
                // The two path grips sit just either side of the middle, at 45 % and 55 %, so they
                // do not cover the orientation grip at 50 %.
                XYZ positionPath1 = FreeFormCurveUtils.Evaluate(distribPath, 0.45);
                XYZ positionPath2 = FreeFormCurveUtils.Evaluate(distribPath, 0.55);
                XYZ positionPath3 = FreeFormCurveUtils.Evaluate(distribPath, 0.5);
                XYZ positionPath4 = FreeFormCurveUtils.Evaluate(distribPath, 0);
                XYZ positionPath5 = FreeFormCurveUtils.Evaluate(distribPath, 1);
                data.SetPosition(RebarTransversalConstants.CONSTRAINT_ID_DISTRIB1, positionPath1);
                data.SetPosition(RebarTransversalConstants.CONSTRAINT_ID_DISTRIB2, positionPath2);
                data.SetPosition(RebarTransversalConstants.CONSTRAINT_ID_ORIENTATION, positionPath3);
                data.SetPosition(RebarTransversalConstants.CONSTRAINT_ID_START_FACE, positionPath4);
                data.SetPosition(RebarTransversalConstants.CONSTRAINT_ID_END_FACE, positionPath5);

                IList<Curve> firstBar = data.GetBarGeometry(0);
                XYZ startStirrup = firstBar[0].Evaluate(0, true);
                XYZ endStirrup = firstBar[firstBar.Count - 1].Evaluate(1, true);
                data.SetPosition(RebarTransversalConstants.CONSTRAINT_ID_DIR1, startStirrup);
                data.SetPosition(RebarTransversalConstants.CONSTRAINT_ID_DIR2, endStirrup);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the name of this external server
        /// </summary>
        public string GetName()
        {
            return Properties.Resources.string_external_transversal_server_name;
        }

        /// <summary>
        /// This GUID should be the same as in the .addin manifest file.
        /// </summary>
        public Guid GetServerId()
        {
            return new Guid("78CE2A95-71E7-4FE2-96EE-A38554320EA6");
        }

        /// <summary>
        /// Register this external server as an update server service that can be used for rebar.
        /// </summary>
        public ExternalServiceId GetServiceId()
        {
            return ExternalServices.BuiltInExternalServices.RebarUpdateService;
        }

        /// <summary>
        /// Returns the vendor ID, "JALRANIX" has been chosen.
        /// </summary>
        public string GetVendorId()
        {
            return "JALRANIX";
        }

        /// <summary>
        /// Modifies the error message of the <see cref="RebarCurvesData"/> instance if an error occurs and always returns false
        /// </summary>
        public bool postMessageAndReturnFalse(RebarCurvesData data, string strErrorMessage)
        {
            // An empty message leaves any message already set unchanged, so an earlier more
            // specific error is not overwritten.
            if (strErrorMessage != "")
            {
                data.GetRebarUpdateCurvesData().ErrorMessage = strErrorMessage;
            }
            return false;
        }

        /// <summary>
        /// Retrieves the input constraints using the update data and sets the bNeedToCloseLoop if the host element selects
        /// the two distribution path faces.
        /// </summary>
        /// <returns>true if all went well, false otherwise</returns>
        public bool ProcessConstraints(RebarUpdateCurvesData updateData,
                                    out ComposedFace distribPathFace1,
                                    out ComposedFace distribPathFace2,
                                    out ComposedFace hostFaces,
                                    out ComposedFace startFaces,
                                    out ComposedFace endFaces,
                                    out FreeFormFace orientationFace,
                                    out bool bNeedToCloseLoop,
                                    out XYZ fixedVerticalDirection,
                                    out string strErrorMessage)
        {
            bNeedToCloseLoop = false;
            strErrorMessage = "";
            distribPathFace1 = new ComposedFace();
            distribPathFace2 = new ComposedFace();
            hostFaces = new ComposedFace();
            startFaces = new ComposedFace();
            endFaces = new ComposedFace();
            orientationFace = null;
            fixedVerticalDirection = null;
            // first read the constraints that might have been entered by the user
            IList<RebarConstraint> constraints = updateData.GetCustomConstraints();
            foreach (RebarConstraint ct in constraints)
            {
                // The two direction grips carry no faces, so they are skipped before face
                // processing.
                if (ct.GetCustomHandleTag() == RebarTransversalConstants.CONSTRAINT_ID_DIR1 || ct.GetCustomHandleTag() == RebarTransversalConstants.CONSTRAINT_ID_DIR2)
                    continue;
                for (int i = 0, max = ct.NumberOfTargets; i < max; i++)
                {
                    FreeFormFace currentFace = new FreeFormFace(ct, i);
                    switch (ct.GetCustomHandleTag())
                    {
                        case RebarTransversalConstants.CONSTRAINT_ID_HOST:
                            if (currentFace.Face == null) continue;
                            double offset;
                            if (!ConstraintsUtils.getOffsetFromConstraintAtTarget(updateData, ct, i, out offset))
                            {
                                return false;
                            }
                            currentFace.Offset = offset;
                            hostFaces.Faces.Add(currentFace);
                            continue;
                        case RebarTransversalConstants.CONSTRAINT_ID_START_FACE:
                            startFaces.Faces.Add(currentFace);
                            if (!ConstraintsUtils.getOffsetFromConstraintAtTarget(updateData, ct, i, out offset))
                            {
                                return false;
                            }
                            // Of several start faces, the offset with the largest magnitude is
                            // kept for the whole set, sign included; the end faces below follow
                            // the same rule.
                            if (Math.Abs(offset) > Math.Abs(startFaces.Offset))
                            {
                                startFaces.Offset = offset;
                            }
                            continue;
                        case RebarTransversalConstants.CONSTRAINT_ID_END_FACE:
                            endFaces.Faces.Add(currentFace);
                            if (!ConstraintsUtils.getOffsetFromConstraintAtTarget(updateData, ct, i, out offset))
                            {
                                return false;
                            }
                            if (Math.Abs(offset) > Math.Abs(endFaces.Offset))
                            {
                                endFaces.Offset = offset;
                            }
                            continue;
                        case RebarTransversalConstants.CONSTRAINT_ID_DISTRIB1:
                            // Whether the bar closes as a stirrup follows the cover flag of the
                            // first distribution constraint, set even when its face is null.
                            bNeedToCloseLoop = ct.IsToCover();
                            if (currentFace.Face == null) continue;
                            distribPathFace1.Faces.Add(currentFace);
                            continue;
                        case RebarTransversalConstants.CONSTRAINT_ID_DISTRIB2:
                            if (currentFace.Face == null) continue;
                            distribPathFace2.Faces.Add(currentFace);
                            continue;
                        case RebarTransversalConstants.CONSTRAINT_ID_ORIENTATION:
                            // Any orientation constraint with more than one target is refused
                            // before the first face is looked at.
                            if (max != 1)
                            {
                                strErrorMessage = Properties.Resources.string_MultipleOrientationFacesOrNotPlanar;
                                return false;
                            }
                            if (!currentFace.isPlanarFace())
                            {
                                strErrorMessage = Properties.Resources.string_orientation_face_not_planar;
                                return false;
                            }
                            orientationFace = currentFace;
                            continue;
                        // An unknown grip tag fails the whole read without a message.
                        default:
                            return false;
                    }
                }
            }

            if (hostFaces.Faces == null || hostFaces.Faces.Count == 0)
            {
                /// kNoSelection
                strErrorMessage = Properties.Resources.string_no_host_faces_selected;
                return false;
            }

            if (distribPathFace1.Faces == null || distribPathFace1.Faces.Count == 0
                || distribPathFace2.Faces == null || distribPathFace2.Faces.Count == 0)
            {
                ///kTooFewCurves
                strErrorMessage = Properties.Resources.string_NoFacesForDistribPath;
                return false;
            }

            AlignedFreeFormSetOrientationOptions option = updateData.AlignedFreeFormSetOrientationOptions;
            if (option == AlignedFreeFormSetOrientationOptions.UseAlignedFreeForm_SetOrientationToPath ||
                option == AlignedFreeFormSetOrientationOptions.UseAlignedFreeForm_AlignOrientationToMagneticNorth)
            {
                if (orientationFace == null)
                {
                    /// kNoSelection
                    strErrorMessage = Properties.Resources.string_no_orientation_face;
                    return false;
                }
            }

            if (option == AlignedFreeFormSetOrientationOptions.UseAlignedFreeForm_AlignOrientationToWorldElevation)
            {
                fixedVerticalDirection = XYZ.BasisZ;
            }
            else
            if (option == AlignedFreeFormSetOrientationOptions.UseAlignedFreeForm_AlignOrientationToMagneticNorth)
            {
                // This cast assumes the orientation face is planar, which the face check above
                // enforces.
                PlanarFace rotatedPlanarFace = orientationFace.Face as PlanarFace;
                fixedVerticalDirection = rotatedPlanarFace.FaceNormal;
            }
            return true;
        }

        /// <summary>
        /// Adjusts the full distribution path based on the start and end faces. The results of this operation will be used as adjustes values
        /// for the stirrup length, as well as the distribution path direction for the bars laid along this direction
        /// </summary>
        /// <returns>true if all went well, false otherwise</returns>
        private bool AdjustDistributionPath(RebarCurvesData data, ComposedFace startFaces, ComposedFace endFaces, ref IList<Curve> distribPath)
        {
            try
            {
                if (startFaces.Faces.Count == 0 && endFaces.Faces.Count == 0)
                {
                    return true;
                }

                XYZ firstDistribPoint = distribPath[0].GetEndPoint(0);
                XYZ lastDistribPoint = distribPath[distribPath.Count - 1].GetEndPoint(1);

                // When the path is a closed loop, face trimming cannot tell front from back, so
                // the start and end offsets are applied as parameter trims along the loop instead;
                // a loop of length 100 with a start offset of -5 is trimmed at parameter 0.05.
                if (firstDistribPoint.IsAlmostEqualTo(lastDistribPoint) == true)
                {
                    if (startFaces.Offset < 0)
                    {
                        // The length is measured again before the end trim because the start trim
                        // may already have shortened the path.
                        double fullLengthFront = distribPath.Sum(xx => xx.ApproximateLength);
                        double trimFactorFront = startFaces.Offset * -1 / fullLengthFront;
                        distribPath = FreeFormCurveUtils.TrimToParam(distribPath, trimFactorFront, true);
                    } 
                    if (endFaces.Offset < 0)
                    {
                        /// Assumption:  offset for the end distribution path point is always negative, at least for now
                        double fullLength = distribPath.Sum(xx => xx.ApproximateLength);
                        // With full length 100 and end offset -5 the trim factor is 0.95, keeping
                        // the first 95 units; a positive end offset is ignored by the check above.
                        double trimFactor = (fullLength + endFaces.Offset) / fullLength;
                        distribPath = FreeFormCurveUtils.TrimToParam(distribPath, trimFactor, false);
                    }
                    return true;
                }
                
                foreach(Curve curve in distribPath)
                {
                    /// I need to make sure to remove the end faces that lie in the same plane as the distribution path loop,
                    /// merely because the Revit BRep geometry allows duplicate faces to appear in the list of faces. We al know that's un-acceptable
                    /// so there would be an overlap in the faces.
                    /// 
                    for (int i = 0; i < startFaces.Faces.Count; i++)
                    {
                        // Removal walks by index and steps back after each removal so the next
                        // face, which shifts into slot i, is not skipped.
                        if (startFaces.Faces[i].ContainsCurve(curve))
                        {
                            startFaces.Faces.RemoveAt(i);
                            i--;
                        }
                    }

                    for (int i = 0; i < endFaces.Faces.Count; i++)
                    {
                        if (endFaces.Faces[i].ContainsCurve(curve))
                        {
                            endFaces.Faces.RemoveAt(i);
                            i--;
                        }
                    }
                }

                var tempCurve = new List<Curve>();

                // Passing the path through AddBarGeometry and reading it back gives the curves in
                // the form the rebar data accepts; the added geometry is cleared straight after so
                // it is never left as a real bar.
                if (data.AddBarGeometry(distribPath) != RebarFreeFormValidationResult.Success)
                {
                    return false;
                }
                tempCurve = data.GetAddedBarGeometry(0);
                data.ClearAllAddedBarGeometry();

                // cache the bars that will be created and calculate the pas extrusion curve lengths
                List<TrimExtendBarInfo> forward = new List<TrimExtendBarInfo>();
                List<TrimExtendBarInfo> backward = new List<TrimExtendBarInfo>();

                double fullLengthForward = 0;
                double fullLengthBackward = 0;
                List<Curve> backupBarForward = new List<Curve>();
                List<Curve> backupBarBackward = new List<Curve>();
                double totalLengthOfTrimmedExtrusion = 0.0;
                for (int i = 0; i < tempCurve.Count; i++)
                {
                    backupBarForward.Add(tempCurve[i].Clone());
                    // The backward copy reverses both the list order and each curve, so it
                    // describes the same path walked from the other end.
                    Curve reversed = tempCurve[tempCurve.Count - i - 1].CreateReversed();
                    backupBarBackward.Add(reversed);
                    totalLengthOfTrimmedExtrusion += tempCurve[i].Length;
                }

                // The expected length after trimming is the path length plus both offsets; a
                // result is accepted only when the trimmed bar matches it, which tells whether the
                // faces were met in the right order.
                totalLengthOfTrimmedExtrusion += (startFaces.Offset + endFaces.Offset);

                forward.Add(new TrimExtendBarInfo { Bar = backupBarForward, Status = TrimExtendBarStatus.NoneResolved, barDiameter = 0.0 });
                if (TrimExtendUtils.Execute(forward, startFaces, endFaces))
                {
                    foreach (Curve c in forward[0].Bar)
                    {
                        fullLengthForward += c.ApproximateLength;
                    }
                    if (DoubleUtils.AreEqual(totalLengthOfTrimmedExtrusion, fullLengthForward))
                    {
                        distribPath = forward[0].Bar;
                        return true;
                    }
                }
                // The reversed path is tried only when the forward attempt fails or gives the
                // wrong length.
                backward.Add(new TrimExtendBarInfo { Bar = backupBarBackward, Status = TrimExtendBarStatus.NoneResolved, barDiameter = 0.0 });
                if (TrimExtendUtils.Execute(backward, startFaces, endFaces))
                {
                    foreach (Curve c in backward[0].Bar)
                    {
                        fullLengthBackward += c.ApproximateLength;
                    }
                    if (DoubleUtils.AreEqual(totalLengthOfTrimmedExtrusion, fullLengthBackward))
                    {
                        distribPath = backward[0].Bar;
                        return true;
                    }
                }

                // If neither direction matches the expected length, the shorter result is kept;
                // distribPath is cleared first, which empties the caller's list too when it is the
                // same object.
                distribPath.Clear();
                if (fullLengthBackward < fullLengthForward)
                {
                    distribPath = forward[0].Bar;
                }
                else
                {
                    distribPath = backward[0].Bar;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method calculates the correct plane normal, given the input for the plane orientation. If the value of the orientation
        /// is null, it will return the initial path normal
        /// </summary>
        private XYZ ComputePlaneNormal(XYZ pathNorm, XYZ orientation, XYZ fixedVerticalDirection)
        {
            if (orientation == null && fixedVerticalDirection == null)
            {
                return pathNorm;
            }

            if (orientation != null)
            {
                // The result of vecsAreParallel is read as 0 for not parallel, -1 for opposite and
                // any other value for same direction; in every case the fixed orientation is
                // returned, only turned toward the path normal.
                int vcOutput = BarGeomUtil.vecsAreParallel(pathNorm, orientation);
                // 0: not parallel, -1: opposite parallel
                if (vcOutput == 0)
                { 
                    if (pathNorm.DotProduct(orientation) > 0 )
                        return orientation;
                    return orientation * -1;
                }
                else if(vcOutput == -1)
                {
                    return orientation * -1;
                }
                return orientation;
            }
            // compute the orthogonal onto the orientation plane, if the normal in the first point is equal to the new one,
            // then all the computed normal will be the same due to the path being planar
            double projLength = fixedVerticalDirection.DotProduct(pathNorm);
            if (DoubleUtils.AreEqual(projLength, 0.0))
            {
                return pathNorm;
            }
            else if(DoubleUtils.AreEqual(Math.Abs(projLength), 1.0))
            {
                // Null here is what the callers turn into the "bar planes too close" error.
                return null;
            }

            // The two cross products remove the part of the path normal along the fixed vertical;
            // for a vertical of (0,0,1) and a normal of (1,0,1)/√2 the result is (1,0,0).
            XYZ upHorizontalAxis = fixedVerticalDirection.CrossProduct(pathNorm).Normalize();
            XYZ orthoNorm = upHorizontalAxis.CrossProduct(fixedVerticalDirection).Normalize();
            // The projected normal is turned to agree with the path normal so neighbouring planes
            // do not alternate in facing.
            if (DoubleUtils.IsLessThan(pathNorm.DotProduct(orthoNorm), 0.0))
            {
                orthoNorm *= -1;
            }

            return orthoNorm;
        }

        /// <summary>
        /// This function computes the best set of planes and filters them based on the material threshold.
        /// If a rule was selected, then the maximum delta between planes will be computed, and based on the distribution
        /// path and a relative tolerance, the ends of the rebar will be adjusted to start at a distance at least
        /// the same as the clear rebar distance from the host faces (again, relative to both faces)
        /// </summary>
        private List<Plane> getBestCuttingPlanes(ComposedFace hostFaces, IList<Curve> distribPath, RebarUpdateCurvesData updateData, XYZ orientation, XYZ fixedVerticalDirection, out string strErrorMessage)
        {
            strErrorMessage = "";
            List<Plane> all = getAllCuttingPlanes(distribPath, updateData, orientation, fixedVerticalDirection, out strErrorMessage);
            if (all == null || all.Count <= 0)
            {
                return null;
            }

            // The names are inverted with respect to their values: each flag is true when the end
            // plane does not cut any host face, meaning that end of the path needs trimming.
            bool bIntersectsAtStart = !isPlaneIntersectingFaces(hostFaces, all[0], updateData.GetDocument());
            bool bIntersectsAtEnd = !isPlaneIntersectingFaces(hostFaces, all[all.Count - 1], updateData.GetDocument());

            if (!bIntersectsAtStart && !bIntersectsAtEnd)
            {
                return all;
            }

            // we have to do some extra stuff at the beginning of the curve to make it intersect the host, since
            // some of the generated planes won't intersect the hosting faces, and we most likely have to trim
            // the distribution path, by this process we will always be sure that at least the first
            // plane is intersecting at least one host face
            if (bIntersectsAtStart)
            {
                bool bFoundIntersection = false;
                double totalLength = distribPath.Sum(xx => xx.ApproximateLength);

                // The step is twenty times the value returned for five millimetres, so the search
                // walks the path in coarse steps and the trimmed start may land up to one step
                // past the first plane that would touch the host.
                double sixMillimTol = DoubleUtils.GetFiveMillimetersTolerance() * 20;
                // The walk starts one step in rather than at zero, since the plane at zero is
                // already known not to cut the host.
                double crtLength = sixMillimTol;
                while (crtLength < totalLength)
                {
                    double crtParam = crtLength / totalLength;
                    XYZ origin = new XYZ();
                    XYZ normal = new XYZ();
                    origin = FreeFormCurveUtils.Evaluate(distribPath, crtParam, ref normal);

                    Plane temp = Plane.CreateByNormalAndOrigin((orientation != null) ? orientation : normal, origin);
                    if (isPlaneIntersectingFaces(hostFaces, temp, updateData.GetDocument()))
                    {
                        // TrimToParam with true keeps the part from crtParam to the end; the end
                        // search below measures its length afresh because the path is shorter now.
                        distribPath = FreeFormCurveUtils.TrimToParam(distribPath, crtParam, true);
                        bFoundIntersection = true;
                        break;
                    }
                    crtLength += sixMillimTol;
                }

                if (!bFoundIntersection)
                {
                    strErrorMessage = Properties.Resources.string_NoIntersectionWithHostSurfaces;
                    return null;
                }
            }

            // we do exactly the same thing as for the start, but walking back from the end of the path
            if (bIntersectsAtEnd)
            {
                bool bFoundIntersection = false;
                double totalLength = distribPath.Sum(xx => xx.ApproximateLength);

                double sixMillimTol = DoubleUtils.GetFiveMillimetersTolerance() * 20;
                // The end search starts at the full length, the plane that already failed, so the
                // first step tests the same point again before moving back.
                double crtLength = totalLength;
                while (crtLength > 0.0)
                {
                    double crtParam = crtLength / totalLength;
                    XYZ origin = new XYZ();
                    XYZ normal = new XYZ();
                    origin = FreeFormCurveUtils.Evaluate(distribPath, crtParam, ref normal);

                    Plane temp = Plane.CreateByNormalAndOrigin((orientation != null) ? orientation : normal, origin);
                    if (isPlaneIntersectingFaces(hostFaces, temp, updateData.GetDocument()))
                    {
                        distribPath = FreeFormCurveUtils.TrimToParam(distribPath, crtParam, false);
                        bFoundIntersection = true;
                        break;
                    }
                    crtLength -= sixMillimTol;
                }

                if (!bFoundIntersection)
                {
                    strErrorMessage = Properties.Resources.string_NoIntersectionWithHostSurfaces;
                    return null;
                }
            }

            // The planes are rebuilt from scratch on the trimmed path so the layout rule spreads
            // the bars over the part that actually meets the host.
            return getAllCuttingPlanes(distribPath, updateData, orientation, fixedVerticalDirection, out strErrorMessage);
        }

        /// <summary>
        /// Takes the input parameters from the <see cref="RebarUpdateCurvesData"/> and creates the bar cutting plane that will intersect
        /// the starts and end constraints for the rebar. If any of the rules are selected from the UI, the cutting planes will also
        /// be computed based on the input rule
        /// </summary>
        /// <returns>a List object containing the all the bar cutting planes</returns>
        private List<Plane> getAllCuttingPlanes(IList<Curve> distribPath, RebarUpdateCurvesData updateData, XYZ fixedOrientation, XYZ fixedVerticalDirection, out string strErrorMessage)
        {
            strErrorMessage = "";
            List<Plane> allPlanes = new List<Plane>();
            double totalLength = distribPath.Sum(xx => xx.ApproximateLength);
            if (DoubleUtils.AreEqual(totalLength, 0.0))
            {
                return allPlanes;
            }

            bool isClosed = distribPath[0].GetEndPoint(0).IsAlmostEqualTo(distribPath[distribPath.Count - 1].GetEndPoint(1));

            switch (updateData.GetLayoutRule())
            {
                case RebarLayoutRule.Single:
                    {
                        XYZ origin = new XYZ();
                        XYZ normal = new XYZ();
                        origin = FreeFormCurveUtils.Evaluate(distribPath, 0.5, ref normal);

                        XYZ orientation = ComputePlaneNormal(normal, fixedOrientation, fixedVerticalDirection);
                        if (orientation == null)
                        {
                            strErrorMessage = Properties.Resources.string_bar_planes_too_close;
                            return null;
                        }
                        allPlanes.Add(Plane.CreateByNormalAndOrigin(orientation, origin));
                        break;
                    }
                case RebarLayoutRule.FixedNumber:
                    {
                        int barsNumber = updateData.GetBarsNumber();
                        // On a closed path the parameters 0 and 1 fall on the same point, so one
                        // extra plane is computed and the last one is removed below; a request for
                        // 4 bars evaluates 5 parameters 0, 0.25, 0.5, 0.75, 1 and keeps the first
                        // four.
                        if (isClosed)
                        {
                            /// this option does not also plot the last bar that is generated when opening the loop
                            barsNumber++;
                        }

                        for (double i = 0; i < barsNumber; i++)
                        {
                            // With barsNumber equal to 1 the divisor is zero and the parameter
                            // becomes NaN for i = 0 (0 / 0), so a single bar under this rule rests
                            // on how Evaluate treats NaN.
                            double crtParam = i / (barsNumber - 1.0);
                            XYZ origin = new XYZ();
                            XYZ normal = new XYZ();
                            origin = FreeFormCurveUtils.Evaluate(distribPath, crtParam, ref normal);

                            XYZ orientation = ComputePlaneNormal(normal, fixedOrientation, fixedVerticalDirection);
                            if (orientation == null)
                            {
                                strErrorMessage = Properties.Resources.string_bar_planes_too_close;
                                return null;
                            }
                            allPlanes.Add(Plane.CreateByNormalAndOrigin(orientation, origin));
                        }

                        if (isClosed)
                        {
                            allPlanes.RemoveAt(allPlanes.Count - 1);
                        }
                        break;
                    }
                case RebarLayoutRule.MaximumSpacing:
                    {
                        double fullLength = distribPath.Sum(xx => xx.ApproximateLength);
                        // MaximumSpacing uses floor(length / spacing) + 2 planes so no gap exceeds
                        // the spacing; with length 10 and spacing 3 this gives 5 planes, four gaps
                        // of 2.5. When the length is an exact multiple (length 9, spacing 3) one
                        // plane is dropped, giving four planes three apart.
                        int barsNumber = (int)Math.Abs(fullLength / updateData.Spacing) + 2;
                        if (DoubleUtils.AreEqual((barsNumber - 2) * updateData.Spacing, fullLength))
                        {
                            barsNumber--;
                        }
                        for (double i = 0; i < barsNumber; i++)
                        {
                            double crtParam = i / (barsNumber - 1.0);
                            XYZ origin = new XYZ();
                            XYZ normal = new XYZ();
                            origin = FreeFormCurveUtils.Evaluate(distribPath, crtParam, ref normal);

                            XYZ orientation = ComputePlaneNormal(normal, fixedOrientation, fixedVerticalDirection);
                            if (orientation == null)
                            {
                                strErrorMessage = Properties.Resources.string_bar_planes_too_close;
                                return null;
                            }
                            allPlanes.Add(Plane.CreateByNormalAndOrigin(orientation, origin));
                        }

                        // On a closed path the parameters 0 and 1 meet at the same point, so the
                        // last plane would duplicate the first and is dropped.
                        if (isClosed)
                        {
                            allPlanes.RemoveAt(allPlanes.Count - 1);
                        }
                        break;
                    }
                case RebarLayoutRule.MinimumClearSpacing:
                    {
                        double fullLength = distribPath.Sum(xx => xx.ApproximateLength);
                        // MinimumClearSpacing uses floor(length / spacing) + 1 planes so no gap is
                        // below the spacing; with length 10 and spacing 3 this gives 4 planes,
                        // three gaps of about 3.33. When the length is an exact multiple one plane
                        // is dropped, so the gaps grow above the spacing.
                        int barsNumber = (int)Math.Abs(fullLength / updateData.Spacing) + 1;
                        if (DoubleUtils.AreEqual((barsNumber - 1) * updateData.Spacing, fullLength))
                        {
                            barsNumber--;
                        }
                        for (double i = 0; i < barsNumber; i++)
                        {
                            double crtParam = i / (barsNumber - 1.0);
                            XYZ origin = new XYZ();
                            XYZ normal = new XYZ();
                            origin = FreeFormCurveUtils.Evaluate(distribPath, crtParam, ref normal);

                            XYZ orientation = ComputePlaneNormal(normal, fixedOrientation, fixedVerticalDirection);
                            if (orientation == null)
                            {
                                strErrorMessage = Properties.Resources.string_bar_planes_too_close;
                                return null;
                            }
                            allPlanes.Add(Plane.CreateByNormalAndOrigin(orientation, origin));
                        }

                        if (isClosed)
                        {
                            allPlanes.RemoveAt(allPlanes.Count - 1);
                        }
                        break;
                    }
                case RebarLayoutRule.NumberWithSpacing:
                    {
                        int barsNumber = updateData.GetBarsNumber();
                        double step = updateData.Spacing;
                        double totalLengthOfPath = distribPath.Sum(xx => xx.ApproximateLength);
                        // The check compares the whole path against barsNumber * step, which is
                        // one step more than the span from the first to the last bar; for 4 bars
                        // at step 3 the path must be at least 12 long even though the bars cover
                        // 9.
                        if (totalLengthOfPath < barsNumber * step)
                        {
                            strErrorMessage = Properties.Resources.string_incorrect_number_with_spacing;
                            return allPlanes;
                        }
                        // On a closed path a length equal to barsNumber * step would put the bar
                        // after the last one back on the first, so that case is rejected too; both
                        // rejections return an empty list, which the caller treats as failure.
                        if (isClosed && DoubleUtils.AreEqual(totalLengthOfPath, barsNumber * step))
                        {
                            strErrorMessage = Properties.Resources.string_incorrect_number_with_spacing;
                            return allPlanes;
                        }
                        for (int i = 0; i < barsNumber; i++)
                        {
                            double distance = i * step;
                            // Distance is converted to a parameter by dividing by the approximate
                            // total length, so bar positions are only as exact as
                            // ApproximateLength.
                            double crtParam = distance / totalLengthOfPath;
                            XYZ origin = new XYZ();
                            XYZ normal = new XYZ();
                            origin = FreeFormCurveUtils.Evaluate(distribPath, crtParam, ref normal);

                            XYZ orientation = ComputePlaneNormal(normal, fixedOrientation, fixedVerticalDirection);
                            if (orientation == null)
                            {
                                strErrorMessage = Properties.Resources.string_bar_planes_too_close;
                                return null;
                            }
                            allPlanes.Add(Plane.CreateByNormalAndOrigin(orientation, origin));
                        }
                        break;
                    }
            }

            // The cap of 1002 planes is checked after the list is built, so a very dense rule
            // still pays for every evaluation before being rejected; the error message is set and
            // null is returned rather than an empty list.
            if (allPlanes.Count > 1002)
            {
                strErrorMessage = Properties.Resources.string_too_many_bars;
                return null;
            }
            return allPlanes;
        }

        /// <summary>
        /// private method that takes a plane and all the host faces and checks if there is an intersection therein.
        /// True is returned as soon as the first intersection is found
        /// </summary>
        public bool isPlaneIntersectingFaces(ComposedFace hostFaces, Plane cuttingPlane, Document doc)
        {
            List<IntersectionInfo> allIntersections = new List<IntersectionInfo>();
            foreach (FreeFormFace hostSrface in hostFaces.Faces)
            {
                if (hostSrface == null) continue;
                FreeFormFace sectionFace = hostSrface.getCuttingFace(cuttingPlane);
                if (sectionFace == null) continue;
                List<IntersectionInfo> intersections = hostSrface.IntersectRevitFaceWithCreatedFace(doc, sectionFace, cuttingPlane.Origin);
                if (intersections != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Method used to find the correct intersection closer to the distribution path. We pass a point on the path (in our case the middle
        /// of the path) and get the closest junction to it. It is important to note that circular junctions are not closed paths!
        /// </summary>
        /// <param name="allIntersections"> a list of existing intersections (this might contain multiple possible closed loops)</param>
        /// <param name="pntOnPath">a point on the distribution path that will be used to find the correct intersection</param>
        /// <returns>a list of closed intersections of the list, which is the closest to the distribution path</returns>
        private List<IntersectionInfo> getIntersectionCloserToPath(List<List<IntersectionInfo>> allIntersections, XYZ pntOnPath, out int mainIndex)
        {
            int lst_index = -1;
            mainIndex = -1;
            double mindist = double.MaxValue;

            for (int i = 0; i < allIntersections.Count; i++)
            {
                List<IntersectionInfo> crtIntervalList = allIntersections[i];
                // this can not work if the host solids have seam-lines
                foreach (IntersectionInfo info in crtIntervalList)
                {
                    if (info.CurveTrf == null)
                        continue;
                    IntersectionResult result = info.CurveTrf.Project(pntOnPath);
                    // A loop that passes through the given point wins at once, ahead of any loop
                    // that is merely closer by its ends.
                    if (result != null && DoubleUtils.AreEqual(result.Distance, 0.0, DoubleUtils.GetDistToFaceTolerance()))
                    {
                        mainIndex = i;
                        return allIntersections[i];
                    }
                }

                // Only the loop's two end points are measured, so a loop whose middle passes near
                // the path but whose ends are far may lose to another.
                XYZ startP = crtIntervalList[0].CurveTrf.GetEndPoint(0);
                XYZ endP = crtIntervalList[crtIntervalList.Count - 1].CurveTrf.GetEndPoint(1);

                double dist = pntOnPath.DistanceTo(startP);
                double dist1 = pntOnPath.DistanceTo(endP);

                // Both tests use 1e-9 and together demand a strictly smaller distance, so on a tie
                // the earlier loop is kept.
                if (DoubleUtils.IsLessThan(dist, mindist, 1e-9) && !DoubleUtils.AreEqual(dist, mindist, 1e-9))
                {
                    mindist = dist;
                    lst_index = i;
                }
                if (DoubleUtils.IsLessThan(dist1, mindist, 1e-9) && !DoubleUtils.AreEqual(dist1, mindist, 1e-9))
                {
                    mindist = dist1;
                    lst_index = i;
                }
            }
            if (lst_index == -1 || allIntersections[lst_index].Count == 0)
            {
                return null;
            }

            mainIndex = lst_index;
            return allIntersections[lst_index];
        }

        /// <summary>
        /// This method takes two curves that intersect faces that were selected to be part of the distribution path.Each face is
        /// passed alongside a trim/extend face that will be used to cap the selected faces and generate a 3d closed-loop volume
        /// </summary>
        /// <returns>the closed loop intersection</returns>
        public IList<Curve> getDistributionPath(ComposedFace distribPathFace1, ComposedFace distribPathFace2, Document doc, out string errorMessage)
        {
            errorMessage = "";
            List<IntersectionInfo> allIntersection = new List<IntersectionInfo>();
            // The solid intersection cache is reset first so results from an earlier regeneration
            // are not reused for new faces.
            SolidIntersections.InitSolidIntersectionCache();
            bool bContainsOnlyEdgesFromTangentFaces = false;

            foreach (FreeFormFace face1 in distribPathFace1.Faces)
            {
                if (face1.Reference == null)
                {
                    return null;
                }
                foreach (FreeFormFace face2 in distribPathFace2.Faces)
                {
                    if (face2.Reference == null)
                    {
                        return null;
                    }
                    // Two constraints pointing at the same face cannot define a path edge, so this
                    // is reported as multiple intersections rather than silently yielding an empty
                    // result.
                    if (face1.Reference.EqualTo(face2.Reference))
                    {
                        // same reference overlapping... Leave //
                        errorMessage = Properties.Resources.string_DistribPathMultipleIntersections;
                        return null;
                    }
                    List<IntersectionInfo> result = face1.IntersectWith(face2, doc);
                    // Intersections where all faces are tangent are gathered without the
                    // single-loop check, since tangent faces meet along several loops and one is
                    // chosen afterwards.
                    if (ContainsOnlyEdgesFromTangentFaces(result))
                    {
                        bContainsOnlyEdgesFromTangentFaces = true;
                        allIntersection.AddRange(result);
                    }
                    else if (result != null && result.Count > 0)
                    {
                        List<List<IntersectionInfo>> allCurvesIntersected = CurveCalculations.SplitIntoContinousCurveLoops(result);

                        // For faces that are not tangent, each face pair must meet in exactly one
                        // continuous loop; zero or several loops stop the whole path.
                        if (allCurvesIntersected == null || allCurvesIntersected.Count != 1)
                        {
                            // something miserably bad happened //
                            errorMessage = Properties.Resources.string_DistribPathMultipleIntersections;
                            return null;
                        }
                        allIntersection.AddRange(result);
                    }
                }
            }
            if (bContainsOnlyEdgesFromTangentFaces)
            {
                allIntersection = ChooseDistribPathWithEdgesFromTangentFaces(allIntersection);
                if (allIntersection == null || allIntersection.Count == 0)
                {
                    errorMessage = Properties.Resources.string_DistribPathMultipleIntersections;
                    return null;
                }
            }

            List<List<IntersectionInfo>> allCurvesIntersections = CurveCalculations.SplitIntoContinousCurveLoops(allIntersection);
            // After merging all face pairs the curves must form exactly one continuous loop,
            // otherwise the path is discontinuous.
            if (allCurvesIntersections == null || allCurvesIntersections.Count != 1)
            {
                // this contains more than one curve loop - sorry //
                errorMessage = Properties.Resources.string_DiscontinousPath;
                return null;
            }
            // the distribution path is the entire list of curves //

            IList<Curve> distributionPath = new List<Curve>();
            foreach (IntersectionInfo info in allCurvesIntersections[0])
            {
                if (info == null || info.CurveTrf == null)
                {
                    return null;
                }
                distributionPath.Add(info.CurveTrf);
            }

            return distributionPath;
        }

        /// <summary>
        /// In this case all edges are from tangent faces. We try to find the correct loop among the available closed loops.
        /// (If their lengths are the same then we will use the head point location in order to choose ).
        /// The method returns the loop with the smallest length and smallest x, y, z value
        /// </summary>
        /// <param name="allIntersection">A list of all intersections that contains only Edges from tangent faces</param>
        /// <returns>The loop of intersections that is closed and contains the smallest </returns>
        private List<IntersectionInfo> ChooseDistribPathWithEdgesFromTangentFaces(List<IntersectionInfo> allIntersection)
        {
            List<List<IntersectionInfo>> allClosedLoops = CurveCalculations.SplitIntoContinousCurveLoops(allIntersection);
            if (allClosedLoops == null || allClosedLoops.Count == 0)
            {
                return null;
            }
            if (allClosedLoops.Count == 1)
            {
                return allIntersection;
            }

            double minimumLength = double.MaxValue;
            XYZ headPointInMinimumLoop = null;
            List<IntersectionInfo> allIntersectionFromMinimumLoop = null;
            //Get the smallest length loop of intersections
            foreach (List<IntersectionInfo> loop in allClosedLoops)
            {
                // One loop mixing non-tangent edges makes the whole choice fail with null rather
                // than skipping that loop.
                if (!ContainsOnlyEdgesFromTangentFaces(loop))
                {
                    return null;
                }

                double currentPathLength = IntersectionInfoUtils.GetTotalLenght(loop);
                XYZ firstPoint = loop[0].CurveTrf.GetEndPoint(0);
                XYZ lastPoint = loop[loop.Count - 1].CurveTrf.GetEndPoint(1);
                XYZ headPoint = GeomUtils.isSmallerThen(firstPoint, lastPoint) ? firstPoint : lastPoint;
                // The shortest loop wins; among loops of equal length the one whose head point
                // compares smaller wins, which keeps the choice the same from one run to the next.
                if (minimumLength > currentPathLength)
                {
                    minimumLength = currentPathLength;
                    headPointInMinimumLoop = headPoint;
                    allIntersectionFromMinimumLoop = loop;
                }

                // This runs also right after a new minimum is set, when headPoint equals
                // headPointInMinimumLoop, so it does not change the choice then.
                if (DoubleUtils.AreEqual(minimumLength, currentPathLength)
                    && GeomUtils.isSmallerThen(headPoint, headPointInMinimumLoop))
                {
                    minimumLength = currentPathLength;
                    headPointInMinimumLoop = headPoint;
                    allIntersectionFromMinimumLoop = loop;
                }
            }

            return allIntersectionFromMinimumLoop;
        }

        /// <summary>
        /// Loops through all the intersections and checks if the two faces that produced each of them are tangent
        /// (their normals are parallel at the start point of the curve). Returns true only if all of them are.
        /// </summary>
        /// <param name="partialIntersection">the intersections to check</param>
        private bool ContainsOnlyEdgesFromTangentFaces(List<IntersectionInfo> partialIntersection)
        {
            if (partialIntersection == null)
            {
                return false;
            }
            foreach (IntersectionInfo info in partialIntersection)
            {
                if (info == null)
                {
                    return false;
                }

                // Check if the faces are tangent and their normals are in the same direction
                XYZ firstNormal = null;
                XYZ secondNormal = null;

                IntersectionResult firstFaceIntersectionXYZ;
                // Only the start point of each curve is tested, so two faces that are tangent
                // there but turn apart further along still count as tangent.
                info.FirstFace.ProjectPointOnFace(info.CurveTrf.GetEndPoint(0), out firstFaceIntersectionXYZ, null);
                if (firstFaceIntersectionXYZ != null)
                {
                    firstNormal = info.FirstFace.ComputeNormal(firstFaceIntersectionXYZ.UVPoint, null);
                }
                if (firstNormal == null)
                {
                    return false;
                }

                IntersectionResult secondFaceIntersection;
                info.SecondFace.ProjectPointOnFace(info.CurveTrf.GetEndPoint(0), out secondFaceIntersection, null);
                if (secondFaceIntersection != null)
                {
                    secondNormal = info.SecondFace.ComputeNormal(secondFaceIntersection.UVPoint, null);
                }
                if (secondNormal == null)
                {
                    return false;
                }
                double dotProduct = firstNormal.DotProduct(secondNormal);

                // Faces count as tangent when their normals at the curve start are parallel in
                // either direction.
                if (!DoubleUtils.AreEqual(dotProduct, 1) && !DoubleUtils.AreEqual(dotProduct, -1))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// This method computes the center of a bounding box. The values are obtained from the input curves, at the start, middle and end
        /// of each curve.
        /// </summary>
        public XYZ getMiddleOfBoundingBox(IList<Curve> curves)
        {
            BoundingBox boxBound = new BoundingBox();
            foreach (Curve crv in curves)
            {
                boxBound.AddPoint(crv.Evaluate(0, true));
                boxBound.AddPoint(crv.Evaluate(0.5, true));
                boxBound.AddPoint(crv.Evaluate(1, true));
            }

            return boxBound.Min + (boxBound.Max - boxBound.Min) / 2;
        }

        /// <summary>
        /// This method computes the normal to the curve loop to be used when hooking the structural rebar.
        /// The result is the plane normal, turned to the side given by the normal of the first face
        /// and the tangent of the first curve.
        /// @param orderedSegments The loop of curves
        /// @param planeNormal The normal of the loop of curves
        /// </summary>
        public XYZ GetHookNormal(IList<IntersectionInfo> orderedSegments, XYZ planeNormal)
        {
            XYZ hookNormal = new XYZ();
            if (orderedSegments == null || orderedSegments.Count <= 0)
            {
                throw new InvalidOperationException("Invalid method arguments");
            }

            XYZ firstPoint = orderedSegments[0].CurveTrf.GetEndPoint(0);
            Transform firstFaceIntersectionTransform = orderedSegments[0].CurveTrf.ComputeDerivatives(0, true);
            XYZ firstCurveTangent = firstFaceIntersectionTransform.BasisX;

            // Projecting a point onto a face will snap it to that face so we want that face's normal
            XYZ firstFaceNormal = null;
            orderedSegments[0].FirstFace.ProjectPointOnSurface(firstPoint, out firstFaceNormal);
            // The alternate face is a fallback for points that do not project onto the first face;
            // if neither gives a normal the bar cannot be hooked and an exception is thrown.
            if (firstFaceNormal == null)
            {
                if (orderedSegments[0].AlternateFace == null)
                {
                    throw new InvalidOperationException("No face normal");
                }
                orderedSegments[0].AlternateFace.ProjectPointOnSurface(firstPoint, out firstFaceNormal);
                if (firstFaceNormal == null)
                {
                    throw new InvalidOperationException("No altface normal");
                }
            }

            // The cross product of the face normal and the first tangent gives the side of the
            // bar; only its sign against the plane normal is used, so the result is always the
            // plane normal or its negation.
            hookNormal = firstFaceNormal.CrossProduct(firstCurveTangent);
            hookNormal = (hookNormal * -1).Normalize();

            double dotProduct = hookNormal.DotProduct(planeNormal);
            if (dotProduct > 0)
            {
                hookNormal = planeNormal;
            }
            else
            {
                hookNormal = -planeNormal;
            }
            return hookNormal;
        }

        /// <summary>
        /// Take the BarData a determines the index in the list of curves that is closest to a point.
        /// Use this point to determine which element will be first in a chain of curves.
        /// If no prev point is set (using home plane for computation) then the first element is considered
        /// to be the one closest to the BarData's plane.Origin
        /// </summary>
        public int GetClosestBarToPoint(BarData bardata, XYZ prevPoint = null)
        {
            double minDistance = double.MaxValue;
            int targetIdx = -1;
            // With no point given, the segment whose start is nearest the plane origin becomes the
            // first one; -1 is returned only when there are no segments.
            XYZ target = prevPoint == null ? bardata.planeOrigin : prevPoint;
            for (int i = 0; i < bardata.barSegments.Count; i++)
            {
                XYZ curvePoint = bardata.barSegments[i].CurveTrf.GetEndPoint(0);
                double dist = curvePoint.DistanceTo(target);
                if (DoubleUtils.IsLessThan(dist, minDistance))
                {
                    targetIdx = i;
                    minDistance = dist;
                }
            }
            return targetIdx;
        }

        /// <summary>
        /// Takes the input curves for the BarData and orders them either in the direction of a given distribution path,
        /// or based on the alignment between the stirrups and the rebar going through their midpoint.
        /// </summary>
        /// <returns>An array of IntersectionInfo objects, representing the input BarData's set of curves</returns>
        public IList<IntersectionInfo> GetOrderedSegments(ref BarData bardata, BarData prevBar, BarData prevStirrup, ref IList<BarData> allBarData, IList<Curve> distribPath)
        {
            if (bardata.barSegments.Count <= 0)
            {
                throw new InvalidOperationException("Empty segment list");
            }

            IList<IntersectionInfo> orderedBarSegments = new List<IntersectionInfo>();
            bool bIsClosedCurve = bardata.barSegments[0].CurveTrf.GetEndPoint(0).IsAlmostEqualTo(bardata.barSegments[bardata.barSegments.Count -1].CurveTrf.GetEndPoint(1));

            if (bIsClosedCurve)
            {
                XYZ insertionPoint = null;
                if (distribPath != null)
                {
                    Plane crtPlane = Plane.CreateByNormalAndOrigin(bardata.planeNormal, bardata.planeOrigin);
                    List<XYZ> tempPoints = new List<XYZ>();
                    foreach (Curve crv in distribPath)
                    {
                        List<XYZ> ints = FreeFormCurveUtils.IntersectWithCurve(crtPlane, crv, DoubleUtils.GetTolerance());
                        if (ints != null)
                        {
                            tempPoints.AddRange(ints);
                        }
                    }

                    if (tempPoints.Count > 0)
                    {
                        XYZ nn = bardata.planeOrigin;
                        insertionPoint = tempPoints.OrderBy(xx => xx.DistanceTo(nn)).First();
                    }
                }
                ArrangeSegmentsCloserToPoint(ref bardata, insertionPoint);
                // When a stirrup follows open bars and no stirrup has been seen yet, the earlier
                // open bars are re-aligned to this first stirrup.
                if (prevBar.barSegments != null && prevStirrup.barSegments == null)
                {
                    ReorderPreviousBars(ref allBarData, bardata);
                }
            }
            else
            if (prevBar.barSegments == null)
            {
                XYZ firstPoint = bardata.barSegments[0].CurveTrf.GetEndPoint(0);
                XYZ lastPoint = bardata.barSegments[bardata.barSegments.Count - 1].CurveTrf.GetEndPoint(1);
                // If the end is not farther from the origin of the set then invert the order
                if (DoubleUtils.IsLessOrAlmostEqual(lastPoint.DistanceTo(bardata.planeOrigin), firstPoint.DistanceTo(bardata.planeOrigin)))
                {
                    bardata.barSegments = IntersectionInfoUtils.GetReversedCurves(bardata.barSegments);
                }
            }
            else
            {
                // Later open bars follow the direction of the previous bar so that all bars of the
                // set run the same way.
                BarGeomUtil.AlignBars(prevBar.barSegments, ref bardata.barSegments);
            }

            // order the new elements
            foreach (IntersectionInfo ic in bardata.barSegments)
            {
                orderedBarSegments.Add(ic);
            }

            if (orderedBarSegments.Count == 0)
            {
                throw new InvalidOperationException("Empty segment list");
            }
            return orderedBarSegments;
        }

        /// <summary>
        /// For every geometry transform the host faces compute an offset, so that the neighbouring bars
        /// don't intersect that host. Then proceed by creating a curve loop which contains all the regenerated Curve Transforms
        /// </summary>
        /// <returns>the new CurveLoop object, adjusted for rebar spacing and covers</returns>
        public CurveLoop GetOffsetCurves(IList<IntersectionInfo> curveInfos, XYZ offsetNorm)
        {
            try
            {
                CurveLoop newBarGeometry = new CurveLoop();
                IList<double> OffsetCache = new List<double>();

                foreach (IntersectionInfo info in curveInfos)
                {
                    newBarGeometry.Append(info.CurveTrf);
                    OffsetCache.Add(info.FirstFace.Offset);
                }

                // When offsetting is disabled the curves are returned unmoved, though the face
                // offsets were still read above.
                if (!DebugModes.isOffsetEnabled())
                {
                    return newBarGeometry;
                }

                double toleranceBetweenFaces = DebugModes.GetToleranceBetweenTangentFaces();

                List<Tuple<int, int>> ListOfTangetCurvesIndex = new List<Tuple<int, int>>();
                int countTangentCurves = 0;

                // This pass finds runs of consecutive curves that meet tangentially; each run is
                // stored as a start index and an end index one past its last curve.
                for (int i = 0; i < curveInfos.Count - 1; i++)
                {
                    Curve firstCurve = curveInfos[i].CurveTrf;
                    Curve secondCurve = curveInfos[i + 1].CurveTrf;
                    XYZ firstCurveEnd = firstCurve.ComputeDerivatives(1, true).BasisX.Normalize();
                    XYZ secondCurveStart = secondCurve.ComputeDerivatives(0, true).BasisX.Normalize();
                    double angle = firstCurveEnd.AngleOnPlaneTo(secondCurveStart, offsetNorm);

                    if (DoubleUtils.AreEqual(angle, 0, toleranceBetweenFaces) || DoubleUtils.AreEqual(angle, Math.PI, toleranceBetweenFaces) || DoubleUtils.AreEqual(angle, Math.PI * 2, toleranceBetweenFaces))
                    {
                        countTangentCurves++;
                    }
                    else
                    {
                        if (countTangentCurves > 0)
                        {
                            // A run that ends at gap i covers curves from i - countTangentCurves
                            // to i inclusive, so the exclusive end is i + 1.
                            ListOfTangetCurvesIndex.Add(new Tuple<int, int>(i - countTangentCurves, i + 1));
                        }
                        countTangentCurves = 0;
                    }
                }
                if (countTangentCurves > 0)
                {
                    // A run still open after the loop reaches the last curve, so it ends at the
                    // curve count.
                    ListOfTangetCurvesIndex.Add(new Tuple<int, int>(curveInfos.Count - 1 - countTangentCurves, curveInfos.Count));
                }

                foreach (Tuple<int, int> TangetCurvesIndex in ListOfTangetCurvesIndex)
                {
                    double maxValue = 0;
                    for (int curveIndex = TangetCurvesIndex.Item1; curveIndex < TangetCurvesIndex.Item2; curveIndex++)
                    {
                        // Curves in one tangent run all take the offset of largest magnitude, sign
                        // kept, so the offset curves stay joined; with offsets 0.1 and -0.3 both
                        // become -0.3.
                        if (Math.Abs(OffsetCache[curveIndex]) > Math.Abs(maxValue))
                        {
                            maxValue = OffsetCache[curveIndex];
                        }
                    }
                    for (int curveIndex = TangetCurvesIndex.Item1; curveIndex < TangetCurvesIndex.Item2; curveIndex++)
                    {
                        OffsetCache[curveIndex] = maxValue;
                    }
                }

                // A failure in CreateViaOffset is caught below and turned into null, which the
                // caller reports as an offset failure.
                return CurveLoop.CreateViaOffset(newBarGeometry, OffsetCache, offsetNorm);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// After offseting the bars, sometimes when the faces are inclined in respect to the normal of the curves,
        /// there will be a missmatch, and connected curves will instead be unconnected. We try this extra method
        /// in order to snap the unconnected curves together so that they no longer leave a gap between them
        /// </summary>
        private CurveLoop correctUnconnectedCurves(CurveLoop OriginalLoop)
        {
            try
            {
                var CurveList = OriginalLoop.ToList<Curve>();
                IList<Curve> FixedCurveLoop = new List<Curve>();
                FixedCurveLoop.Add(CurveList[0]);
                for (int i = 1; i < CurveList.Count; i++)
                {
                    XYZ PrePivot = CurveList[i].GetEndPoint(0);
                    XYZ PostPivot = CurveList[i - 1].GetEndPoint(1);
                    if (PrePivot.IsAlmostEqualTo(PostPivot) == false)
                    {
                        // A gap after offsetting is closed by redrawing a line to meet the other
                        // curve: the second curve is preferred; if it is not a line the first one
                        // is stretched; if neither is a line the gap stays.
                        var SecondCurve = CurveList[i] as Line;
                        if (SecondCurve != null)
                        {
                            var extendSecondCurve = Line.CreateBound(PostPivot, SecondCurve.GetEndPoint(1));
                            FixedCurveLoop.Add(extendSecondCurve);
                        }
                        else
                        {
                            var FirstCurve = CurveList[i - 1] as Line;
                            if (FirstCurve != null)
                            {
                                var extendFirstCurve = Line.CreateBound(FixedCurveLoop[FixedCurveLoop.Count - 1].GetEndPoint(0), PrePivot);
                                FixedCurveLoop.RemoveAt(FixedCurveLoop.Count - 1);
                                FixedCurveLoop.Add(extendFirstCurve);
                                FixedCurveLoop.Add(CurveList[i]);
                            }
                            else
                            {
                                FixedCurveLoop.Add(CurveList[i]);
                            }
                        }
                    }
                    else
                    {
                        FixedCurveLoop.Add(CurveList[i]);
                    }
                }

                // Any failure to rebuild the loop, including a gap left by two non-line curves,
                // falls back to a copy of the original loop.
                return CurveLoop.Create(FixedCurveLoop);
            }
            catch { }
            return CurveLoop.CreateViaCopy(OriginalLoop);
        }


        /// <summary>
        /// Create a path through which the stirrup normal can be calculated using the set orientation to path option
        /// in the <see cref="AlignedFreeFormSetOrientationOptions"/> enumeration
        /// @param planeNormal the normal of the face from the orientation constraint
        /// @param distribPath the curves that represent the current distribution path for the stirrup
        /// @param straightDistribPath the return object that will contain one or more line objects that need to be
        /// added in addition to the regular distribution paths
        /// @param errMessage a output string value that displays an acurate meassage about the issue, if none was found
        /// then an empty string is provided
        /// </summary>
        private bool CreateStraightPath(XYZ planeNormal, IList<Curve> distribPath, ref IList<Curve> straightDistribPath, out string errMessage)
        {
            errMessage = "";
            try
            {
                Curve linkCurve = null;
                // The start of the path is projected onto a plane through the path end with the
                // orientation normal; the line from the start to that projection gives the
                // straight direction the stirrups follow.
                Plane checkPlane = Plane.CreateByNormalAndOrigin(planeNormal, distribPath[distribPath.Count - 1].GetEndPoint(1));
                UV extremeProj;
                double distance;
                XYZ pathStart = distribPath[0].GetEndPoint(0);
                checkPlane.Project(pathStart, out extremeProj, out distance);
                XYZ stretchedPoint = checkPlane.XVec * extremeProj.U + checkPlane.YVec * extremeProj.V + checkPlane.Origin;
                // this will trigger when the path is too short
                if (CheckPathLength(pathStart.DistanceTo(stretchedPoint)) == false)
                {
                    errMessage = Properties.Resources.string_bar_planes_too_close;
                    return false;
                }
                
                linkCurve = Line.CreateBound(pathStart, stretchedPoint);
                if (linkCurve == null)
                    return false;
                straightDistribPath.Add(linkCurve);

                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Private method that checks if the length is not below the minimum path length
        /// </summary>
        private bool CheckPathLength(double length)
        {
            // The minimum length is forty times the value returned for five millimetres; a shorter
            // straight path gives planes too close together.
            double minimumTolerance = DoubleUtils.GetFiveMillimetersTolerance() * 40;
            if (length < minimumTolerance)
                return false;
            return true;
        }

       /// <summary>
       /// When we have a CurveLoop selection, we try to process the distribution path (which must provide a cutting plane)
       /// and find the right intersection loop. If we can't find one, it means that this specific line does not have
       /// a geometry and will be emppty.
       /// </summary>
        private void ComputeBarGeometry(ref BarData barData, List<List<IntersectionInfo>> barGeometries, IList<Curve> distribPath,
            IList<Curve> straightDistribPath, Plane cuttingPlane)
        {
            if (barGeometries.Count > 1)
            {
                // This line should never be empty as the distribution path is a constraint that must be selected as well.
                // If the line is empty, then the distribution path plane is not valid and we should throw a fit
                XYZ distribPoint = ComputePathPointForPlane(cuttingPlane, distribPath, straightDistribPath);
                int indx = -1;
                List<IntersectionInfo> mainIntersection = getIntersectionCloserToPath(barGeometries, distribPoint, out indx);
                if (mainIntersection == null)
                {
                    throw new InvalidOperationException("Unable to compute bar geometry");
                }
                barData.barSegments = mainIntersection;
            }
            else
            {
                barData.barSegments = barGeometries[0];
            }
        }

        /// <summary>
        /// Creates a point that we use to search for distribution path intersections. By doing so, we know that for
        /// a standard line (which does not imply the use of stitchCurves) we will return the right intersection
        /// </summary>
        /// <returns> The intersection point obtained with the path and the cutting plane (or their aggregated values), or 
        /// the cutting plane origin if no intersection exists</returns>
        private XYZ ComputePathPointForPlane(Plane cuttingPlane, IList<Curve> distribPath, IList<Curve> straightDistribPath)
        {
            if (straightDistribPath.Count == 0)
            {
                return cuttingPlane.Origin;
            }
            IList<XYZ> intNormal = new List<XYZ>();
            foreach (Curve crv in distribPath)
            {
                // Only the first path curve that the plane crosses is used; crossings on later
                // curves are not considered.
                intNormal = FreeFormCurveUtils.IntersectWithCurve(cuttingPlane, crv, DoubleUtils.GetTolerance());
                if (intNormal != null)
                    break;
            }

            XYZ distribPoint = null;
            if (intNormal == null)
            {
                distribPoint = cuttingPlane.Origin;
            }
            else if (intNormal.Count == 1)
            {
                distribPoint = intNormal[0];
            }
            else
            {
                double minDist = double.MaxValue;
                foreach (XYZ pnt in intNormal)
                {
                    if (DoubleUtils.IsLessThan(cuttingPlane.Origin.DistanceTo(pnt), minDist))
                    {
                        minDist = cuttingPlane.Origin.DistanceTo(pnt);
                        distribPoint = pnt;
                    }
                }
            }
            return distribPoint;
        }

        /// <summary>
        /// In this method we try to compute a closed loop for the bar. Using the distribution path as navigation 
        /// in finding the correct loop is the first step. In case multiple loops are found, we use the stitchMultipleLoops
        /// function in an attempt to generate a good first bar. If the bar fails, we return false. 
        /// If we only have one closed intersection, and that one also fails with stitchSingleCurve, we use
        /// the approximated loop as it is
        /// </summary>
        /// <returns> true if the stirrup geometry has been set, false if no usable intersection loop was found</returns>
        private bool StitchCurvesAsStirrup(RebarCurvesData data, ref BarData barData, List<List<IntersectionInfo>> barGeometries,
            IList<Curve> distribPath, IList<Curve> straightDistribPath, Plane cuttingPlane, List<Curve> untrimmedPath)
        {
            try
            {
                if (barGeometries.Count > 1)
                {
                    // This line should never be empty as the distribution path is a constraint that must be selected as well.
                    // If the line is empty, then the distribution path plane is not valid and we should throw a fit
                    XYZ distribPoint = ComputePathPointForPlane(cuttingPlane, distribPath, straightDistribPath);
                    int indx = -1;
                    List<IntersectionInfo> newGeometry = getIntersectionCloserToPath(barGeometries, distribPoint, out indx);
                    if (newGeometry == null)
                    {
                        return false;
                    }

                    // you just got lucky mate
                    if (BarGeomUtil.isClosedLoop(newGeometry))
                    {
                        barData.barSegments = BarGeomUtil.GetAproximatedCurves(data, newGeometry);
                        return true;
                    }

                    // handle convoluted paths
                    List<int> all;
                    int idx;
                    bool bMultiple = BarGeomUtil.MultiplePathIntersections(cuttingPlane, untrimmedPath, barGeometries, indx, 
                        out all, out idx);

                    if (bMultiple)
                    {
                        List<List<IntersectionInfo>> selectedGeometries = new List<List<IntersectionInfo>>();
                        foreach (int i in all)
                        {
                            selectedGeometries.Add(barGeometries[i]);
                        }

                        if (selectedGeometries.Count > 1)
                        {
                            return BarGeomUtil.StitchMultipleLoops(data, ref barData, selectedGeometries, idx);
                        }
                    }

                    // When MultiplePathIntersections found nothing, all loops are stitched around
                    // the closest one; if that fails the closest loop alone is tried below.
                    if (!bMultiple && BarGeomUtil.StitchMultipleLoops(data, ref barData, barGeometries, indx))
                    {
                        return true;
                    }

                    List<IntersectionInfo> singleLoop = BarGeomUtil.GetAproximatedCurves(data, barGeometries[indx]);
                    if (singleLoop == null)
                    {
                        return false;
                    }

                    if (BarGeomUtil.StitchSingleLoop(data, ref barData, singleLoop))
                    {
                        return true;
                    }

                    // If stitching fails, the approximated loop is kept as it is, so the bar is
                    // still produced.
                    barData.barSegments = singleLoop;
                    return true;
                }
                else
                {
                    List<IntersectionInfo> singleLoop = BarGeomUtil.GetAproximatedCurves(data, barGeometries[0]);
                    if (singleLoop == null)
                    {
                        return false;
                    }

                    if (BarGeomUtil.StitchSingleLoop(data, ref barData, singleLoop))
                    {
                        return true;
                    }

                    barData.barSegments = singleLoop;
                    return true;
                }
            }
            catch { }
            // Any exception here also returns true, so the caller continues with whatever
            // barSegments holds, possibly null.
            return true;
        }

        /// <summary>
        /// This method creates a bezier approximation for the input bar. It is used to create
        /// intermediary stirrups, but keeping the integrity of the ends for constraints and design
        /// options. When the tolerance checks fail, parts of the bar are stitched together from the new new sequence of beziers, as well as from
        /// the old sequence of edges. It is assumed that in this case at least one error must exist. This method will only 
        /// succeed when a Create has been set for the input bar.
        /// </summary>
        private void ApproximateSegments(RebarCurvesData data, ref IList<IntersectionInfo> orderedSegments)
        {
            IList<IntersectionInfo> newIntersectionInfos = new List<IntersectionInfo>();

            IList<Curve> temp = new List<Curve>();
            foreach (IntersectionInfo info in orderedSegments)
            {
                temp.Add(info.CurveTrf);
                // Each curve goes through AddBarGeometry on its own, and every curve that comes
                // back keeps the faces of the input segment; the added geometry is cleared each
                // time so nothing is left behind.
                if (data.AddBarGeometry(temp) != RebarFreeFormValidationResult.Success)
                {
                    throw new InvalidOperationException("Unable to approximate the given curves");
                }
                temp = data.GetAddedBarGeometry(0);
                data.ClearAllAddedBarGeometry();
                foreach (Curve c in temp)
                {
                    IntersectionInfo ic = new IntersectionInfo(info);
                    ic.CurveTrf = c;
                    newIntersectionInfos.Add(ic);

                }
                temp.Clear();
            }

            orderedSegments.Clear();
            foreach (IntersectionInfo ii in newIntersectionInfos)
            {
                orderedSegments.Add(ii);
            }
        }

        /// <summary>
        /// Apply the generated geometry to the curve data, and return a false or true message based on the result.
        /// If the result is failed (and postMessage was set) then this will also modify the data's error message
        /// and return false at the end in order to reject the generated data.
        /// </summary>
        /// <returns>true of the data has been approved, or false if the data has been rejected/warning message for the user</returns>
        private bool ApplyBarGeometriesAndHookNormals(RebarCurvesData data, IList<BarData> allBarData)
        {
            for (int i = 0; i < allBarData.Count; i++)
            {
                RebarFreeFormValidationResult ret = data.AddBarGeometry(allBarData[i].orderedLoop);
                if (ret != RebarFreeFormValidationResult.Success)
                {
                    return postMessageAndReturnFalse(data, "");
                }

                data.GetRebarUpdateCurvesData().SetTerminationPlaneNormalForBarIdx(0, i, allBarData[i].hookNormal);
                data.GetRebarUpdateCurvesData().SetTerminationPlaneNormalForBarIdx(1, i, allBarData[i].hookNormal);
            }
            return true;
        }

        /// <summary>
        /// For closed curves, rearrange the orderered set of curves so that they all start
        /// at a point on the given distribution path, that is also the closest to the middle
        /// of the path itself if this is supplied, or the BarData planeOrigin.In the background
        /// the list of curves is rearranged if a distribution path is given, and the first curve CrtTrf is modified
        /// so that the middle of that first curve is positioned at the closest distance to the path.
        /// For any new bar, the same order as for the first generated closed curve applies.
        /// </summary>
        private void ArrangeSegmentsCloserToPoint(ref BarData bardata, XYZ prevPnt)
        {
            IList<IntersectionInfo> temp = new List<IntersectionInfo>();
            int targetIndex = GetClosestBarToPoint(bardata, prevPnt);

            for (int i = 0; i < bardata.barSegments.Count; i++)
            {
                // Rotating by the modulo keeps the loop order and only moves its starting segment;
                // with 4 segments and target 2 the order becomes 2, 3, 0, 1.
                int newIndex = (targetIndex + i) % (bardata.barSegments.Count);
                temp.Add(bardata.barSegments[newIndex]);
            }

            bardata.barSegments.Clear();
            bardata.barSegments.AddRange(temp);
        }

        /// <summary>
        /// In the case where a list of closed curves has been generated, for any new bar
        /// back up the previous bar's curves and arrange them so that they have the same
        /// orientation as the newly generated bar.
        /// </summary>
        private void ReorderPreviousBars(ref IList<BarData> prevBars, BarData stirrup)
        {
            for (int i = 0; i < prevBars.Count; i++)
            {
                BarData temp = prevBars[i];
                bool flip = BarGeomUtil.AlignBars(stirrup.barSegments, ref temp.barSegments);
                if (flip)
                {
                    temp.orderedLoop.Flip();
                    temp.hookNormal *= -1;
                }
                prevBars[i] = temp;
            }
        }

        /// <summary>
        /// This method takes care of rotating the ordered set of curves during regeneration. Upon first
        /// regeneration, the space key counter should return 0, that is no rotation must be performed.
        /// Subsequent method invokations will cycle the counter modulo the number of stirrup corners, and during
        /// that time the orderedLoop member of the BarData structure will be rotated.
        /// </summary>
        private void ProcessSpaceKeyCounter(RebarCurvesData data, IList<BarData> allBarData, int maxStirrupCorners)
        {
            // this must be ignored in the case that no loop has been found
            if (maxStirrupCorners == 0)
            {
                return;
            }

            for (int i = 0; i < allBarData.Count; i++)
            {
                BarData temp = allBarData[i];
                // we rotate only the stirrup curves. Regular bars have already taken the same counter into account
                if (temp.barSegments[0].CurveTrf.GetEndPoint(0).IsAlmostEqualTo(temp.barSegments[temp.barSegments.Count - 1].CurveTrf.GetEndPoint(1)))
                {
                    // The counter is reduced modulo the largest corner count over all stirrups and
                    // stored back, so repeated Space presses wrap round; with 4 corners a count of
                    // 5 becomes 1.
                    int newCounter = data.GetRebarUpdateCurvesData().GetCycleCounter() % maxStirrupCorners;
                    data.GetRebarUpdateCurvesData().SetCycleCounter(newCounter);
                    if (newCounter > 0)
                    {
                        IList<Curve> temporar = temp.orderedLoop.ToList();
                        int crvLoopLength = temporar.Count;
                        // A stirrup with fewer curves than the largest one wraps again on its own
                        // length.
                        int cycleLength = newCounter % crvLoopLength;
                        if (cycleLength > 0)
                        {
                            IList<Curve> newList = new List<Curve>();

                            for (int j = cycleLength; j < crvLoopLength; j++)
                                newList.Add(temporar[j]);

                            for (int j = 0; j < cycleLength; j++)
                                newList.Add(temporar[j]);

                            Plane PRE_plane = temp.orderedLoop.GetPlane();
                            temp.orderedLoop = CurveLoop.Create(newList);
                            Plane POST_plane = temp.orderedLoop.GetPlane();
                            // If rotating the start flips the plane the loop reports, the loop and
                            // the hook normal are both turned back so the stirrups keep one
                            // facing.
                            if (PRE_plane != null && POST_plane != null)
                            {
                                double RULING = PRE_plane.Normal.DotProduct(POST_plane.Normal);
                                if (MathComparisonUtils.IsAlmostEqual(RULING, -1))
                                {
                                    temp.hookNormal = temp.hookNormal * -1;
                                    temp.orderedLoop.Flip();
                                }
                            }
                            allBarData[i] = temp;
                        }
                    }
                }
            }
        }
    }
}
