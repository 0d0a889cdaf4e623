/*
 * Plain data types and status enums shared by the rebar geometry code: axis selectors, a
 * transformed point with a side flag, and one bar's plane frame with its segments, ordered loop
 * and hook normal. There are also result codes for face projection, 3D intersection, curve union
 * types, trim/extend status and first/last endpoint pairing.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace FreeFormRebar
{
    public enum Axis
    {
        X = 1,  // 0001
        Y = 2,  // 0010
        /// <summary>
        /// Z's value 3 equals X | Y, as the bit comments show.
        /// </summary>
        Z = 3   // 0011
    }

    public struct XYZHelper
    {
        public XYZ PointTrf;
        public bool Side;
    }

    public struct BarData
    {
        public XYZ planeOrigin;
        public XYZ planeNormal;
        public XYZ planeXaxis;
        public XYZ planeYaxis;
        public List<IntersectionInfo> barSegments;
        public CurveLoop orderedLoop;
        public XYZ hookNormal;
    }

    public enum FreeFormFaceProjectionStatus
    {
        OnFace,
        OnSurface,
        OnEdgeExtent,
        Failed
    }

    public enum IntersectionResult3D
    {
        Disjoint,
        Coincide,
        Intersect
    }

    public enum CurveUnionType
    {
        LineLine,
        LineArc,
        ArcLine,
        ArcArc,
        Else
    }

    public enum CurveType
    {
        Line,
        Arc,
        Else
    }

    public enum TrimExtendBarStatus
    {
        StartResolved,
        EndResolved,
        BothResolved,
        NoneResolved
    }

    public enum ShortestDistance
    {
        FirstFirst,
        FirstLast,
        LastFirst,
        LastLast,
        FailedToCalculate
    }
}
