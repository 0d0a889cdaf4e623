using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using ExternalServices = Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.DB.Structure;

using FreeFormRebar.Properties;

namespace FreeFormRebar
{
    /// <summary>
    /// Revit rebar update server that builds free-form bar curves from host/start/end surface
    /// constraints, and places their handles and hooks.
    /// </summary>
    class LongitudinalReinfServer : IRebarUpdateServer
    {
        /// <summary>
        /// Custom handle tags for the bar's start and end points; they must not collide with the
        /// surface handle tags.
        /// </summary>
        public const int StartHandle = 3;
        public const int EndHandle = 4;

        private Guid ServerGUID2018 = new Guid("26046CB6-7954-47A3-AB4F-EE3A7E35A2EC");

        private Guid ServerGUID2019 = new Guid("88E37C6B-3AD6-4DE3-A610-FCADCBB3021C");

        /// <summary>
        /// Keeps the previous first bar between updates so that new geometry keeps its direction
        /// and mirroring is detected.
        /// </summary>
        private IList<IList<Curve>> OldBar;

        ThreadUtils.ThreadedBehavior isolineThreadedBehavior;
        ThreadUtils.ThreadedBehavior morphedBarsComputationBehavior;

        public LongitudinalReinfServer()
        {
            if (DebugModes.MultithreadedMorphedServer())
            {
                isolineThreadedBehavior = new ThreadUtils.MultiThreadIsolineBehavior();
                morphedBarsComputationBehavior = new ThreadUtils.MultiThreadedMorphedBarsComputationBehavior();
            }
            else
            {
                isolineThreadedBehavior = new ThreadUtils.SingleThreadIsolineBehavior();
                morphedBarsComputationBehavior = new ThreadUtils.SingleThreadedMorphedBarsComputationBehavior();
            }
        }

        public bool GenerateCurves(RebarCurvesData data)
        {
            try
            {
                // If the update it's caused by the verification cycle, we don't need to do anything
                 if (data.GetRebarUpdateCurvesData().CycleCounterChanged)
                    return true;

                 // Reinforcing Rebars, like other elements, are updated during the verification cycle
                 // If only the workshop instructions have changed, we don't need to recompute the shape
                 // It doesn't cause performance issue to keep this on top of the if queue
                 if (ConstraintsUtils.areOnlyWorkshopInstructionsChanged(data.GetRebarUpdateCurvesData()))
                     return true;

                // Get value of the revit tolerance for short curves
                 DoubleUtils.SetShortCurveLenghtTollerance(data.GetRebarUpdateCurvesData().GetDocument().Application.ShortCurveTolerance);

                // The intersection cache is reset on every regeneration so that results from
                // earlier geometry are not reused.
                SolidIntersections.InitSolidIntersectionCache();

                // We should preprocess the custom constraints to determine the faces
                // Since the FreeForm Rebar will support at maximum three surfaces, we use three
                // ComposedFace objects
                // HostFace and StartFace are mandatory
                // EndFace is needed only for rebar sets

                ComposedFace HostFace, StartFace, EndFace;
                if (!PreprocessConstraints(data, out HostFace, out StartFace, out EndFace))
                    return false;

                var layoutRule = data.GetRebarUpdateCurvesData().GetLayoutRule();

                switch (layoutRule)
                {
                    case RebarLayoutRule.Single:
                        // If we have a single rebar, we don't need the end face, if any
                        return ProcessSingleRebar(data, HostFace, StartFace);
                    case RebarLayoutRule.FixedNumber:
                    case RebarLayoutRule.NumberWithSpacing:
                    case RebarLayoutRule.MaximumSpacing:
                    case RebarLayoutRule.MinimumClearSpacing:
                        // For all the fixed number rebar option, the endface should be available
                        return ProcessFixedNumberRebars(data, HostFace, StartFace, EndFace, layoutRule);
                }

                // Layout rules that are not handled produce no geometry and report failure.
                return false;
            }
            catch
            {
                // This shouldn't happen if our code is robust enough
                return false;
            }
        }

