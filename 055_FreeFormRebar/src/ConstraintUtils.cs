/*
 * Builds offset rebar paths from rebar constraints. ComposedFace gathers the free-form faces a
 * constraint targets, together with its offset to cover or to the host face.
 * GetOffsettedIntersectionBetweenFaces intersects every face of one ComposedFace with every face
 * of another and requires the pieces to form a single open chain. It then offsets that chain by
 * both faces' offsets through CurveOffset. Failures return null, and several of them also leave a
 * message in the update data's ErrorMessage. The other two extensions read RebarUpdateCurvesData:
 * one derives a per-target offset from cover distance and half the bar diameter, the other reports
 * whether workshop instructions are the only change.
 */
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace FreeFormRebar
{
    /// <summary>
    /// Pairs a set of free-form faces with one offset distance, so that two of them can describe
    /// the surfaces whose intersection a rebar follows.
    /// </summary>
    public class ComposedFace
    {
        public double Offset
        {get;set;}
        public List<FreeFormFace> Faces
        {get;set;}
        /// <summary>
        /// Skips faces whose Reference is null and builds a new list on each access.
        /// </summary>
        public List<Reference> ValidRefs
        {
            get
            {
                return Faces.Where(xx => xx.Reference != null).Select(xx => xx.Reference).ToList();
            }
        }
        public ComposedFace ()
        {
            Offset = 0;
            Faces = new List<FreeFormFace>();
        }
        /// <summary>
        /// Offset is the constraint's distance to the target cover when it is constrained to cover,
        /// otherwise its distance to the host face.
        /// </summary>
        public ComposedFace(RebarConstraint constraint)
        {
            Faces = FreeFormFace.GetFreeFormFacesFromConstraint(constraint);
            Offset = constraint.IsToCover() ? constraint.GetDistanceToTargetCover() : constraint.GetDistanceToTargetHostFace();
        }

        /// <summary>
        /// True as soon as one face carries non-null geometry; an empty Faces list yields false.
        /// </summary>
        public bool ContainsValidFaces()
        {
            bool bRes = false;
            foreach(FreeFormFace face in Faces)
            {
                if(face.Face != null)
                {
                    bRes = true;
                    break;
                }
            }
            return bRes;
        }
    }
    public static class ConstraintsUtils
    {
        #region General  
        public static List<IntersectionInfo> GetOffsettedIntersectionBetweenFaces(this RebarCurvesData data, ComposedFace FirstFace, ComposedFace SecondFace)
        {
            Document document = data.GetRebarUpdateCurvesData().GetDocument();

            List<IntersectionInfo> vIntersectionsLines = new List<IntersectionInfo>();

            foreach (FreeFormFace ffc1 in FirstFace.Faces)
            {
                // A face without a Reference aborts the whole pairing with null and sets no
                // ErrorMessage; the same happens when both sides name the same face.
                if (ffc1.Reference == null)
                {
                    return null;
                }

                foreach (FreeFormFace ffc2 in SecondFace.Faces)
                {
                    if (ffc2.Reference == null)
                    {
                        return null;
                    }
                    if (ffc1.Reference.EqualTo(ffc2.Reference))
                    {
                        return null;
                    }

                    // Pairs that do not meet simply add nothing, so only an empty result over all
                    // pairs counts as an error.
                    List<IntersectionInfo> curIntersections = ffc1.IntersectWith(ffc2, document);

                    if (curIntersections != null && curIntersections.Count > 0)
                    {
                        vIntersectionsLines.AddRange(curIntersections);
                    }
                }
            }

            if (vIntersectionsLines.Count <= 0)
            {
                data.GetRebarUpdateCurvesData().ErrorMessage = Properties.Resources.string_doesnt_intersect;
                return null;
            }

            // The pieces must chain into exactly one continuous run; a null result or any other
            // count sets the several-loops message.
            List<List<IntersectionInfo>> rFlattenSplitBars = CurveCalculations.SplitIntoContinousCurveLoops(vIntersectionsLines);
            if (rFlattenSplitBars == null || rFlattenSplitBars.Count != 1)
            {
                data.GetRebarUpdateCurvesData().ErrorMessage = Properties.Resources.string_more_loops_for_rebar;
                return null;
            }

            // A chain of two or more curves whose first start point meets its last end point is
            // closed, a stirrup-like loop, and is rejected here.
            if (rFlattenSplitBars[0].GetCurves().Count >= 2
                && rFlattenSplitBars[0].GetCurves().First().GetEndPoint(0).IsAlmostEqualTo(rFlattenSplitBars[0].GetCurves().Last().GetEndPoint(1)))
            {
                data.GetRebarUpdateCurvesData().ErrorMessage = Properties.Resources.string_disable_stirrups;
                return null;
            }

            CurveOffset curveOffset = new CurveOffset(rFlattenSplitBars[0], FirstFace.Offset, SecondFace.Offset);

            // Generate may leave strError empty on failure; ErrorMessage is then left unchanged.
            string strError = "";
            List<IntersectionInfo> vSplitLoops = curveOffset.Generate(out strError);
            if (vSplitLoops == null || vSplitLoops.Count <= 0)
            {
                if (strError != "")
                {
                    data.GetRebarUpdateCurvesData().ErrorMessage = strError;
                }
                return null;
            }

            return vSplitLoops;
        }
        /// <summary>
        /// Returns false with offset 0 when either argument is null, or, for cover constraints,
        /// when targetIdx lies outside 0..NumberOfTargets-1; host-face constraints ignore
        /// targetIdx.
        /// </summary>
        public static bool getOffsetFromConstraintAtTarget(this RebarUpdateCurvesData updateData, RebarConstraint constraint, int targetIdx, out double offset)
        {
            offset = 0;
            if (updateData == null || constraint == null)
            {
                return false;
            }

            double barDiameter = updateData.GetBarModelDiameter();
            RebarStyle style = updateData.GetRebarStyle();
            StirrupTieAttachmentType attachment = updateData.GetAttachmentType();

            // Reduces to: standard bars, or any style attached at the interior face.
            bool bIsParList = style == RebarStyle.Standard || (style != RebarStyle.Standard && attachment == StirrupTieAttachmentType.InteriorFace);

            if (constraint.IsToCover())
            {
                if (targetIdx < 0 || targetIdx >= constraint.NumberOfTargets)
                {
                    return false;
                }

                //we do not use GetOffsetAt() since it looks at all covers and applies different offsets depending of the curve distance (between covers)
                RebarCoverType coverType = constraint.GetTargetCoverType(targetIdx);

                double coverDistance = coverType == null ? 0.0 : coverType.CoverDistance;

                // Example: a distance to target cover of 0.10, cover 0.05 and bar diameter 0.04
                // give 0.10 - 0.05 - 0.02 = 0.03 on a standard bar; a bar where bIsParList is
                // false gets 0.07.
                double additionalOffset = barDiameter / 2.0;
                if (bIsParList)
                {
                    additionalOffset *= -1.0;
                }

                offset = constraint.GetDistanceToTargetCover() - coverDistance + additionalOffset;
                return true;
            }
            else
            {
                offset = constraint.GetDistanceToTargetHostFace();
                return true;
            }
        }

        /// <summary>
        /// True only when workshop instructions changed and no other flag, mirroring, custom handle
        /// or orientation option changed.
        /// </summary>
        public static bool areOnlyWorkshopInstructionsChanged(this RebarUpdateCurvesData updateData)
        {
            bool bRes = false;
            if(updateData.AreWorkshopInstructionsChanged == true)
            {
                if (updateData.HostMirrored == false &&
                   updateData.IsAttachmentTypeChanged == false &&
                   updateData.IsBarsNumberChanged == false &&
                   updateData.IsBendingRadiusChanged == false &&
                   updateData.IsEndConstraintChanged == false &&
                   updateData.IsLayoutChanged == false &&
                   updateData.IsReversed == false &&
                   updateData.IsSpacingChanged == false &&
                   updateData.IsStartConstraintChanged == false &&
                   updateData.IsStyleChanged == false &&
                   updateData.AreOrientationOptionsChanged == false)
                {
                    bRes = updateData.GetChangedCustomHandles().Count == 0 ? true : false;
                }
            }
            return bRes;
        }

        #endregion
    }
}
