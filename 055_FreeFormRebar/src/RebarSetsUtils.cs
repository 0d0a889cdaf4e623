/*
 * Turns start and end rebar curves lying on a set of free-form faces into bar geometries stored in
 * a RebarCurvesData object, following a RebarLayoutRule and a bar count or spacing.
 * GenerateInterpolatingLines must run before CreateBarGeometrySet, because it fills the
 * helper-curve list that the count calculations and the resampling read; AllignStartEndRebars may
 * replace the end-curve list beforehand. Isolines are built by CreateIsoline, which walks step by
 * step across the faces from a start point to an end point. It switches faces at shared edges, or
 * by surface projection through WalkOnSurface. Counts, distribution paths, error messages and bar
 * geometries are all written back into the shared RebarCurvesData instance.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using FreeFormRebar.Properties;
using FreeFormRebar.ThreadUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace FreeFormRebar
{
  /// <summary>
  /// This class envelops all computational methods for 
  /// generating rebars based on different input data 
  /// represented by rBarCurves, the rebar distribution 
  /// rule and the number of bars.
  /// The rBarCurves are mapped on the reinforced faces 
  /// and their isolines are generated. 
  /// </summary>
  public class RebarSetsUtils
  {
    #region private filds
    /// <summary>
    /// The isolines of the reinforced faces.
    /// </summary>
    private List<FreeFormCurve>? helperCurves;
    /// <summary>
    /// The number of bars to be computed from the rebar distribution rule and the specific parameters.
    /// </summary>
    private int barNumber;
    /// <summary>
    /// The collected informations about the Rebars required for a Rebar Sets Generator.
    /// </summary>
    private RebarCurvesData data;
    /// <summary>
    /// The start rebar curves 
    /// </summary>
    private List<IntersectionInfo> startRebarCurves;
    /// <summary>
    /// The end rebar curves.
    /// </summary>
    private List<IntersectionInfo> endRebarCurves;
    /// <summary>
    /// The intended distribution rule.
    /// </summary>
    private RebarLayoutRule layoutRule;
    /// <summary>
    /// The bending radius of the rebars.
    /// </summary>
    private double bendingRadius;
    #endregion

    #region properties
    /// <summary>
    /// The offset of the reinforcement from the surface.
    /// </summary>
    public double ReinforcementOffset { get; private set; }

    /// <summary>
    /// The reinforced faces.
    /// </summary>
    public List<FreeFormFace> ReinforcedFaces { get; private set; }

    /// <summary>
    /// The start rebar curves.
    /// </summary>
    public List<IntersectionInfo> StartRebarCurves
    {
      get
      {
        // Returns the same list object the constructor received; no copy is made.
        return this.startRebarCurves;
      }
    }
    
    /// <summary>
    /// the end rebar curves.
    /// </summary>
    public List<IntersectionInfo> EndRebarCurves
    {
      get
      {
        // Returns the current field value, which AllignStartEndRebars may replace because the
        // field is passed by reference to BarGeomUtil.AlignBars.
        return this.endRebarCurves;
      }
    }
    #endregion

    /// <summary>
    /// The constructor 
    /// </summary>
    /// <param name="_barNumber">The initial rebar number parameter.</param>
    /// <param name="_data">The collected informations about the Rebars required for a Rebar Sets Generator.</param>
    /// <param name="_startRebarCurves">The start rebar curves.</param>
    /// <param name="_endRebarCurves">The end rebar curves.</param>
    /// <param name="_layoutRule">The intended distribution rule.</param>
    /// <param name="_rFaces">The reinforced faces.</param>
    /// <param name="_dfReinfOffset">The reinforcement offset.</param>
    public RebarSetsUtils(int _barNumber, RebarCurvesData _data,
      List<IntersectionInfo> _startRebarCurves, List<IntersectionInfo> _endRebarCurves,
      RebarLayoutRule _layoutRule, List<FreeFormFace> _rFaces, double _dfReinfOffset)
    {
      // The list arguments are stored as given, so changes made to them by the caller or by this
      // class are shared.
      barNumber = _barNumber;
      data = _data;
      startRebarCurves = _startRebarCurves;
      endRebarCurves = _endRebarCurves;
      layoutRule = _layoutRule;
      ReinforcedFaces = _rFaces;
      ReinforcementOffset = _dfReinfOffset;
      // The bending radius is read once here from the update-curves data and later handed to the
      // morphed-bar computation in addRebars.
      this.bendingRadius = data.GetRebarUpdateCurvesData().GetBendingRadius();
    }

    #region CreateBarGeometrySet
    /// <summary>
    /// Creates the bar geometry for the specified <see cref="RebarCurvesData"/> object 
    /// by configuring the bar number and distribution path based on the layout rule.
    /// The isolines are generated, transformed in control points at pre-established steps and added to the 
    /// geometry pool.
    /// </summary>
    public bool CreateBarGeometrySet(ThreadedBehavior morphedBarsComputationThreadedBehavior)
    {
      // When DebugModes.showRebars() returns false, no bars are computed. A message reports the
      // isoline count plus two, for the start and end curves, and then the start curves, each
      // helper curve and the end curves are added as raw geometry in that order. The results of
      // these AddBarGeometry calls are not checked.
      if (DebugModes.showRebars() == false)
      {
        MessageBox.Show((helperCurves!.Count + 2).ToString() + " isolines.");
        data.AddBarGeometry(IntersectionInfoUtils.GetCurves(this.startRebarCurves)); 
        foreach (var crv in helperCurves)
        {
          var result = data.AddBarGeometry(crv.GetCurves());
        }
        data.AddBarGeometry(IntersectionInfoUtils.GetCurves(this.endRebarCurves));
        return true;
      }
      // double.MinValue marks that no parameter step was computed. Only the NumberWithSpacing
      // branch replaces it, and the resampling loop below uses it to choose between the two
      // TransformControlPointsToSamplePoints overloads.
      double paramsStep = double.MinValue;
      switch (layoutRule)
      {
        case RebarLayoutRule.FixedNumber:
          {
            // A new curve is created from the first helper curve's control points and resampled to
            // barNumber points to serve as the distribution path; the helper curves themselves are
            // resampled in the loop below.
            FreeFormCurve? distributionCurve = FreeFormCurve.Create(helperCurves![0].ControlPoints);
            distributionCurve.TransformControlPointsToSamplePoints(barNumber);
            data.SetDistributionPath(new List<Curve>(1) { distributionCurve.GetCurve() });

            break;
          }
        case RebarLayoutRule.MaximumSpacing:
          {
            // Overwrites barNumber from the spacing and may set the distribution path.
            CalculateNumberOfRebarsRequiredForMaxSpacing();
            break;
          }
        case RebarLayoutRule.NumberWithSpacing:
          {
            // On failure an error message is already stored in the data. On success paramsStep
            // holds the step used by the resampling loop.
            if (!this.CalculateParamStepForNumberWithSpacing(out paramsStep))
            {
              return false;
            }
            
            break;
          }
        case RebarLayoutRule.MinimumClearSpacing:
          {
            CalculateNumberOfRebarsRequiredForMinSpacing();
            // With a single bar, only the start curves are stored as geometry, and the isolines
            // are neither resampled nor morphed.
            if (barNumber == 1)
            {
              if (data.AddBarGeometry(IntersectionInfoUtils.GetCurves(this.startRebarCurves)) != RebarFreeFormValidationResult.Success)
              {
                return false;
              }
              return true;
            }
            break;
          }
      }
      // This guard applies after every rule has set barNumber; it stores a resource error message
      // and adds nothing.
      if (barNumber > 1002)
      {
        data.GetRebarUpdateCurvesData().ErrorMessage = Resources.string_too_many_bars;
        return false;
      }
      // Each helper curve is resampled with the same barNumber, either evenly or with the fixed
      // parameter step from NumberWithSpacing.
      foreach (FreeFormCurve curve in helperCurves!)
      {
        if (paramsStep == double.MinValue)
        {
          curve.TransformControlPointsToSamplePoints(barNumber);
        }
        else
        {
          curve.TransformControlPointsToSamplePoints(barNumber, paramsStep);
        }
      }
      return this.addRebars(morphedBarsComputationThreadedBehavior);
    }

    /// <summary>
    /// Adds the rebars computed from the helper curves.
    /// </summary>
    /// <param name="morphedBarsComputationBehavior">The threaded behavior that defines how the rebars are computed.</param>
    /// <returns>True, if the rebars have been added to the data, otherwise false.</returns>
    private bool addRebars(ThreadedBehavior morphedBarsComputationBehavior)
    {
      // The base-typed variable is needed because Execute takes the data by ref as
      // ThreadedComputationData. The cast keeps a typed handle to the same object, used to set the
      // inputs and to read BarGeometries afterwards.
      ThreadedComputationData barComputationData = new MorphedBarThreadedComputationData();
      MorphedBarThreadedComputationData morphedBarComputationData = (barComputationData as MorphedBarThreadedComputationData)!;
      morphedBarComputationData.NumberOfbars = barNumber;
      morphedBarComputationData.BendingRadius = bendingRadius;
      morphedBarComputationData.HelperCurves = helperCurves!;

      morphedBarsComputationBehavior.Execute(ref barComputationData);

      // Geometries are added in the order the computation listed them. The first one rejected by
      // AddBarGeometry ends the method with false, and bars already added stay in the data.
      foreach (var morphedBarGeometry in morphedBarComputationData.BarGeometries)
      {
        var res = data.AddBarGeometry(morphedBarGeometry);
        if (res != RebarFreeFormValidationResult.Success)
        {
          return false;
        }
      }
      return true;
    }
    #endregion

    /// <summary>
    /// Allign the endings of the rebars according to their weighted length.
    /// </summary>
    public void AllignStartEndRebars()
    {
      // The end list is passed by reference, so AlignBars may replace the field with a new list;
      // the start list is passed by value and the field keeps its reference.
      BarGeomUtil.AlignBars(this.startRebarCurves, ref this.endRebarCurves);
    }

    /// <summary>
    /// Generates the interpolating lines between the start and end rebar curves on the reinforced faces
    /// which will be morphed, transformed in control points at pre-established steps and added to the 
    /// geometry pool.
    /// The intersection points on the face edges are also taken into consideration for the computation 
    /// of the lines.
    /// </summary>
    public bool GenerateInterpolatingLines(ThreadedBehavior isolineThreadedBehavior)
    {
      // Any helper curves from an earlier call are discarded before the computation runs.
      helperCurves = new List<FreeFormCurve>();

      // The computation data receives this instance, and its Isolines and ErrorMessage are read
      // back after Execute.
      ThreadedComputationData isolineComputationData = new IsolineThreadedComputationData(this);
      isolineThreadedBehavior.Execute(ref isolineComputationData);

      IsolineThreadedComputationData isolineComputationSpecificData = (isolineComputationData as IsolineThreadedComputationData)!;

      // An empty result counts as failure, and the computation's error message is copied into the
      // update-curves data; helperCurves is then left as an empty list.
      if (isolineComputationSpecificData.Isolines.Count == 0)
      {
        data.GetRebarUpdateCurvesData().ErrorMessage = isolineComputationSpecificData.ErrorMessage;
        return false;
      }
      helperCurves.AddRange(isolineComputationSpecificData.Isolines);
      return true;
    }

    #region GenerateIsolineEnds
    /// <summary>
    /// Generates the points on the start and end bar curves where the isolines will end
    /// based on the number of desired isolines.
    /// </summary>
    /// <param name="startCurves">The start rebar curves.</param>
    /// <param name="endCurves">The end rebar curves.</param>
    /// <param name="startRebarGeometryControlPoints">The computed points on the start rebar curves.</param>
    /// <param name="endRebarGeometryControlPoints">The computed points on the end rebar curves.</param>
    /// <param name="isolineNb">The initial number of desired isolines.</param>
    public void GenerateIsolineEnds(List<IntersectionInfo> startCurves, List<IntersectionInfo> endCurves, out List<PointOnBar> startRebarGeometryControlPoints, out List<PointOnBar> endRebarGeometryControlPoints, int isolineNb)
    {
      // Builds one sorted parameter list in [0,1] shared by both sides. It holds the normalized
      // cumulative lengths at the joints between consecutive start curves, the same for the end
      // curves, and isolineNb+1 evenly spaced values. For example, start curves of lengths 2 and 3
      // give 0.4, a single end curve adds nothing, and isolineNb 4 adds 0, 0.25, 0.5, 0.75 and 1.
      // The sorted list is then 0, 0.25, 0.4, 0.5, 0.75, 1. Equal values are kept twice.
      startRebarGeometryControlPoints = new List<PointOnBar>();
      endRebarGeometryControlPoints = new List<PointOnBar>();
      double totalLengthStartCurve = IntersectionInfoUtils.GetTotalLenght(startCurves);
      double totalLengthEndCurve = IntersectionInfoUtils.GetTotalLenght(endCurves);
      double currentLenghtStart = 0.0;
      List<double> paramsVector = new List<double>();
      // The loop stops before the last curve, so only interior joints are added; the final
      // cumulative value would be 1, which the even values already contain.
      for (int i = 0; i < startCurves.Count - 1; i++)
      {
        currentLenghtStart += startCurves[i].CurveTrf.ApproximateLength;
        paramsVector.Add(currentLenghtStart/totalLengthStartCurve);
      }
      double currentLenghtEnd = 0.0;
      for (int i = 0; i < endCurves.Count - 1; i++)
      {
        currentLenghtEnd += endCurves[i].CurveTrf.ApproximateLength;
        paramsVector.Add(currentLenghtEnd / totalLengthEndCurve);
      }
      // The counter is a double, so i / isolineNb is a floating-point division. With isolineNb of
      // 0, the only value added is 0.0/0, which is NaN.
      for (double i = 0.0; i <= isolineNb; i++)
      {
        paramsVector.Add(i / isolineNb);
      }
      paramsVector.Sort();
      foreach (var param in paramsVector)
      {
        // Each parameter is evaluated on both sides with that side's own total length, so the i-th
        // start point and the i-th end point sit at the same fraction of their chains.
        startRebarGeometryControlPoints.Add(IntersectionInfoUtils.Evaluate(startCurves, param, totalLengthStartCurve));
        endRebarGeometryControlPoints.Add(IntersectionInfoUtils.Evaluate(endCurves, param, totalLengthEndCurve));
      }
    }
    #endregion

    #region Number calculation
    /// <summary>
    /// Calculates the required number of isolines, when the layout rule is <see cref="RebarLayoutRule.MinimumClearSpacing"/>.
    /// </summary>
    private void CalculateNumberOfRebarsRequiredForMinSpacing()
    {
      // The pitch for clear spacing is spacing plus bar diameter, and one bar is added for the
      // first end. For a length of 11, spacing 2 and diameter 0.5, 11/2.5 = 4.4 truncates to 4,
      // giving 5 bars.
      double desiredSpacing = data.GetRebarUpdateCurvesData().Spacing;
      double barDiameter = data.GetRebarUpdateCurvesData().GetBarModelDiameter();
      double longestLength = 0.0;
      // The curve and the length both come from FreeFormCurveUtils.GetShortestCurve; the length is
      // stored in the variable named longestLength.
      FreeFormCurve? distributionCurve = FreeFormCurveUtils.GetShortestCurve(helperCurves!, out longestLength);
      barNumber = (int)((longestLength - double.Epsilon) / (desiredSpacing + barDiameter)) + 1;
      // The distribution path is only set when a curve with at least two control points was found;
      // barNumber is updated either way.
      if (distributionCurve != null && distributionCurve.ControlPoints.Count > 1)
      {
        distributionCurve = FreeFormCurve.Create(distributionCurve.ControlPoints);
        distributionCurve.TransformControlPointsToSamplePoints(barNumber);
        data.SetDistributionPath(new List<Curve>(1) { distributionCurve.GetCurve() });
      }
    }

    /// <summary>
    /// Calculates the number of isolines for the <see cref="RebarLayoutRule.MaximumSpacing"/> distribution rule.
    /// </summary>
    private void CalculateNumberOfRebarsRequiredForMaxSpacing()
    {
      // The count is the number of whole spacings along the longest helper curve plus two. For a
      // length of 10 and spacing 3, 10/3 truncates to 3 and barNumber becomes 5, which spread
      // evenly would leave gaps of 2.5.
      double desiredSpacing = data.GetRebarUpdateCurvesData().Spacing;
      double longestLength = 0.0;
      FreeFormCurve? distributionCurve = FreeFormCurveUtils.GetLongestCurve(helperCurves!, out longestLength);
      barNumber = (int)((longestLength - double.Epsilon) / desiredSpacing) + 2;
      if (distributionCurve != null && distributionCurve.ControlPoints.Count > 1)
      {
        distributionCurve = FreeFormCurve.Create(distributionCurve.ControlPoints);
        distributionCurve.TransformControlPointsToSamplePoints(barNumber);
        data.SetDistributionPath(new List<Curve>(1) { distributionCurve.GetCurve() });
      }

    }

    /// <summary>
    /// Calculates the number of isolines for the <see cref="RebarLayoutRule.NumberWithSpacing"/> distribution rule
    /// and also adjusts the transformation step.
    /// </summary>
    /// <param name="paramStep">The curves transformation step.</param>
    /// <returns>True, if the result is acceptable, otherwise false.</returns>
    private bool CalculateParamStepForNumberWithSpacing(out double paramStep)
    {
      // Unlike the other rules, barNumber stays as requested, and the spacing only sets a
      // parameter step of spacing over the longest length. For length 10 and spacing 3,
      // newBarNumber is 5: a request of 4 bars passes with paramStep 0.3, while a request of 5 or
      // more stores the resource error message and fails.
      double desiredSpacing = data.GetRebarUpdateCurvesData().Spacing;
      paramStep = double.MinValue;
      double longestLength = 0.0;
      FreeFormCurve? distributionCurve = FreeFormCurveUtils.GetLongestCurve(helperCurves!, out longestLength);
      int newBarNumber = (int)((longestLength - double.Epsilon) / desiredSpacing) + 2;
      if (newBarNumber <= barNumber)
      {
        data.GetRebarUpdateCurvesData().ErrorMessage = Resources.string_incorrect_number_with_spacing;
        return false;
      }
      paramStep = desiredSpacing / longestLength;
      if (distributionCurve != null && distributionCurve.ControlPoints.Count > 1)
      {
        distributionCurve = FreeFormCurve.Create(distributionCurve.ControlPoints);
        distributionCurve.TransformControlPointsToSamplePoints(barNumber, paramStep);
        data.SetDistributionPath(new List<Curve>(1) { distributionCurve.GetCurve() });
      }

      return true;
    }
    #endregion

    #region face move and project utils
    /// <summary>
    /// Picks one of two candidate points at distance step from the plane origin, along the in-plane
    /// direction or its opposite. With a comparison point, the candidate farther from it wins, with
    /// ties going to the forward one. Otherwise, with a face, the first candidate that projects
    /// onto the face wins. Failing that, with an edge intersection, the candidate closer to it
    /// wins; in every other case the forward candidate is returned.
    /// </summary>
    private static XYZ? GetNextStep(Plane plane, XYZ endPointVectorTrf, double step, XYZ? comparisonPoint, FreeFormFace? currentFace = null, XYZ? edgeIntersection = null)
    {
      XYZ nextPoint = GetNextStepOnPlane(plane, endPointVectorTrf, step);
      XYZ secondNextPoint = GetNextStepOnPlane(plane, endPointVectorTrf.Negate(), step);
      if (comparisonPoint != null)
      {
        if (comparisonPoint.DistanceTo(nextPoint) >= comparisonPoint.DistanceTo(secondNextPoint))
        {
          return nextPoint;
        }
        else
        {
          return secondNextPoint;
        }
      }
      if (currentFace != null)
      {
        if (currentFace.ProjectPointOnFace(nextPoint) != null)
        {
          return nextPoint;
        }
        if (currentFace.ProjectPointOnFace(secondNextPoint) != null)
        {
          return secondNextPoint;
        }
      }
      if (edgeIntersection != null)
      {
        if (nextPoint.DistanceTo(edgeIntersection) < secondNextPoint.DistanceTo(edgeIntersection))
          return nextPoint;
        return secondNextPoint;
      }
      return nextPoint;
    }

    private static XYZ GetNextStepOnPlane(Plane plane, XYZ endPointVectorTrf, double step)
    {
      // Projects the direction onto the plane by taking its components along XVec and YVec as an
      // orthonormal basis and rebuilding the in-plane vector. For a direction (1,0,1) and a plane
      // with XVec (1,0,0) and YVec (0,1,0), the components are (1,0), the in-plane direction is
      // (1,0,0), and the part along the normal is dropped.
      UV planeVectorComponents = new UV(
        endPointVectorTrf.X * plane.XVec.X + endPointVectorTrf.Y * plane.XVec.Y + endPointVectorTrf.Z * plane.XVec.Z,
        endPointVectorTrf.X * plane.YVec.X + endPointVectorTrf.Y * plane.YVec.Y + endPointVectorTrf.Z * plane.YVec.Z);
      XYZ projectedEndPoint = new XYZ(
        planeVectorComponents.U * plane.XVec.X + planeVectorComponents.V * plane.YVec.X,
        planeVectorComponents.U * plane.XVec.Y + planeVectorComponents.V * plane.YVec.Y,
        planeVectorComponents.U * plane.XVec.Z + planeVectorComponents.V * plane.YVec.Z);
      // Adding the origin and subtracting it again in the next line leaves only the in-plane
      // vector as the offset direction from the origin.
      projectedEndPoint += plane.Origin;
      return FreeFormCurveUtils.OffsetPoint(plane.Origin, projectedEndPoint - plane.Origin, step);
    }

    /// <summary>
    /// Looks for a face edge crossed within one step of the current point. The cutting plane's
    /// normal is the direction to the end crossed with the surface normal, so the plane contains
    /// both and cuts each transformed edge where the walk line meets it. A crossing qualifies if it
    /// is the nearest so far, closer than step and than the end point, and farther from the
    /// previous point than the current point is. On success pointTrf moves onto the edge, normalTrf
    /// becomes the face normal there, and the untransformed loop curve is returned.
    /// </summary>
    private static Curve? GetNearbyEdge(ref XYZ pointTrf, FreeFormFace aFaceOrig, XYZ endPointTrf, double step, ref XYZ normalTrf, XYZ previousPointTrf)
    {
      Curve? closeEdge = null;
      XYZ? nextNormalTrf = null;
      double closestDistance = double.MaxValue;
      XYZ? checkedPoint = null;
      XYZ line = (endPointTrf - pointTrf).Normalize().CrossProduct(normalTrf).Normalize();
      // A zero cross product means the direction to the end is parallel to the normal, so no
      // cutting plane can be built.
      if (line.IsAlmostEqualTo(XYZ.Zero))
      {
        return null;
      }
      List<CurveLoop> edges = aFaceOrig.GetEdgesAsCurveLoops();
      if (edges == null || edges.Count <= 0)
      {
        return null;
      }
      Plane plane = Plane.CreateByNormalAndOrigin(line, pointTrf);
      foreach (CurveLoop curveLoop in edges)
      {
        CurveLoopIterator iterator = curveLoop.GetCurveLoopIterator();
        while (iterator.MoveNext())
        {
          Curve crv = iterator.Current;
          // Each edge is transformed by the face's Transform before it is intersected with the
          // plane.
          List<XYZ>? intersections = FreeFormCurveUtils.IntersectWithCurve(plane, crv.CreateTransformed(aFaceOrig.Transform), DoubleUtils.GetIntersectionEpsilon());
          if (intersections != null)
          {
            foreach (XYZ intersection in intersections)
            {
              double distance = pointTrf.DistanceTo(intersection);
              if (distance < closestDistance && distance < step && distance < pointTrf.DistanceTo(endPointTrf))
              {
                if (previousPointTrf == null || previousPointTrf.DistanceTo(intersection) > previousPointTrf.DistanceTo(pointTrf))
                {
                  checkedPoint = intersection;
                  closestDistance = distance;
                  closeEdge = crv;
                }
              }
            }
          }
        }
      }
      if (closeEdge == null || checkedPoint == null)
      {
        return null;
      }
      // If no normal is found at the edge point, null is returned and the point and normal refs
      // keep their old values.
      nextNormalTrf = aFaceOrig.GetNormalForPoint(checkedPoint, null);
      if (nextNormalTrf == null)
      {
        return null;
      }
      normalTrf = nextNormalTrf;
      pointTrf = checkedPoint;
      return closeEdge;
    }

    /// <summary>
    /// Projects the point onto every face and keeps the projection whose IntersectionResult reports
    /// the smallest distance; the earlier face wins ties. The normal is computed by the found face
    /// at that result's UV point. Null is returned when the input is empty or no projection
    /// succeeds.
    /// </summary>
    private static XYZ? FindClosestProjection(XYZ originalPntTrf, List<FreeFormFace> facesOrig, out FreeFormFace? foundFaceOrig, out XYZ? computedNormalTrf)
    {
      foundFaceOrig = null;
      computedNormalTrf = null;
      if (facesOrig == null || facesOrig.Count == 0 || originalPntTrf == null)
      {
        return null;
      }
      IntersectionResult? closestResult = null;
      XYZ? projectionResult = null;
      for (int i = 0; i < facesOrig.Count; i++)
      {
        IntersectionResult? result;
        XYZ? projection = facesOrig[i].ProjectPointOnFace(originalPntTrf, out result);
        if (result != null)
        {
          if (closestResult == null || closestResult.Distance > result.Distance)
          {
            closestResult = result;
            projectionResult = projection;
            foundFaceOrig = facesOrig[i];
          }
        }
      }
      if (closestResult == null)
      {
        return null;
      }
      computedNormalTrf = foundFaceOrig!.ComputeNormal(closestResult.UVPoint);
      return projectionResult;
    }

    /// <summary>
    /// Finds the first other face whose loops contain a curve matching the crossed edge by
    /// AreCurvesIdentical. The loop curves are compared as stored, without face transforms. That
    /// face's normal at the edge point replaces nextNormalTrf, while the old normal goes to
    /// GetDirection as the previous normal. The walking direction is recomputed from the matching
    /// edge's tangent, with normal × tangent as the lateral vector. Exceptions thrown by
    /// CheckVectorAlignment inside GetDirection are not caught here.
    /// </summary>
    private FreeFormFace? FindCommonEdgeFace(List<FreeFormFace> facesOrig, FreeFormFace originatingFaceOrig, XYZ pointOnEdgeTrf, ref XYZ? nextNormalTrf, ref XYZ? currentDirectionTrf, XYZ? endPointProjectionTrf, double step, Curve edge)
    {
      XYZ? currentNormalTrf = nextNormalTrf;
      FreeFormFace? nextFace = null;
      bool foundNextFace = false;
      Curve? onFaceCurve = null;

      foreach (FreeFormFace face in facesOrig)
      {
        if (face.Equals(originatingFaceOrig))
          continue;
        List<CurveLoop> edges = face.GetEdgesAsCurveLoops();
        if (edges.Count <= 0)
        {
          continue;
        }
        foreach (CurveLoop curveLoop in edges)
        {
          CurveLoopIterator iterator = curveLoop.GetCurveLoopIterator();
          while (iterator.MoveNext())
          {
            onFaceCurve = iterator.Current;
            if (AreCurvesIdentical(edge, onFaceCurve))
            {
              nextNormalTrf = face.GetNormalForPoint(pointOnEdgeTrf);
              nextFace = face;
              foundNextFace = true;
              break;
            }
          }
          if (foundNextFace)
          {
            break;
          }
        }
        if (foundNextFace)
        {
          break;
        }
      }
      // onFaceCurve holds the matching curve only when a face was found; otherwise nextFace is
      // null and this check returns before onFaceCurve is used.
      if (nextFace == null || onFaceCurve == null || nextNormalTrf == null)
      {
        return null;
      }
      XYZ tangentTrf = GetTangent(onFaceCurve, pointOnEdgeTrf)!;
      XYZ currentLateralDirection = nextNormalTrf.CrossProduct(tangentTrf);
      currentDirectionTrf = GetDirection(nextFace, step, endPointProjectionTrf!, nextNormalTrf, pointOnEdgeTrf, tangentTrf, currentLateralDirection, currentNormalTrf);
      if (currentDirectionTrf == null)
      {
        data.GetRebarUpdateCurvesData().ErrorMessage = Resources.string_no_valid_direction_for_switch_face;
        return null;
      }
      return nextFace;
    }

    /// <summary>
    /// Two curves match when each endpoint of the first coincides with one of the second's
    /// endpoints, in either orientation, and their normalized midpoints coincide. A line reversed
    /// end to end matches the original, while two arcs with shared ends but different bulge do not.
    /// </summary>
    private static bool AreCurvesIdentical(Curve curve1, Curve curve2)
    {
      if (!curve1.GetEndPoint(0).IsAlmostEqualTo(curve2.GetEndPoint(0)) &&
       !curve1.GetEndPoint(0).IsAlmostEqualTo(curve2.GetEndPoint(1)))
      {
        return false;
      }

      if (!curve1.GetEndPoint(1).IsAlmostEqualTo(curve2.GetEndPoint(0)) &&
       !curve1.GetEndPoint(1).IsAlmostEqualTo(curve2.GetEndPoint(1)))
      {
        return false;
      }

      if (!curve1.Evaluate(0.5, true).IsAlmostEqualTo(curve2.Evaluate(0.5, true)))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Searches all faces, the current one included, for the nearest edge crossing ahead toward the
    /// end point. An intersection counts only if the direction to it lies within the angle
    /// tolerance of the direction to the end. It must also lie more than ten intersection epsilons
    /// away and be closer than the end point. The owning face is returned and the crossing point
    /// goes out through nextXYZTrf.
    /// </summary>
    private static FreeFormFace? GetNextFace(List<FreeFormFace> facesOrig, XYZ endPointTrf, XYZ currentPointTrf, XYZ normalTrf, out XYZ? nextXYZTrf)
    {
      XYZ currentToEndVector = endPointTrf - currentPointTrf;
      nextXYZTrf = null;
      Plane plane = Plane.CreateByNormalAndOrigin(currentToEndVector.Normalize().CrossProduct(normalTrf.Normalize()), currentPointTrf);
      FreeFormFace? nextFaceOrig = null;
      foreach (FreeFormFace face in facesOrig)
      {
        var edges = face.GetEdgesAsCurveLoops();
        if (edges.Count > 0)
        {
          foreach (CurveLoop curveLoop in edges)
          {
            CurveLoopIterator iterator = curveLoop.GetCurveLoopIterator();
            while (iterator.MoveNext())
            {
              Curve crv = iterator.Current;
              List<XYZ>? intersections = FreeFormCurveUtils.IntersectWithCurve(plane, crv.CreateTransformed(face.Transform), DoubleUtils.GetIntersectionEpsilon());
              if (intersections != null)
              {
                foreach (XYZ intersection in intersections)
                {
                  if (intersection != null && !currentPointTrf.IsAlmostEqualTo(intersection))
                  {
                    double dotVectorial = currentToEndVector.Normalize().DotProduct((intersection - currentPointTrf).Normalize());
                    if (dotVectorial > 1.0 - DoubleUtils.GetAngleEpsilon())
                    {
                      if (nextXYZTrf == null || nextXYZTrf.DistanceTo(currentPointTrf) > intersection.DistanceTo(currentPointTrf))
                      {
                        if (intersection.DistanceTo(currentPointTrf) > DoubleUtils.GetIntersectionEpsilon() * 10 && intersection.DistanceTo(currentPointTrf) < endPointTrf.DistanceTo(currentPointTrf))
                        {
                          nextFaceOrig = face;
                          nextXYZTrf = intersection;
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      if (nextXYZTrf == null)
      {
        return null;
      }
      return nextFaceOrig;
    }
    #endregion

    /// <summary>
    /// Builds one isoline from a point on the start bar to a point on the end bar across facesOrig,
    /// offset from the surface by offset. Points are collected in result, and each time the walk
    /// moves to another face the finished part is saved in isolineParts and a new part begins.
    /// AllignIsolineCurves joins the parts at the end. Null is returned when faces are missing, a
    /// projection or direction cannot be found, or the limits of 1000 points or 50 parts are
    /// exceeded.
    /// </summary>
    public FreeFormCurve? CreateIsoline(PointOnBar startPointOnBar, PointOnBar endPointOnBar, List<FreeFormFace>? facesOrig, double offset, XYZ? faceDirection, Curve? originatingBarSegmentTrf = null)
    {
      List<FreeFormCurve> isolineParts = new List<FreeFormCurve>();
      FreeFormCurve result = new FreeFormCurve();
      // Each endpoint keeps the bar point unless ProjectAndOffsetPoint returns the offset
      // projection; either way these become the first and last control points.
      XYZ? startIsolinePoint = ProjectAndOffsetPoint(startPointOnBar.XYZ, startPointOnBar.FreeFormFace, offset);
      XYZ? endIsolinePoint = ProjectAndOffsetPoint(endPointOnBar.XYZ, endPointOnBar.FreeFormFace, offset);
      if (startIsolinePoint == null)
      {
        startIsolinePoint = startPointOnBar.XYZ;
      }
      if (endIsolinePoint == null)
      {
        endIsolinePoint = endPointOnBar.XYZ;
      }
      result.ControlPoints.Add(startIsolinePoint);

      // The step is the walking distance between control points, in model units, and also the
      // distance at which the end counts as reached.
      double step = 0.5;
      if (facesOrig == null || facesOrig.Count == 0)
      {
        return null;
      }
      // nothing to compute, create line between start and end points.
      if (facesOrig.Count == 1 && facesOrig[0].Face!.GetType() == typeof(PlanarFace))
      {
        return FreeFormCurve.Create(new List<XYZ>() { startIsolinePoint, endIsolinePoint });
      }
      // The end point is projected onto its bounded face first, with the underlying surface as a
      // fallback; the walk aims at this projection rather than at the offset end point.
      XYZ? endPointProjection = endPointOnBar.FreeFormFace!.ProjectPointOnFace(endPointOnBar.XYZ);
      if (endPointProjection == null)
      {
        endPointProjection = endPointOnBar.FreeFormFace.ProjectPointOnSurface(endPointOnBar.XYZ);
        if (endPointProjection == null)
        {
          return null;
        }
      }
      XYZ? previousDirectionTrf = null;
      XYZ? normalTrf = null;
      XYZ? nextDirectionTrf = null;
      FreeFormFace? faceOrig;
      // Projecting onto the start face alone shows whether the start point falls within that
      // face's bounds, which decides between the two start-up branches below.
      XYZ? startPointProjection = FindClosestProjection(startPointOnBar.XYZ, new List<FreeFormFace>() { startPointOnBar.FreeFormFace }, out faceOrig, out normalTrf);
      XYZ? previousPointTrf = null;

      // Initial iterator
      if (startPointProjection != null)
      {
        // The tangent of the originating bar segment at the start point and faceDirection orient
        // the first step; GetDirection negates the direction if it points against faceDirection.
        XYZ? tangentTrf = GetTangent(originatingBarSegmentTrf!, startPointOnBar.XYZ);
        nextDirectionTrf = GetDirection(startPointOnBar.FreeFormFace, step, endPointProjection, normalTrf!, startPointProjection, tangentTrf!, faceDirection);

        if (nextDirectionTrf == null)
        {
          return null;
        }
      }
      else
      {
        // When the start point is outside its face's bounds, it is projected onto the unbounded
        // surface, and WalkOnSurface moves it until it is back within a face, possibly switching
        // to the end point's face.
        startPointProjection = startPointOnBar.ProjectOnSurface(out normalTrf);
        XYZ? tangentTrf = GetTangent(originatingBarSegmentTrf!, startPointOnBar.XYZ);
        nextDirectionTrf = GetDirection(startPointOnBar.FreeFormFace, step, endPointProjection!, normalTrf!, startPointProjection!, tangentTrf!, faceDirection);
        if (nextDirectionTrf == null)
        {
          return null;
        }
        List<List<XYZ>>? path;
        faceOrig = startPointOnBar.FreeFormFace;
        path = WalkOnSurface(ref faceOrig, endPointOnBar.FreeFormFace, ref startPointProjection, ref normalTrf, endPointProjection, step, offset, ref nextDirectionTrf, ref previousPointTrf);

        if (path == null)
        {
          return null;
        }
        // The first path list continues the current part. Each further list closes the current
        // part into isolineParts and starts a new one; the last list stays open in result.
        result.ControlPoints.AddRange(path[0]);
        for (int i = 1; i < path.Count; i++)
        {
          FreeFormCurve pathHelper = FreeFormCurve.Create(result.ControlPoints);
          isolineParts.Add(pathHelper);
          result.ControlPoints.Clear();
          result.ControlPoints.AddRange(path[i]);
        }
      }

      // Iterative approach
      while (true)
      {
        // too many control points or too many curves
        if (result.ControlPoints.Count > 1000 || isolineParts.Count > 50)
        {
          return null;
        }
        // The loop ends when the current projection is within one step of the end projection; the
        // offset end point is then appended directly.
        if (startPointProjection.DistanceTo(endPointProjection) < step)
        {
          result.ControlPoints.Add(endIsolinePoint);
          break;
        }
        // Each step is taken in the tangent plane at the current point. When previousPointTrf is
        // set, GetNextStep picks the candidate farther from it.
        Plane plane = Plane.CreateByNormalAndOrigin(normalTrf.Normalize(), startPointProjection);
        XYZ? nextStep = GetNextStep(plane, nextDirectionTrf, step, previousPointTrf, faceOrig, null);
        if (nextStep == null && previousDirectionTrf == null)
        {
          return null;
        }
        // If no usable step was found, the last direction that worked is tried again.
        // previousDirectionTrf is only updated when the new direction produced a real move.
        if (nextStep == null || nextStep.IsAlmostEqualTo(startPointProjection))
        {
          nextStep = GetNextStep(plane, previousDirectionTrf!, step, previousPointTrf, null, null);
        }
        else
        {
          previousDirectionTrf = nextDirectionTrf;
        }
        // GetNearbyEdge may pull nextStep back onto an edge crossed within this step and replace
        // normalTrf with the normal there; crv is non-null exactly when that happened.
        Curve? crv = GetNearbyEdge(ref nextStep, faceOrig!, endPointProjection, step, ref normalTrf, previousPointTrf == null ? startPointProjection : previousPointTrf);
        // Near the end, the last step is projected back onto the current face and its offset point
        // added. Failures there are swallowed, so the offset end point is still appended.
        if (nextStep.DistanceTo(endPointProjection) < step)
        {
          try
          {
            nextStep = FindClosestProjection(nextStep, new List<FreeFormFace> { faceOrig! }, out faceOrig, out normalTrf);
            result.ControlPoints.Add(FreeFormCurveUtils.OffsetPoint(nextStep, normalTrf!, offset));
          }
          catch
          {
          }
          result.ControlPoints.Add(endIsolinePoint);
          break;
        }
        // After every step the direction is re-aimed straight at the end projection from the new
        // point.
        nextDirectionTrf = (endPointProjection - nextStep).Normalize();

        // Edge face transition or not
        if (crv != null)
        {
          // The edge point is offset once with the current face's normal to close this part. After
          // the switch it is offset again with the neighbouring face's normal to open the next
          // part, so the two parts may not meet exactly; AllignIsolineCurves handles such gaps.
          result.ControlPoints.Add(FreeFormCurveUtils.OffsetPoint(nextStep, normalTrf!, offset));
          FreeFormFace? nextFaceOrig = FindCommonEdgeFace(facesOrig!, faceOrig!, nextStep, ref normalTrf, ref nextDirectionTrf, endPointProjection, step, crv);
          if (nextFaceOrig != null)
          {
            // Clearing previousPointTrf makes the next GetNextStep call choose by projection onto
            // the new face, instead of by distance from a point on the old one.
            previousPointTrf = null;
            startPointProjection = nextStep;
            faceOrig = nextFaceOrig;
            // save current isoline part
            FreeFormCurve pathHelper = FreeFormCurve.Create(result.ControlPoints);
            isolineParts.Add(pathHelper);
            result.ControlPoints.Clear();
            result.ControlPoints.Add(FreeFormCurveUtils.OffsetPoint(nextStep, normalTrf!, offset));
          }
          else
          {
            // Without a neighbour sharing the edge, the next face along the walking direction is
            // searched. WalkOnSurface then carries the point across, updating the face, point,
            // normal, direction and previous-point refs.
            nextFaceOrig = GetNextFace(facesOrig!, endPointProjection, nextStep, normalTrf!, out XYZ? nextXYZTrf);
            List<List<XYZ>>? path = WalkOnSurface(ref faceOrig, nextFaceOrig, ref nextStep, ref normalTrf, endPointProjection, step, offset, ref nextDirectionTrf, ref previousPointTrf, nextXYZTrf);

            if (path == null)
            {
              return null;
            }
            result.ControlPoints.AddRange(path[0]);
            for (int i = 1; i < path.Count; i++)
            {
              FreeFormCurve pathHelper = FreeFormCurve.Create(result.ControlPoints);
              isolineParts.Add(pathHelper);
              result.ControlPoints.Clear();
              result.ControlPoints.AddRange(path[i]);
            }
            startPointProjection = nextStep;
          }
        }
        // Only face transition
        else
        {

          // With no edge crossed, the step is projected back onto the current face; if it falls
          // outside, FindClosestProjection returns null and the isoline is abandoned.
          nextStep = FindClosestProjection(nextStep, new List<FreeFormFace> { faceOrig! }, out faceOrig, out normalTrf);
          if (nextStep == null)
          {
            return null;
          }
          previousPointTrf = startPointProjection;
          startPointProjection = nextStep;

          result.ControlPoints.Add(FreeFormCurveUtils.OffsetPoint(nextStep, normalTrf!, offset));
          // The end test is repeated here on the offset point against the offset end point, in
          // addition to the projection test at the top of the loop.
          if (result.ControlPoints[result.ControlPoints.Count - 1].DistanceTo(endIsolinePoint) < step)
          {
            result.ControlPoints.Add(endIsolinePoint);
            break;
          }
        }
      }
      // The open part is added only with at least two points, so a part holding only the switch
      // point is dropped.
      if (result != null && result.ControlPoints.Count > 1)
      {
        isolineParts.Add(result);
      }
      return AllignIsolineCurves(isolineParts);
    }

    /// <summary>
    /// Projects the bar point onto the face and moves the projection along the normalized face
    /// normal by offset. The offset point is returned only when it lies within the collinearity
    /// tolerance of the bar point; otherwise the bar point itself is returned. Null means the
    /// projection produced no result, and CreateIsoline then falls back to the bar point.
    /// </summary>
    private static XYZ? ProjectAndOffsetPoint(XYZ pointOnBar, FreeFormFace face, double offset)
    {
      IntersectionResult? ir = null;
      XYZ? projection = face.ProjectPointOnFace(pointOnBar, out ir);
      if (ir == null)
      {
        return null;
      }
      XYZ? normal = face.ComputeNormal(ir.UVPoint).Normalize();
      if (normal == null)
      {
        return null;
      }
      XYZ? offsetedProjection = projection + normal * offset;
      double distance = pointOnBar.DistanceTo(offsetedProjection);
      if (DoubleUtils.IsZero(distance, DoubleUtils.ColiniarityTol()))
      {
        return offsetedProjection;
      }
      return pointOnBar;
    }

    #region FaceRotation

    /// <summary>
    /// Computes the direction of the next step.
    /// </summary>
    /// <param name="currentFace">The current oriented face.</param>
    /// <param name="step">The size of the current step.</param>
    /// <param name="endPointProjectionTrf">The projection of the end bar at bar distribution.</param>
    /// <param name="currentNormalTrf">The normal of the current face at the current point.</param>
    /// <param name="currentPointTrf">The current point.</param>
    /// <param name="tangentTrf">The tangent of the intersection plane.</param>
    /// <param name="faceDirection">The initial direction.</param>
    /// <param name="prevNormalTrf">Used for vector alignment, the normal of the previous face.</param>
    private static XYZ? GetDirection(FreeFormFace currentFace, double step, XYZ endPointProjectionTrf, XYZ currentNormalTrf, XYZ currentPointTrf, XYZ tangentTrf, XYZ? faceDirection, XYZ? prevNormalTrf = null)
    {
      // The absolute dot product measures how closely the line to the end follows the surface
      // normal. At or above cos 3°, that line is within 3 degrees of the normal and has almost no
      // in-plane component, so the direction comes from the face cut by a plane normal to the
      // tangent. Below that, the straight line to the end is used after CheckVectorAlignment,
      // which can throw.
      XYZ? lineDirectionTrf;
      double dotProd = Math.Abs((endPointProjectionTrf - currentPointTrf).Normalize().DotProduct(currentNormalTrf));
      // horizontal rule
      if (dotProd >= DoubleUtils.Cos3Degree())
      {
        lineDirectionTrf = GetDirectionVectorFromPlaneIntersection(tangentTrf, step, currentFace, currentNormalTrf, endPointProjectionTrf, currentPointTrf);
      }
      // vertical rule
      else
      {
        lineDirectionTrf = (endPointProjectionTrf - currentPointTrf).Normalize();
        // checks the vector allignment and throws an exception, if the directions are not valid
        if (tangentTrf != null)
        {
          CheckVectorAlignment(lineDirectionTrf, tangentTrf, currentNormalTrf, prevNormalTrf);
        }
      }
      // Without faceDirection, the computed direction is returned as is, even on the first step.
      if (faceDirection == null)
      {
        return lineDirectionTrf;
      }
      // the vector is computed for the first step, the initial direction must be taken into consideration
      if (prevNormalTrf == null)
      {
        // A negative dot product means an angle above 90 degrees, so the direction is reversed to
        // follow faceDirection; with a previous normal, no flip happens.
        if (faceDirection.DotProduct(lineDirectionTrf) < 0.0)
        {
          return lineDirectionTrf.Negate();
        }
      }
      return lineDirectionTrf;
    }
    #endregion

    /// <summary>
    /// Allign the isoline curves.
    /// </summary>
    private static FreeFormCurve? AllignIsolineCurves(List<FreeFormCurve> curves)
    {
      // Joins the parts in order. A part whose start coincides with the previous part's end is
      // appended as is. Otherwise both are adjusted to their crossing point from
      // CurveOffset.getCrossPoint, or, if there is none, appended with the gap left. Control
      // points are then gathered (Hermite control points for curved parts, both endpoints for
      // lines), and repeats are removed with XyzEqualityComparer so that shared joint points
      // appear once.
      List<XYZ> controlPoints = new List<XYZ>();
      List<Curve> isolinesAsCurves = new List<Curve>();
      foreach (FreeFormCurve curve in curves)
      {
        Curve? crv = curve.GetCurve();
        // A part whose GetCurve returns null is skipped only while the list is still empty.
        if (isolinesAsCurves.Count == 0)
        {
          if (crv != null)
            isolinesAsCurves.Add(crv);
        }
        else if (isolinesAsCurves[isolinesAsCurves.Count - 1].GetEndPoint(1).IsAlmostEqualTo(crv!.GetEndPoint(0)))
        {
          isolinesAsCurves.Add(crv);
        }
        else
        {
          XYZ? crossPoint = CurveOffset.getCrossPoint(isolinesAsCurves[isolinesAsCurves.Count - 1],
            crv, isolinesAsCurves[isolinesAsCurves.Count - 1].GetEndPoint(0),
            isolinesAsCurves[isolinesAsCurves.Count - 1].GetEndPoint(1), crv.GetEndPoint(0),
            crv.GetEndPoint(1), false);
          if (crossPoint != null)
          {
            // Both curves are adjusted to crossPoint, the previous with the flag true and the
            // current with false, and the previous one is replaced in the list.
            Curve? finalCrv = CurveOffset.adjustCurve(isolinesAsCurves[isolinesAsCurves.Count - 1], crossPoint, true);
            isolinesAsCurves.RemoveAt(isolinesAsCurves.Count - 1);
            isolinesAsCurves.Add(finalCrv!);
            crv = CurveOffset.adjustCurve(crv, crossPoint, false);
            isolinesAsCurves.Add(crv!);
          }
          else
          {
            isolinesAsCurves.Add(crv);
          }
        }
      }
      foreach (Curve isoline in isolinesAsCurves)
      {
        // the isoline step is curved
        if (isoline.GetType() == typeof(HermiteSpline))
        {
          controlPoints.AddRange(((HermiteSpline)isoline).ControlPoints);
        }
        // straight line
        else
        {
          controlPoints.Add(isoline.GetEndPoint(0));
          controlPoints.Add(isoline.GetEndPoint(1));
        }
      }
      return FreeFormCurve.Create(controlPoints.Distinct(new XyzEqualityComparer()).ToList());
    }

    /// <summary>
    /// Returns the normalized first derivative at the point's projection onto the curve, so the
    /// point need not lie exactly on it. Null when either input is null or the projection fails.
    /// </summary>
    private static XYZ? GetTangent(Curve curve, XYZ point)
    {
      if (curve == null || point == null)
      {
        return null;
      }
      IntersectionResult? ir = curve.Project(point);
      if (ir != null)
      {
        Transform derivatives = curve.ComputeDerivatives(ir.Parameter, false);
        return derivatives.BasisX.Normalize();
      }
      return null;
    }

    /// <summary>
    /// Gets the next direction, processing the intersection between the faces.
    /// </summary>
    /// <param name="tangent">The tangent of the plane generated from the current intersections.</param>
    /// <param name="step">The step value.</param>
    /// <param name="currentFaceOrig">The original current face.</param>
    /// <param name="currentNormalTrf">The normal of the face at the current point.</param>
    /// <param name="endPointTrf">The end point.</param>
    /// <param name="currentPointTrf">The current point.</param>
    /// <returns>The vector of the normalized direction, null if not found or an exception has occured.</returns>
    private static XYZ? GetDirectionVectorFromPlaneIntersection(XYZ tangent, double step, FreeFormFace currentFaceOrig, XYZ currentNormalTrf, XYZ endPointTrf, XYZ currentPointTrf)
    {
      // The cutting plane passes through the current point with the tangent as its normal, and the
      // face from getCuttingFace is intersected with the current face. Only a single intersection
      // curve is accepted. The direction points from the current point to that curve's normalized
      // midpoint; a midpoint at (1,1,0) seen from the origin gives about (0.707,0.707,0).
      Plane planeTrf = Plane.CreateByNormalAndOrigin(tangent, currentPointTrf);
      FreeFormFace? faceOrig = currentFaceOrig.getCuttingFace(planeTrf);
      if (faceOrig != null)
      {
        IList<Curve>? intersectedCurve = null;
        FaceIntersectionFaceResult intersectResult = currentFaceOrig.intersectWithUsingRevitAPI(faceOrig, out intersectedCurve);
        if (intersectResult == FaceIntersectionFaceResult.Intersecting)
        {
          if (intersectedCurve != null && intersectedCurve.Count == 1 && intersectedCurve[0] != null)
          {
            XYZ point = intersectedCurve[0].Evaluate(0.5, true);
            return (point - currentPointTrf).Normalize();
          }
        }
      }
      return null;
    }


    #region projectWithCheck
    /// <summary>
    /// Walks from currentPointTrf toward endPointTrf, projecting each step onto the unbounded
    /// surface of the current face until a point falls within that face's bounds again. While a
    /// different target face is pending, each step first tries the bounded target face and then the
    /// bounded current face, returning at once on success. After that it tries the target surface
    /// within 0.5, which closes the current part, starts a new one and switches faces. The ref
    /// arguments carry the final face, point, normal, direction and previous point back.
    /// </summary>
    private static List<List<XYZ>>? WalkOnSurface(ref FreeFormFace currentFaceTrf, FreeFormFace targetFaceTrf, ref XYZ? currentPointTrf, ref XYZ? currentNormalTrf, XYZ endPointTrf, double step, double offset, ref XYZ? currentDirectionTrf, ref XYZ? previousPointTrf, XYZ? nextFaceEdgeIntersectionPoint = null)
    {
      bool continueWalking = true;
      // With no target, or with the current face as target, only the surface walk on the current
      // face runs.
      if (targetFaceTrf == null || targetFaceTrf.Equals(currentFaceTrf))
      {
        continueWalking = false;
      }
      XYZ? previousDirectionTrf = null;
      double maximumProjectionDistance = 0.5;
      List<List<XYZ>> result = new List<List<XYZ>>();
      List<XYZ> resultHelper = new List<XYZ>();

      while (currentPointTrf.DistanceTo(endPointTrf) > step)
      {
        if (resultHelper.Count > 1000 || result.Count > 50)
        {
          return null;
        }
        IntersectionResult? ir;
        Plane planeTrf = Plane.CreateByNormalAndOrigin(currentNormalTrf.Normalize(), currentPointTrf);
        // The edge intersection point from GetNextFace steers the candidate choice only while
        // previousPointTrf is null; the fallback with the previous direction ignores it.
        XYZ? nextStep = GetNextStep(planeTrf, currentDirectionTrf, step, previousPointTrf, null, nextFaceEdgeIntersectionPoint);
        if (nextStep == null || nextStep.IsAlmostEqualTo(currentPointTrf))
        {
          nextStep = GetNextStep(planeTrf, previousDirectionTrf, step, previousPointTrf, null, null);
        }
        else
        {
          previousDirectionTrf = currentDirectionTrf;
        }

        if (continueWalking)
        {
          var sp = targetFaceTrf.ProjectPointOnFace(nextStep, out ir);
          if (ir != null && sp != null)
          {
            XYZ? nrml = targetFaceTrf.ComputeNormal(ir.UVPoint);
            resultHelper.Add(FreeFormCurveUtils.OffsetPoint(sp, nrml, offset));
            result.Add(resultHelper);
            return result;
          }
          var sp1 = currentFaceTrf.ProjectPointOnFace(nextStep, out ir);
          if (ir != null && sp1 != null)
          {
            var nrml1 = currentFaceTrf.ComputeNormal(ir.UVPoint);
            resultHelper.Add(FreeFormCurveUtils.OffsetPoint(sp1, nrml1, offset));
            result.Add(resultHelper);
            return result;
          }

          XYZ? prevNormalTrf = currentNormalTrf;
          XYZ? nextPointTrf = targetFaceTrf.ProjectPointOnSurface(nextStep, out currentNormalTrf);
          // maximumProjectionDistance limits the jump: the target surface is adopted only when
          // projecting the step moves it by less than 0.5.
          if (nextPointTrf != null && nextStep.DistanceTo(nextPointTrf) < maximumProjectionDistance)
          {
            currentDirectionTrf = (endPointTrf - nextPointTrf).Normalize();
            // The step point closes the current part with the old normal, and the new part begins
            // with the target surface point offset along the target's normal.
            resultHelper.Add(FreeFormCurveUtils.OffsetPoint(nextStep, prevNormalTrf, offset));
            result.Add(resultHelper);
            resultHelper = new List<XYZ>();
            resultHelper.Add(FreeFormCurveUtils.OffsetPoint(nextPointTrf, currentNormalTrf, offset));
            currentFaceTrf = targetFaceTrf;
            continueWalking = false;
            previousPointTrf = null;
            currentPointTrf = nextPointTrf;
            continue;
          }
        }

        previousPointTrf = currentPointTrf;
        // The projection is onto the unbounded surface. previousPointTrf is updated first, so the
        // next GetNextStep call picks the candidate farther from it.
        currentPointTrf = currentFaceTrf.ProjectPointOnSurface(nextStep, out currentNormalTrf);
        if (currentPointTrf == null)
        {
          return null;
        }

        currentDirectionTrf = (endPointTrf - currentPointTrf).Normalize();
        resultHelper.Add(FreeFormCurveUtils.OffsetPoint(currentPointTrf, currentNormalTrf, offset));
        // A result here means the point is back within the face bounds, so the walk stops and the
        // caller resumes its bounded walk.
        currentFaceTrf.ProjectPointOnFace(currentPointTrf, out ir);
        if (ir != null)
        {
          break;
        }
      }
      result.Add(resultHelper);
      return result;
    }
    #endregion

    /// <summary>
    /// Depth-first search for a chain of faces, each sharing an edge with the one before, from the
    /// last face of orderedFacesTrf to endFaceTrf. Each branch works on copies of both lists, so a
    /// failed branch leaves no trace, but a direct neighbour hit appends endFaceTrf to the list
    /// passed in. With A and C not adjacent, starting from [A] with end C and available [B] returns
    /// [A, B, C].
    /// </summary>
    private static List<FreeFormFace>? GetOrderedFaces(List<FreeFormFace> orderedFacesTrf, FreeFormFace endFaceTrf, List<FreeFormFace>? availableFacesTrf)
    {
      // Faces are compared by reference; the chain is complete once its last face is the end face.
      if (orderedFacesTrf[orderedFacesTrf.Count - 1] == endFaceTrf)
      {
        return orderedFacesTrf;
      }

      if (DoFacesHaveCommonEdge(orderedFacesTrf[orderedFacesTrf.Count - 1], endFaceTrf))
      {
        orderedFacesTrf.Add(endFaceTrf);
        return orderedFacesTrf;
      }
      else if (availableFacesTrf == null || availableFacesTrf.Count == 0)
      {
        return null;
      }
      foreach (FreeFormFace face in availableFacesTrf)
      {
        if (DoFacesHaveCommonEdge(orderedFacesTrf[orderedFacesTrf.Count - 1], face))
        {
          List<FreeFormFace> orderedFaces = new List<FreeFormFace>();
          orderedFaces.AddRange(orderedFacesTrf);
          orderedFaces.Add(face);
          List<FreeFormFace> remainingFaces = new List<FreeFormFace>();
          remainingFaces.AddRange(availableFacesTrf);
          // The chosen face is removed from the remaining pool so the chain cannot revisit it.
          remainingFaces.Remove(face);
          List<FreeFormFace>? result = GetOrderedFaces(orderedFaces, endFaceTrf, remainingFaces);
          if (result != null)
          {
            return result;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Compares every edge of the first face with every edge of the second, both transformed by
    /// their face's Transform, and returns true on the first pair isSameCurve accepts. The
    /// transformed copies are rebuilt for every pair. Faces without edge loops never share an edge.
    /// </summary>
    private static bool DoFacesHaveCommonEdge(FreeFormFace face1, FreeFormFace face2)
    {
      List<CurveLoop> curves1 = face1.GetEdgesAsCurveLoops();
      if (curves1 == null || curves1.Count <= 0)
      {
        return false;
      }
      List<CurveLoop> curves2 = face2.GetEdgesAsCurveLoops();
      if (curves2 == null || curves2.Count <= 0)
      {
        return false;
      }

      foreach (CurveLoop curveLoop1 in curves1)
      {
        CurveLoopIterator iterator1 = curveLoop1.GetCurveLoopIterator();
        while (iterator1.MoveNext())
        {
          foreach (CurveLoop curveLoop2 in curves2)
          {
            CurveLoopIterator iterator2 = curveLoop2.GetCurveLoopIterator();
            while (iterator2.MoveNext())
            {
              Curve crvl1 = iterator1.Current.CreateTransformed(face1.Transform);
              Curve crvl2 = iterator2.Current.CreateTransformed(face2.Transform);
              if (FreeFormCurveUtils.isSameCurve(crvl1, crvl2))
              {
                return true;
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// projection is |n · (d × t)|, the scalar triple product of normal, direction and tangent,
    /// which is near zero when the direction lies in the plane of the tangent and normal. After a
    /// face switch, the exception is thrown only when that happens while the old and new normals
    /// are almost perpendicular. On a first step the threshold is cos 83°, about 0.12.
    /// </summary>
    private static void CheckVectorAlignment(XYZ direction, XYZ tangent, XYZ normal, XYZ? prevNormalTrf)
    {
      double convexFaceResultTolerance = DebugModes.GetConvexFacesTolerance();
      double coplanarTolerance = DebugModes.GetCoplanarityTolerance();
      double projection = Math.Abs(normal.DotProduct(direction.CrossProduct(tangent)));
      if (prevNormalTrf != null)
      {
        if (projection < coplanarTolerance && Math.Abs(normal.DotProduct(prevNormalTrf)) < convexFaceResultTolerance)
        {
          throw new DirectionExceptionForSwitchinFaces();
        }
      }
      else
      {
        if (projection < DoubleUtils.Cos83Degree())
        {
          throw new DirectionExceptionForFirstStep();
        }
      }
    }

    /// <summary>
    /// Returns the face edge, transformed by the face's Transform, that starts where the curve
    /// starts with the same unit tangent, or ends there with the opposite tangent, that is, runs
    /// the other way. Only the curve's start is compared, so any edge leaving that point along the
    /// curve's direction matches. Null for null inputs, faces without loops, or no match.
    /// </summary>
    public Curve? GetCorespondingEdgeForIntersectionCurve(FreeFormFace face, Curve curve)
    {
      if (face == null || curve == null)
      {
        return null;
      }
      List<CurveLoop> curves = face.GetEdgesAsCurveLoops();
      if (curves == null || curves.Count <= 0)
      {
        return null;
      }
      foreach (CurveLoop curveLoop in curves)
      {
        CurveLoopIterator iterator = curveLoop.GetCurveLoopIterator();
        while (iterator.MoveNext())
        {
          Curve crvl = iterator.Current.CreateTransformed(face.Transform);
          // Derivatives here use normalized parameters, so 0.0 is the edge start and 1.0 its end.
          if (crvl.GetEndPoint(0).IsAlmostEqualTo(curve.GetEndPoint(0)) && crvl.ComputeDerivatives(0.0, true).BasisX.Normalize().IsAlmostEqualTo(curve.ComputeDerivatives(0.0, true).BasisX.Normalize()))
          {
            return crvl;
          }
          else if (crvl.GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(0)) && crvl.ComputeDerivatives(1.0, true).BasisX.Normalize().IsAlmostEqualTo(curve.ComputeDerivatives(0.0, true).BasisX.Normalize().Negate()))
          {
            return crvl;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Gets a vector aligned to the curve tangent, located at point,
    /// and oriented towards the face.
    /// </summary>
    /// <param name="edgeTrf">The edge of a face.</param>
    /// <param name="pointTrf">The point on the edge.</param>
    /// <param name="face">The face the edge belongs to.</param>
    /// <returns>The computed vector.</returns>
    public XYZ? GetDirectionTowardsTheFace(Curve edgeTrf, XYZ pointTrf, FreeFormFace face)
    {
      // Finds where the point is closest to the edge (its start, its end, or in between),
      // comparing distances within 1e-9. The tangent is taken there, and the face normal at that
      // spot is transformed to model space. normal × tangent is returned unnormalized: it lies in
      // the face's tangent plane, perpendicular to the edge. Any exception gives null.
      if (edgeTrf == null || pointTrf == null)
      {
        return null;
      }
      try
      {
        XYZ? tangent = null;
        XYZ? normal = null;
        // Distance is the shortest distance to the whole edge, so equality with an endpoint's
        // distance means that endpoint is the nearest point.
        double distanceToEdge = edgeTrf.Distance(pointTrf);
        // the point could be an endpoint of the curve
        if (DoubleUtils.AreEqual(edgeTrf.GetEndPoint(0).DistanceTo(pointTrf), distanceToEdge, 1e-09))
        {
          tangent = edgeTrf.ComputeDerivatives(0, true).BasisX.Normalize();
          IntersectionResult? ir = null;
          face.ProjectPointOnFace(edgeTrf.GetEndPoint(0), out ir);
          if (ir == null)
          {
            return null;
          }
          normal = face.Transform.OfVector(face.Face!.ComputeNormal(ir.UVPoint)).Normalize();
          return normal.CrossProduct(tangent);
        }
        else if (DoubleUtils.AreEqual(edgeTrf.GetEndPoint(1).DistanceTo(pointTrf), distanceToEdge, 1e-09))
        {
          tangent = edgeTrf.ComputeDerivatives(1, true).BasisX.Normalize();
          IntersectionResult? ir1 = null;
          face.ProjectPointOnFace(edgeTrf.GetEndPoint(1), out ir1);
          if (ir1 == null)
          {
            return null;
          }
          normal = face.Transform.OfVector(face.Face!.ComputeNormal(ir1.UVPoint)).Normalize();
          return normal.CrossProduct(tangent);
        }
        IntersectionResult? result = edgeTrf.Project(pointTrf);
        if (result == null)
        {
          return null;
        }
        // the point is located on the curve but not on the endpoint
        if (DoubleUtils.AreEqual(result.Distance, distanceToEdge, 1e-09))
        {
          // ComputeDerivatives takes the raw parameter from Project here, unlike the normalized 0
          // and 1 used for the endpoints.
          tangent = edgeTrf.ComputeDerivatives(result.Parameter, false).BasisX.Normalize();
          IntersectionResult? ir2 = null;
          face.ProjectPointOnFace(result.XYZPoint, out ir2);
          if (ir2 == null)
          {
            return null;
          }
          normal = face.Transform.OfVector(face.Face!.ComputeNormal(ir2.UVPoint)).Normalize();
          return normal.CrossProduct(tangent);
        }
      }
      catch (Exception)
      {
        return null;
      }
      // Reached when the projection distance disagrees with Distance, so no tangent position was
      // identified.
      return null;
    }
  }
}