        public bool GetCustomHandles(RebarHandlesData data)
        {
            // HostSurface : associated to the host of the FreeForm Rebar
            data.AddCustomHandle((int)SurfaceDistributionRebarHandles.HostSurface);
            // StartSurface : associated to the surface defining the initial of the FreeForm Rebar set
            data.AddCustomHandle((int)SurfaceDistributionRebarHandles.StartSurface);
            // EndSurface : associated to the surface defining the final of the FreeForm Rebar set
            data.AddCustomHandle((int)SurfaceDistributionRebarHandles.EndSurface);

            data.SetStartHandle(StartHandle);
            data.SetEndHandle(EndHandle);

            return true;
        }      

        public string GetDescription()
        {
            return Resources.string_external_server_description;
        }

        public bool GetCustomHandleName(RebarHandleNameData handleNameData)
        {

            switch (handleNameData.GetCustomHandleTag())
            {
                case (int)SurfaceDistributionRebarHandles.HostSurface:
                    handleNameData.SetCustomHandleName(Resources.string_host_surface);
                        break;
                case (int)SurfaceDistributionRebarHandles.StartSurface:
                    handleNameData.SetCustomHandleName(Resources.string_start_surface);
                    break;
                case (int)SurfaceDistributionRebarHandles.EndSurface:
                    handleNameData.SetCustomHandleName(Resources.string_end_surface);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Every handle position comes from the same set of bar geometry; any exception returns
        /// false, because exceptions must not escape here.
        /// </summary>
        public bool GetHandlesPosition(RebarHandlePositionData data)
        {
            try
            {
                int numBars = data.GetNumberOfBars();
                RebarHandlePositioner handlePositioner = new RebarHandlePositioner();
                for (int i = 0; i < numBars; i++)
                    handlePositioner.AddRebar(data.GetBarGeometry(i));

                data.SetPosition((int)SurfaceDistributionRebarHandles.HostSurface, handlePositioner.ReinforcedHandle);
                data.SetPosition((int)SurfaceDistributionRebarHandles.StartSurface, handlePositioner.AlignedHandleStart);
                data.SetPosition((int)SurfaceDistributionRebarHandles.EndSurface, handlePositioner.AlignedHandleEnd);
                data.SetPosition(StartHandle, handlePositioner.StartHandle);
                data.SetPosition(EndHandle, handlePositioner.EndHandle);
            }
            // In order to make sure that no exception leaks, because exception are not supported here. We should return false instead
            catch
            {
                return false;
            }
            return true;
        }

        public string GetName()
        {
            return Resources.string_external_server_name;
        }

        public Guid GetServerId()
        {
            return ServerGUID2019;
        }

        public ExternalServiceId GetServiceId()
        {
            return ExternalServices.BuiltInExternalServices.RebarUpdateService;
        }

        public string GetVendorId()
        {
            return "JALRANIX";
        }

        public bool TrimExtendCurves(RebarTrimExtendData Data)
        {
            try
            {
                // When trim/extend is disabled, the success result leaves the untrimmed curves and
                // hooks unchanged.
                if (!DebugModes.isTrimExtendEnabled())
                    return true;

                // If the update it's caused by the verification cycle, we don't need to do anything
                if (Data.GetRebarUpdateCurvesData().CycleCounterChanged)
                    return true;

                // Reinforcing Rebars, like other elements, are updated during the verification cycle
                // If only the workshop instructions have changed, we don't need to recompute the shape
                // It doesn't cause performance issue to keep this on top of the if queue
                if (ConstraintsUtils.areOnlyWorkshopInstructionsChanged(Data.GetRebarUpdateCurvesData()))
                    return true;

                RebarUpdateCurvesData curvesData = Data.GetRebarUpdateCurvesData();

                // Get value of the revit tolerance for short curves
                DoubleUtils.SetShortCurveLenghtTollerance(Data.GetRebarUpdateCurvesData().GetDocument().Application.ShortCurveTolerance);

                List<int> viableStartHostSurfaces = new List<int>() {(int)SurfaceDistributionRebarHandles.HostSurface};

                RebarCurveContainer barGeom = new RebarCurveContainer(Data);
                RebarConstraintFinder constraintsData = new RebarConstraintFinder(Data, barGeom, viableStartHostSurfaces, false);
                
                IList<Curve> prevBar = OldBar == null ? null : OldBar[0];
                // The direction is flipped before hooks are computed, so that the hook ends match
                // the final curve orientation.
                barGeom.FlipCurveDirectionForMirror(constraintsData, prevBar);

                // Initial hooks must be taken before trim/extend, since they use the untrimmed bar
                // ends to find the host face.
                LongitudinalHookGenerator hg = new LongitudinalHookGenerator(barGeom, constraintsData.HostFaces);

                // The hooks are recomputed only when trim/extend actually ran; otherwise the
                // initial hooks stand.
                if (TrimExtendUtils.ExecuteTrimExtend(barGeom, constraintsData))
                    hg.ComputeFinalHookNormals(barGeom, constraintsData.HostFaces);

                barGeom.SetBarHooks(Data.GetRebarUpdateCurvesData());

                return true;
            }
            catch (InvalidTrimExtendFaceException)
            {
                Data.GetRebarUpdateCurvesData().ErrorMessage = Resources.string_trim_extend_invalid_faces;
                return false;

            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Splits the constraint targets into host, start and end faces; each ComposedFace keeps
        /// the offset with the largest magnitude, sign included.
        /// </summary>
        bool PreprocessConstraints(RebarCurvesData data, out ComposedFace HostFace, out ComposedFace StartFace, out ComposedFace EndFace)
        {
            HostFace    = new ComposedFace();
            StartFace   = new ComposedFace();
            EndFace     = new ComposedFace();

            if (data == null)
                return false;

            RebarUpdateCurvesData Data = data.GetRebarUpdateCurvesData();

            IList<RebarConstraint> allConstraints = Data.GetCustomConstraints();
            if (allConstraints == null)
                return false;
            foreach (RebarConstraint constraint in allConstraints)
            {
                int numTargets = constraint.NumberOfTargets;
                SurfaceDistributionRebarHandles faceType = (SurfaceDistributionRebarHandles)constraint.GetCustomHandleTag();
                for (int i = 0; i < numTargets; i++)
                {
                    FreeFormFace freeFormFace = new FreeFormFace(constraint, i);
                    double offset;

                    // A single target without a readable offset fails the whole regeneration.
                    if (!ConstraintsUtils.getOffsetFromConstraintAtTarget(Data, constraint, i, out offset))
                        return false;

                    switch (faceType)
                    {
                        case SurfaceDistributionRebarHandles.HostSurface:
                            if (Math.Abs(offset) > Math.Abs(HostFace.Offset))
                                HostFace.Offset = offset;
                            HostFace.Faces.Add(freeFormFace);
                            break;
                        case SurfaceDistributionRebarHandles.StartSurface:
                            if (Math.Abs(offset) > Math.Abs(StartFace.Offset))
                                StartFace.Offset = offset;
                            StartFace.Faces.Add(freeFormFace);
                            break;
                        case SurfaceDistributionRebarHandles.EndSurface:
                            if (Math.Abs(offset) > Math.Abs(EndFace.Offset))
                                EndFace.Offset = offset;
                            EndFace.Faces.Add(freeFormFace);
                            break;
                    }
                }
            }

            if (!HostFace.ContainsValidFaces())
            {
                data.GetRebarUpdateCurvesData().ErrorMessage = Resources.string_no_host_faces_selected;
                return false;
            }

            if (!StartFace.ContainsValidFaces())
            {
                data.GetRebarUpdateCurvesData().ErrorMessage = Resources.string_no_start_faces_selected;
                return false;
            }

            // All host faces must belong to one element.
            if(HostFace.Faces.Select(x => x.Reference.ElementId).Distinct().Count() > 1)
            {
                data.GetRebarUpdateCurvesData().ErrorMessage = Resources.string_host_faces_from_diff_elems;
                return false;
            }

            return true;
        }

        bool ProcessFixedNumberRebars(RebarCurvesData data, ComposedFace HostFace, ComposedFace StartFace, ComposedFace EndFace, RebarLayoutRule layoutRule)
        {
            if (!EndFace.ContainsValidFaces())
            {
                data.GetRebarUpdateCurvesData().ErrorMessage = Resources.string_no_end_faces_selected;
                return false;
            }

            int barsNumberIn = data.GetRebarUpdateCurvesData().GetBarsNumber();

            // A fixed number of one bar is built exactly like a single rebar, and the end face is
            // then ignored.
            if (layoutRule == RebarLayoutRule.FixedNumber && barsNumberIn == 1)
                return ProcessSingleRebar(data, HostFace, StartFace);

            Document doc = data.GetRebarUpdateCurvesData().GetDocument();

            List<IntersectionInfo> startIntersections = ConstraintsUtils.GetOffsettedIntersectionBetweenFaces(data, HostFace, StartFace);

            if (startIntersections == null || startIntersections.Count == 0)
                return false;

            // Direction is fixed from the start intersections before the end side is computed, so
            // the first bar keeps its orientation across updates.
            BarGeomUtil.KeepDirectionForFirstBar(data, ref OldBar);

            List<IntersectionInfo> endIntersections = ConstraintsUtils.GetOffsettedIntersectionBetweenFaces(data, HostFace, EndFace);

            if (endIntersections == null || endIntersections.Count == 0)
                return false;

            RebarSetsUtils sets = new RebarSetsUtils(barsNumberIn, data, startIntersections, endIntersections, layoutRule, HostFace.Faces, HostFace.Offset);

            // Start and end curves are aligned before being used, whether directly or for
            // interpolation.
            sets.AllignStartEndRebars();

            // With exactly two fixed bars, the start and end curves are the whole set, so no
            // interpolation is needed.
            if (layoutRule == RebarLayoutRule.FixedNumber && barsNumberIn == 2)
            {
                // We check if we could add two PLines for 2 fixed rebar, in case, we are done
                if (data.AddBarGeometry(IntersectionInfoUtils.GetCurves(sets.StartRebarCurves)) != RebarFreeFormValidationResult.Success)
                    return false;

                if (data.AddBarGeometry(IntersectionInfoUtils.GetCurves(sets.EndRebarCurves)) != RebarFreeFormValidationResult.Success)
                    return false;

                return true;
            }

            // Interbars need the isolines first; they are then morphed between start and end to
            // build each bar.
            if (!sets.GenerateInterpolatingLines(isolineThreadedBehavior))
                return false;

            return sets.CreateBarGeometrySet(morphedBarsComputationBehavior);
        }

        /// <summary>
        /// Construct as single rebar between two faces
        /// </summary>
        bool ProcessSingleRebar(RebarCurvesData data, ComposedFace FirstFace, ComposedFace SecondFace)
        {
            // The single bar is the offset intersection of the host face with the start face.
            List<IntersectionInfo> intersections = ConstraintsUtils.GetOffsettedIntersectionBetweenFaces(data, FirstFace, SecondFace);

            if (intersections == null || intersections.Count == 0)
                return false;

            BarGeomUtil.KeepDirectionForFirstBar(data, ref OldBar);
            if (data.AddBarGeometry(IntersectionInfoUtils.GetCurves(intersections)) != RebarFreeFormValidationResult.Success)
                return false;

            return true;
        }
    }
}
