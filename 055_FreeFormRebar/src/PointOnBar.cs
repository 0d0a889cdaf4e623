/*
 * Pairs a location on a bar with the free-form face it belongs to. TesselateIntersection samples
 * an intersection curve into such points, all tied to the intersection's first face.
 * ProjectOnSurface then hands each point to that face.
 */
#nullable enable
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FreeFormRebar
{
    public class PointOnBar
    {
        /// <summary>
        /// Location of point on the bar
        /// </summary>
        public XYZ XYZ { get; set; }

        public FreeFormFace FreeFormFace { get; set; }

        /// <summary>
        /// Needs FreeFormFace set; the surface normal comes back through normalTrf.
        /// </summary>
        public XYZ ProjectOnSurface(out XYZ normalTrf)
        {
            return FreeFormFace.ProjectPointOnSurface(XYZ, out normalTrf);
        }

        public static List<PointOnBar> TesselateIntersection(IntersectionInfo iInfo, int numberOfPoints)
        {
            List<PointOnBar> points = [];
            // Samples the transformed intersection curve into points, requesting numberOfPoints of
            // them.
            var lX = FreeFormCurveUtils.CustomTessellate([iInfo.CurveTrf], numberOfPoints);
            foreach (var xyz in lX)
            {
                PointOnBar pof = new PointOnBar();
                pof.FreeFormFace = iInfo.FirstFace;
                pof.XYZ = xyz;
                points.Add(pof);
            }
            return points;
        }
    }
}
