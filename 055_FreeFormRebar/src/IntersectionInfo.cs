/*
 * Records a curve found between two faces, keeping a working curve CurveTrf alongside
 * OriginalIntersectionTrf. Its extension methods treat a List<IntersectionInfo> as one path
 * chained in list order. Length and evaluation walk each CurveTrf in turn. Reversal changes the
 * items in place, and duplicate removal edits the list itself.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace FreeFormRebar
{
    /// <summary>
    /// a Class used to keep information about a curve on a face (which might be modified from the originalcurve to handle extensions).
    /// Holds information about resulting intersections and the orientation of the curve and faces.
    /// </summary>
    public class IntersectionInfo
    {
        public IntersectionInfo() { }
        /// <summary>
        /// Both curve properties start as the same Curve reference. Reversals elsewhere replace the
        /// two together so they keep the same direction.
        /// </summary>
        public IntersectionInfo(FreeFormFace firstFace, FreeFormFace secondFace, Curve curve = null)
        {
            FirstFace = firstFace;
            SecondFace = secondFace;
            CurveTrf = curve;
            OriginalIntersectionTrf = curve;
            AlternateFace = null;
        }

        /// <summary>
        /// Shallow copy: the curves and faces are shared with info, not duplicated.
        /// </summary>
        public IntersectionInfo(IntersectionInfo info)
        {
            FirstFace = info.FirstFace;
            SecondFace = info.SecondFace;
            CurveTrf = info.CurveTrf;
            OriginalIntersectionTrf = info.OriginalIntersectionTrf;
            AlternateFace = info.AlternateFace;
        }

        public Curve CurveTrf { get; set; }

        public Curve OriginalIntersectionTrf { get; set; }

        public FreeFormFace FirstFace { get; set; }

        public FreeFormFace SecondFace { get; set; }

        public FreeFormFace AlternateFace { get; set; }
    }

    public static class IntersectionInfoUtils
    {
        public static List<Curve> GetCurves(this List<IntersectionInfo> intersections)
        {
            if (intersections is null || intersections.Count == 0)
                return null;

            List<Curve> curves = new List<Curve>();

            foreach (var item in intersections)
            {
                curves.Add(item.CurveTrf);
            }

            return curves;
        }

        /// <summary>
        /// Scales parameter by totalLenght to get an arc length, finds the curve that contains it
        /// and evaluates that curve with a normalized parameter. Example: lengths 2 and 3, total 5,
        /// parameter 0.5 give 2.5, which lies 0.5 into the second curve, so it is evaluated at 0.5
        /// / 3 ≈ 0.167. The test is strict, so a step at or beyond the summed length returns null.
        /// </summary>
        public static PointOnBar Evaluate(this List<IntersectionInfo> curveList, double parameter, double totalLenght)
        {
            double step = totalLenght * parameter;
            double startLength = 0;

            foreach (var item in curveList)
            {
                if (startLength + item.CurveTrf.ApproximateLength > step)
                {
                    double newStep = step - startLength;
                    double newParameter = newStep / item.CurveTrf.ApproximateLength;
                    return new PointOnBar
                    {
                        XYZ = item.CurveTrf.Evaluate(newParameter, true),
                        FreeFormFace = item.FirstFace
                    };
                }
                startLength += item.CurveTrf.ApproximateLength;
            }

            return null;
        }

        public static double GetTotalLenght(this List<IntersectionInfo> curves)
        {
            if (curves is null)
                return 0;

            return curves.Sum(x => x.CurveTrf.ApproximateLength);
        }

        /// <summary>
        /// Reverses each item's two curves in place and builds a new list in opposite order, so the
        /// path runs from its old end back to its old start. The input list keeps its order, but
        /// its items are changed.
        /// </summary>
        public static List<IntersectionInfo> GetReversedCurves(this List<IntersectionInfo> intersectionInfoList)
        {
            var output = new List<IntersectionInfo>();
            foreach (var info in intersectionInfoList)
            {
                info.CurveTrf = info.CurveTrf.CreateReversed();
                info.OriginalIntersectionTrf = info.OriginalIntersectionTrf.CreateReversed();
                output.Insert(0, info);
            }
            return output;
        }

        /// <summary>
        /// Keeps the first of any curves that CurveUtils.IsTheSameAs reports as equal. After a
        /// removal j is stepped back, so the item that shifted into slot j is checked too.
        /// </summary>
        public static void removeDuplicateCurves(ref List<IntersectionInfo> intersectionInfoList)
        {
            for (int i = 0; i < intersectionInfoList.Count; ++i)
            {
                for (int j = i + 1; j < intersectionInfoList.Count; ++j)
                {
                    if (CurveUtils.IsTheSameAs(intersectionInfoList[i].CurveTrf, intersectionInfoList[j].CurveTrf))
                    {
                        intersectionInfoList.RemoveAt(j);
                        j -= 1;
                    }
                }
            }
        }
    }
}
