/*
 * Splits a rebar set into consecutive pieces at given bar positions in Revit, and can also work
 * across a whole splice chain. The multi-index SplitRebar sorts the indices and calls the
 * single-index overload again and again on the right-hand remainder, shifting each index by the
 * bars already cut off. The single-index overload copies the set twice and trims the copies by
 * moving constraint handles and adjusting bar counts. It then carries over per-bar inclusion and
 * moves, annotations and constraints, and deletes the original inside a SubTransaction.
 * constraintSets, applyOthersSetConstraintsToSplitedRebars and
 * transferConstraintsFromOriginalToSplit rewire constraints between the pieces, their dependents
 * and the original's targets, and GetPointOnBar supplies the bar endpoints that drive the handle
 * moves.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace ReinforcementUtilities
{
    /// <summary>
    /// Class for rebar split
    /// </summary>
    internal static class SplitRebarUtils
    {
        /// <summary>
        ///  Split a Rebar on one or more split locations.
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="elementToSplit">Rebar</param>
        /// <param name="barIndices">A set of bar indices at which the source rebar should be split</param>
        /// <param name="constrainSplitSets">Constraint spleted sets</param>
        /// <param name="splitAllSetsInSpliceChain">Splice chain</param>
        /// <returns></returns>
        internal static IList<ElementId> SplitRebar(Document document,
                                                        ElementId elementToSplit,
                                                        ISet<int> barIndices,
                                                        bool constrainSplitSets, bool splitAllSetsInSpliceChain)
        {
            // Collects the ids of the resulting pieces in left-to-right order. It stays empty when
            // the element is not a Rebar or is a single-bar set, since neither can be split.
            IList<ElementId> ids = new List<ElementId>();
            Rebar rebarToSplit = document.GetElement(elementToSplit) as Rebar;

            if (rebarToSplit == null || rebarToSplit.LayoutRule == RebarLayoutRule.Single)
            {
                return ids;
            }

            // Sorting ascending lets each later index be rebased onto the remainder left after
            // earlier cuts. Duplicate indices cannot occur because the input is a set.
            List<int> splitIndices = barIndices.OrderBy(i => i).ToList();
            ElementId currentElementId = rebarToSplit.Id;
            // Counts how many bars of the original set have already been cut off to the left, so
            // that original indices can be turned into indices within the current remainder.
            int barIndicesSplited = 0;
            // Holds the sets that make up one piece: just the element itself, or its whole splice
            // chain when the chain is split together. Its count tells how many leading ids of each
            // split result belong to the left piece.
            IList<Autodesk.Revit.DB.ElementId> spliceChainBefore = new List<Autodesk.Revit.DB.ElementId>() { elementToSplit };
            if (splitAllSetsInSpliceChain)
            {
                spliceChainBefore = RebarSpliceUtils.GetSpliceChain(rebarToSplit);
            }

            for (int iHandle = 0; iHandle < splitIndices.Count; iHandle++)
            {
                int barIndex = splitIndices[iHandle];
                // The element read on each pass is the right-hand remainder of the previous cut.
                // If that remainder has become a single bar, no further split is possible and the
                // loop stops.
                Rebar rebarToBeSplit = document.GetElement(currentElementId) as Rebar;

                if (rebarToBeSplit == null || rebarToBeSplit.LayoutRule == RebarLayoutRule.Single)
                {
                    break;
                }

                // Worked example: 10 bars split at {2, 5}. The first pass cuts at 2, giving 3 and
                // 7 bars, and barIndicesSplited becomes 3. The second pass cuts the 7-bar
                // remainder at 5 - 3 = 2, giving original bars 3..5 and 6..9.
                int barIndexToSplit = barIndex - barIndicesSplited;

                // An index at or past the last bar of the remainder would leave an empty right
                // piece. The remainder is therefore returned as the final piece, and any further
                // indices are ignored.
                if (barIndexToSplit >= rebarToBeSplit.NumberOfBarPositions - 1)
                {
                    ids.Add(rebarToBeSplit.Id);
                    return ids;
                }

                // The single-index overload returns the left piece's ids followed by the right
                // piece's ids: one each, or one per chain member when the chain is split.
                IList<ElementId> currentSplitRebarIds = SplitRebar(
                    document,
                    currentElementId,
                    barIndexToSplit,
                    constrainSplitSets, splitAllSetsInSpliceChain);

                // add command part
                for (int i = 0; i < spliceChainBefore.Count; i++)
                {
                    // Only the first spliceChainBefore.Count ids, which form the left piece, are
                    // added here. The right piece is either split further or added after the last
                    // cut.
                    if (currentSplitRebarIds != null && i < currentSplitRebarIds.Count)
                    {
                        ids.Add(currentSplitRebarIds[i]);
                    }
                }


                // prepare for further split
                if (iHandle < splitIndices.Count - 1 && currentSplitRebarIds.Count > spliceChainBefore.Count)
                {
                    // select split part of left rebar
                    currentElementId = currentSplitRebarIds[spliceChainBefore.Count];
                }
                else if (iHandle == splitIndices.Count - 1 && currentSplitRebarIds.Count > spliceChainBefore.Count)
                {
                    //last split - till the end
                    for (int iIncludeSplit = spliceChainBefore.Count; iIncludeSplit < currentSplitRebarIds.Count; iIncludeSplit++)
                    {
                        // On the last cut the right piece is not split again, so all of its ids
                        // are appended to complete the result.
                        ids.Add(currentSplitRebarIds[iIncludeSplit]);
                    }
                }

                // The left piece took barIndexToSplit + 1 bars, so the next original index is
                // reduced by that many.
                barIndicesSplited += barIndexToSplit + 1;
            }

            return ids;
        }

        /// <summary>
        /// Split on one place
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="elementToSplit">Id</param>
        /// <param name="barIndex">Index of a bar where rebar is splitted</param>
        /// <param name="constrainSplitSets">Constraint spleted sets</param>
        /// <param name="splitAllSetsInSpliceChain">Splice chain</param>
        /// <returns></returns>
        internal static IList<ElementId> SplitRebar(Document document,
                                                        ElementId elementToSplit,
                                                        int barIndex, bool constrainSplitSets, bool splitAllSetsInSpliceChain)
        {
            // Returns an empty list if the element is missing, is single-bar, or barIndex is the
            // last bar or beyond, since then no bar would remain on the right. Otherwise it
            // returns two ids (left, then right), or in chain mode the ids produced by re-splicing
            // both pieces.
            IList<ElementId> ids = new List<ElementId>();
            Rebar rebarToSplit = document.GetElement(elementToSplit) as Rebar;

            if (rebarToSplit == null ||
                rebarToSplit.LayoutRule == RebarLayoutRule.Single ||
                barIndex >= rebarToSplit.NumberOfBarPositions - 1)
            {
                return ids;
            }

            // spliceGeometries and spliceOptions are filled in parallel, one entry per distinct
            // splice joint in the chain. They are used after the split to splice the pieces again.
            IList<RebarSpliceGeometry> spliceGeometries = new List<RebarSpliceGeometry>();
            IList<RebarSpliceOptions> spliceOptions = new List<RebarSpliceOptions>();
            // check if obtained rebar is original one or splice was already done and we recivied united rebar
            // in some cases this code might also be neccessary for indexes
            IList<Autodesk.Revit.DB.ElementId> spliceChain = RebarSpliceUtils.GetSpliceChain(rebarToSplit);
            // A chain of one member is handled like a plain set, so chain mode needs at least two
            // members.
            bool splitAllSetsInChain = splitAllSetsInSpliceChain && spliceChain.Count > 1;

            if (splitAllSetsInChain)
            {
                for (int iRebar = 0; iRebar < spliceChain.Count; iRebar++)
                {
                    // Each member's start (0) and end (1) splices are read while the members are
                    // still separate, before they are united and the splices are removed below.
                    if (document.GetElement(spliceChain[iRebar]) is Rebar rebarInSpliceChain)
                    {
                        // start has index 0 end index 1
                        for (int iStartEnd = 0; iStartEnd < 2; iStartEnd++)
                        {
                            RebarSpliceGeometry geometry;
                            // to return a non-null object, the rebar element must have been created with splices
                            RebarSplice splice = rebarInSpliceChain.GetRebarSplice(iStartEnd);

                            if (splice != null)
                            {
                                geometry = splice.GetRebarSpliceGeometry();

                                // Only geometries that have both an origin and a normal can be
                                // compared and reapplied; all others are skipped.
                                if (geometry != null && geometry.IsValidObject &&
                                    geometry.SpliceOrigin != null && geometry.SpliceNormal != null)
                                {
                                    // Two neighbouring chain members can report the same joint,
                                    // once as one member's end and once as the next member's
                                    // start. Matching origin and normal within tolerance keeps
                                    // each joint only once.
                                    bool jointAlreadyExists = spliceGeometries
                                        .Any(existingGeo => existingGeo != null &&
                                                        existingGeo.SpliceOrigin != null &&
                                                        existingGeo.SpliceNormal != null &&
                                                        existingGeo.SpliceOrigin.IsAlmostEqualTo(geometry.SpliceOrigin) &&
                                                        existingGeo.SpliceNormal.IsAlmostEqualTo(geometry.SpliceNormal));
                                    if (jointAlreadyExists)
                                    {
                                        continue;
                                    }

                                    spliceOptions.Add(new RebarSpliceOptions(document, splice.SpliceTypeId, splice.SplicePosition));
                                    spliceGeometries.Add(geometry);
                                }
                            }
                        }
                    }
                }

                // must be splitted, otherwise first rebar in splice chain atthe desired place
                ElementId chainUnitedElementId = spliceChain[0];
                // unite all the sets into one set
                for (int kIndex = 1; kIndex < spliceChain.Count; kIndex++)
                {
                    ElementId idToUnite = spliceChain[kIndex];
                    // Each union folds the next member into the running result.
                    // chainUnitedElementId ends up as one set holding every bar of the chain, and
                    // the split index is then applied to that combined set.
                    chainUnitedElementId = RebarSpliceUtils.UnifyRebarsIntoOne(document, chainUnitedElementId, idToUnite);
                }

                // we must pass joined rebar, because original splitting algorithm would fail because number of bars would be big enough
                rebarToSplit = document.GetElement(chainUnitedElementId) as Rebar;
            }

            // clean splice, otherwise split methods fails
            for (int iRebarSplice = 0; iRebarSplice < 2; iRebarSplice++)
            {
                // 0 - start, 1 - end
                if (rebarToSplit.GetRebarSplice(iRebarSplice) != null)
                {
                    // Splices are removed from rebarToSplit before it is copied, so neither copy
                    // starts out with splices.
                    rebarToSplit.RemoveSplice(iRebarSplice);
                }
            }

            // Copying, trimming, annotation and constraint transfer, and deletion of the original
            // all run in this SubTransaction. The early exit below rolls it back.
            using (SubTransaction transaction = new SubTransaction(document))
            {
                transaction.Start();

                // Both copies sit at the original's place. The first becomes the left piece (bars
                // 0..barIndex) and the second the right piece (bars barIndex+1..end).
                IList<ElementId> newIds1 = ElementTransformUtils.CopyElement(document, rebarToSplit.Id, XYZ.Zero).ToList();
                IList<ElementId> newIds2 = ElementTransformUtils.CopyElement(document, rebarToSplit.Id, XYZ.Zero).ToList();

                Rebar currentRebar = null;
                Rebar newRebar = null;

                // CopyElement can return several ids, so the first id that resolves to a Rebar is
                // taken as the copy.
                foreach (ElementId id in newIds1)
                {
                    currentRebar = document.GetElement(id) as Rebar;
                    if (currentRebar != null)
                    {
                        break;
                    }
                }

                foreach (ElementId id in newIds2)
                {
                    newRebar = document.GetElement(id) as Rebar;
                    if (newRebar != null)
                    {
                        break;
                    }
                }

                if (currentRebar == null || newRebar == null)
                {
                    transaction.RollBack();
                    return ids;
                }

                // Every bar of both copies is made included and unmoved. The per-bar state can
                // then be set from the original at shifted indices without leftovers from the
                // copy.
                for (int i = 0; i < currentRebar.NumberOfBarPositions; i++)
                {
                    currentRebar.SetBarIncluded(true, i);
                    currentRebar.ResetMovedBarTransform(i);
                }

                for (int i = 0; i < newRebar.NumberOfBarPositions; i++)
                {
                    newRebar.SetBarIncluded(true, i);
                    newRebar.ResetMovedBarTransform(i);
                }

                // For layouts other than NumberWithSpacing, the left copy is shortened by moving
                // its out-of-plane extent handle back from the last bar to bar barIndex. The
                // vector is measured on the original, whose bar positions are unchanged.
                if (rebarToSplit.LayoutRule != RebarLayoutRule.NumberWithSpacing)
                {
                    RebarConstrainedHandle handleStart =
                        currentRebar.GetRebarConstraintsManager().GetAllHandles()
                            .Where(h => h.GetHandleType() == RebarHandleType.OutOfPlaneExtent).FirstOrDefault();

                    if (handleStart != null)
                    {
                        XYZ vecStart = GetPointOnBar(rebarToSplit, barIndex, 0) -
                                       GetPointOnBar(rebarToSplit, rebarToSplit.NumberOfBarPositions - 1, 0);
                        handleStart.Move(vecStart);
                    }
                }

                RebarConstrainedHandle planeHandle =
                    newRebar.GetRebarConstraintsManager().GetAllHandles()
                        .Where(h => h.GetHandleType() == RebarHandleType.RebarPlane)
                        .FirstOrDefault();

                if (planeHandle != null)
                {
                    // The right copy's plane is shifted by the distance from the original's bar 0
                    // to bar barIndex+1, so its first bar lands where the right piece begins.
                    XYZ planeOffset = GetPointOnBar(rebarToSplit, barIndex + 1, 0) - GetPointOnBar(rebarToSplit, 0, 0);

                    planeHandle.Move(planeOffset);
                }

                RebarConstrainedHandle barStartHandle =
                    newRebar.GetRebarConstraintsManager().GetAllHandles()
                        .Where(h => h.GetHandleType() == RebarHandleType.StartOfBar)
                        .FirstOrDefault();

                if (barStartHandle != null)
                {
                    // The start and end handles are then moved so that the right copy's bar 0
                    // endpoints (end 0 = start, end 1 = end) match those of original bar
                    // barIndex+1.
                    XYZ barStartOffset = GetPointOnBar(rebarToSplit, barIndex + 1, 0) -
                               GetPointOnBar(newRebar, 0, 0);
                    barStartHandle.Move(barStartOffset);
                }

                RebarConstrainedHandle barEndHandle =
                    newRebar.GetRebarConstraintsManager().GetAllHandles()
                        .Where(h => h.GetHandleType() == RebarHandleType.EndOfBar)
                        .FirstOrDefault();

                if (barEndHandle != null)
                {
                    XYZ barEndOffset = GetPointOnBar(rebarToSplit, barIndex + 1, 1) -
                               GetPointOnBar(newRebar, 0, 1);
                    barEndHandle.Move(barEndOffset);
                }


                // use structure utility to copy constraints
                transferConstraintsFromOriginalToSplit(currentRebar, rebarToSplit, RebarHandleType.OutOfPlaneExtent);

                // The left copy skips OutOfPlaneExtent and the right copy skips RebarPlane. These
                // are the handles each copy had moved for the split, so no constraint from the
                // original is copied onto them.
                transferConstraintsFromOriginalToSplit(newRebar, rebarToSplit, RebarHandleType.RebarPlane);



                // Example: 10 bars split at barIndex 3 give leftBarCount 4 and rightBarCount 10 -
                // 3 - 1 = 6.
                int leftBarCount = barIndex + 1;

                // enviroment might not support SetLayoutRule(RebarLayoutRule.Single, rightBarCount, 0.0);
                // so we will manualy change it with methods we know that should work in wider range of environments
                if (leftBarCount == 1)
                {
                    currentRebar.GetShapeDrivenAccessor().SetLayoutAsSingle();
                }
                // Only the NumberWithSpacing and FixedNumber layouts get an explicit bar count. A
                // piece made single just above skips this, because its rule is then no longer one
                // of them.
                if (currentRebar.LayoutRule == RebarLayoutRule.NumberWithSpacing || currentRebar.LayoutRule == RebarLayoutRule.FixedNumber)
                {
                    currentRebar.NumberOfBarPositions = leftBarCount;
                }

                // rightBarCount is taken from the original, since the copy's own count is the one
                // being changed.
                int rightBarCount = rebarToSplit.NumberOfBarPositions - barIndex - 1;
                if (rightBarCount == 1)
                {
                    newRebar.GetShapeDrivenAccessor().SetLayoutAsSingle();
                }
                if (newRebar.LayoutRule == RebarLayoutRule.NumberWithSpacing || newRebar.LayoutRule == RebarLayoutRule.FixedNumber)
                {
                    newRebar.NumberOfBarPositions = rightBarCount;
                }

                // The left piece keeps the original numbering, so its bar i takes the inclusion
                // and moved-bar transform of original bar i. The index check bounds the lookups
                // into the original.
                for (int i = 0; i < currentRebar.NumberOfBarPositions; i++)
                {
                    if (i < rebarToSplit.NumberOfBarPositions)
                    {
                        if (!ReinforcementUtils.IsBarIncluded(rebarToSplit, i))
                            currentRebar.SetBarIncluded(false, i);

                        currentRebar.MoveBarInSet(i, rebarToSplit.GetMovedBarTransform(i));
                    }
                }

                for (int i = 0; i < newRebar.NumberOfBarPositions; i++)
                {
                    if (i < rebarToSplit.NumberOfBarPositions)
                    {
                        // The right piece's bar i corresponds to original bar i + barIndex + 1.
                        // With barIndex 3, for example, its bar 0 copies original bar 4.
                        if (!ReinforcementUtils.IsBarIncluded(rebarToSplit, i + barIndex + 1))
                            newRebar.SetBarIncluded(false, i);

                        newRebar.MoveBarInSet(i, rebarToSplit.GetMovedBarTransform(i + barIndex + 1));
                    }
                }

                // Left piece first, right piece second. The multi-index caller and
                // applyOthersSetConstraintsToSplitedRebars both read the list in this order.
                ids.Add(currentRebar.Id);
                ids.Add(newRebar.Id);

                // Regenerating lets the trimmed copies take effect before annotations are moved
                // onto them.
                document.Regenerate();

                // transfer ownership of annotations referring to the split bar
                List<ElementId> splitRebarIds = new List<ElementId>();
                splitRebarIds.Add(rebarToSplit.Id);
                RebarSpliceUtils.TransferAnnotationsBetweenRebars(document, splitRebarIds, ids, true, false);

                // find the multi-reference annotations that refer the split rebars and add the new bars to their dimensioning list
                List<MultiReferenceAnnotation> multiRefTags = new List<MultiReferenceAnnotation>();
                // The original's dependent elements are gathered once and used twice: for
                // multi-reference tags here, and later for rebars constrained to the original.
                var dependentElementIds = ReinforcementUtils.GetAllDependentElements(document.GetElement(rebarToSplit.Id));
                foreach (ElementId dependentElementId in dependentElementIds)
                {
                    if (document.GetElement(dependentElementId) is MultiReferenceAnnotation tag)
                    {
                        multiRefTags.Add(tag);
                    }
                }

                // go over the multi-reference annotations
                foreach (var multiRefTag in multiRefTags)
                {
                    if (multiRefTag != null)
                    {
                        MultiReferenceAnnotationOptions multiRefTagOpts = multiRefTag.GetMultiReferenceAnnotationOptions();
                        // A tag with an empty element list is written back unchanged. Otherwise
                        // both new pieces are appended to the elements it dimensions.
                        var elementIds = multiRefTagOpts.GetElementsToDimension().ToList();
                        // if the dependent element is the rebar that was split, add the two new rebars to the element list
                        if (elementIds.Count > 0)
                        {
                            elementIds.Where(x => x == rebarToSplit.Id);
                            elementIds.AddRange(ids);
                        }
                        multiRefTagOpts.SetElementsToDimension(elementIds);
                        multiRefTag.SetMultiReferenceAnnotationOptions(multiRefTagOpts);
                    }
                }

                // Outside chain mode, the right piece's plane is tied to the left piece here. In
                // chain mode this is done below, on the re-spliced sets.
                if (constrainSplitSets && !splitAllSetsInChain)
                {
                    constraintSets(currentRebar, newRebar);
                }

                if (splitAllSetsInChain)
                {
                    // newIds collects every set produced by re-splicing. splitRebars keeps the
                    // first chain member of each piece so the two can be constrained together.
                    List<Autodesk.Revit.DB.ElementId> newIds = new List<Autodesk.Revit.DB.ElementId>();
                    List<Autodesk.Revit.DB.Structure.Rebar> splitRebars = new List<Autodesk.Revit.DB.Structure.Rebar>();
                    foreach (var id in ids)
                    {
                        // add geometry back to the recently sprited same-type rebars
                        IList<Autodesk.Revit.DB.ElementId> moreIds = RebarSpliceUtils.SpliceRebar(document, id, spliceOptions[0], spliceGeometries);
                        // Each piece is spliced again at all the stored joint geometries using the
                        // first stored options. Splice type and position are corrected per joint
                        // below.
                        newIds.AddRange(moreIds);
                        if (moreIds.Count > 1)
                        {
                            // More than one id means the piece was cut into a chain. Its first
                            // member yields the chain and the end at which the splices were
                            // placed.
                            spliceChain = RebarSpliceUtils.GetSpliceChain(document.GetElement(moreIds[0]) as Autodesk.Revit.DB.Structure.Rebar);
                            Autodesk.Revit.DB.Structure.Rebar splitRebarOfSet = document.GetElement(spliceChain[0]) as Autodesk.Revit.DB.Structure.Rebar;
                            splitRebars.Add(splitRebarOfSet);

                            // find index of actually splited end to get correct splicePosition and spliceType
                            int splitEndIndex = splitRebarOfSet.GetRebarSplice(0) != null ? 0 : splitRebarOfSet.GetRebarSplice(1) != null ? 1 : -1;

                            // set new spliceOptions
                            for (int ichain = 0; ichain < spliceChain.Count; ichain++)
                            {
                                Autodesk.Revit.DB.Structure.Rebar rebarInChain = document.GetElement(spliceChain[ichain]) as Autodesk.Revit.DB.Structure.Rebar;
                                if (rebarInChain != null)
                                {
                                    if (rebarInChain.GetRebarSplice(splitEndIndex) != null)
                                    {
                                        // Worked example: with three chain members and two stored
                                        // options, members 0 and 1 take options 0 and member 2
                                        // takes options 1. Math.Min keeps the index in range when
                                        // there are more members than options.
                                        int optionsIndex = ichain == 0 ? 0 : Math.Min(ichain - 1, spliceOptions.Count - 1);
                                        rebarInChain.GetRebarSplice(splitEndIndex).SplicePosition = spliceOptions[optionsIndex].SplicePosition;
                                        rebarInChain.GetRebarSplice(splitEndIndex).SpliceTypeId = spliceOptions[optionsIndex].SpliceTypeId;
                                    }
                                }
                            }
                        }
                    }

                    // In chain mode the returned ids are replaced by all the re-spliced sets, in
                    // the order the two pieces were processed.
                    ids.Clear();
                    foreach (var id in newIds)
                    {
                        ids.Add(id);
                    }

                    // The pieces are constrained only when both were turned into chains, using the
                    // first member of each.
                    if (constrainSplitSets && splitRebars.Count == 2)
                    {
                        constraintSets(splitRebars[0], splitRebars[1]);
                    }
                }

                // go over the rebars depending on the split rebar and update their constraints
                foreach (ElementId dependentElementId in dependentElementIds)
                {
                    // Rebars that depended on the original are retargeted to the new pieces while
                    // the original still exists, because their current constraints are matched
                    // against its id.
                    if (document.GetElement(dependentElementId) is Rebar dependentRebar)
                    {
                        applyOthersSetConstraintsToSplitedRebars(dependentRebar, rebarToSplit, ids);
                    }
                }

                // delete old rebar
                document.Delete(rebarToSplit.Id);
                // Deletion comes last because every earlier step reads the original's geometry,
                // constraints or dependents. Regenerating again settles the document before the
                // commit.
                document.Regenerate();

                transaction.Commit();
            }

            return ids;
        }

        /// <summary>
        /// Constrain sets
        /// </summary>
        /// <param name="firstRebar"></param>
        /// <param name="secondRebar"></param>
        public static void constraintSets(Rebar firstRebar, Rebar secondRebar)
        {
            // The second rebar's plane handle is constrained to the first rebar: to its plane when
            // the first is single-bar, otherwise to its out-of-plane extent. Binding is skipped
            // for NumberWithSpacing. Only the first fitting candidate is used, and if none fits,
            // nothing changes.
            RebarConstrainedHandle startHandleOnSeconRebar =
                secondRebar.GetRebarConstraintsManager().GetAllHandles()
                    .Where(h => h.GetHandleType() == RebarHandleType.RebarPlane)
                    .FirstOrDefault();

            IList<RebarConstraint> constraintAsStartOfFirstRebarAtTheSecondRebarStart =
                secondRebar.GetRebarConstraintsManager()
                    .GetConstraintCandidatesForHandle(startHandleOnSeconRebar,
                                                    firstRebar.Id);

            foreach (RebarConstraint constr in constraintAsStartOfFirstRebarAtTheSecondRebarStart)
            {
                if (firstRebar.LayoutRule == RebarLayoutRule.Single &&
                    constr.GetTargetRebarConstraintType() == TargetRebarConstraintType.RebarPlane ||
                    firstRebar.LayoutRule != RebarLayoutRule.Single &&
                    constr.GetTargetRebarConstraintType() == TargetRebarConstraintType.OutOfPlaneExtent)
                {
                    if (firstRebar.LayoutRule != RebarLayoutRule.NumberWithSpacing)
                    {
                        constr.SetToBindHandleWithTarget(true);
                    }

                    secondRebar.GetRebarConstraintsManager().SetPreferredConstraint(constr);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the start (end 0) or end (end 1) point of the bar at index as it sits in the
        /// set. The bar's first centerline curve is taken and moved by the bar's position
        /// transform.
        /// </summary>
        internal static XYZ GetPointOnBar(Rebar rebar, int index, int end)
        {
            Transform barLocation = rebar.GetShapeDrivenAccessor().GetBarPositionTransform(index);
            Autodesk.Revit.DB.Curve c = rebar.GetCenterlineCurves(false, true, true, MultiplanarOption.IncludeAllMultiplanarCurves, index)[0];

            return MathUtils.TransformCurve(c, barLocation).GetEndPoint(end);
        }

        public static void applyOthersSetConstraintsToSplitedRebars(Rebar currentRebar,
        Rebar originalRebar,
        IList<Autodesk.Revit.DB.ElementId> splitedRebars)
        {
            // For each handle of currentRebar whose current constraint targets originalRebar, a
            // plane target is retargeted to splitedRebars[0] and an out-of-plane extent target to
            // splitedRebars[1]. In a two-piece result these are the left and right pieces.
            RebarConstraintsManager currentCm = currentRebar.GetRebarConstraintsManager();
            IList<RebarConstrainedHandle> currentHandles = currentCm.GetAllConstrainedHandles();

            foreach (var handle in currentHandles)
            {
                RebarConstraint constr = currentCm.GetCurrentConstraintOnHandle(handle);

                if (constr.GetConstraintType() == RebarConstraintType.ToOtherRebar
                    && constr.GetTargetElement().Id == originalRebar.Id)
                {
                    if (constr.GetTargetRebarConstraintType() == TargetRebarConstraintType.RebarPlane)
                    {
                        IList<RebarConstraint> candidates =
                            currentCm.GetConstraintCandidatesForHandle(handle, splitedRebars[0]);

                        foreach (RebarConstraint candidate in candidates)
                        {
                            if (candidate.GetTargetRebarConstraintType() ==
                                TargetRebarConstraintType.RebarPlane)
                            {
                                // Binding and clear bar spacing are copied from the old
                                // constraint, and clear spacing only for candidates that do not
                                // constrain rebar ends. Only the first candidate of the matching
                                // target type is chosen.
                                candidate.SetToBindHandleWithTarget(constr.IsBindingHandleWithTarget());

                                if (!candidate.ConstrainsRebarEnds())
                                {
                                    candidate.SetToUseClearBarSpacing(constr.IsUsingClearBarSpacing());
                                }

                                currentCm.SetPreferredConstraint(candidate);
                                break;
                            }
                        }
                    }

                    if (constr.GetTargetRebarConstraintType() == TargetRebarConstraintType.OutOfPlaneExtent)
                    {
                        IList<RebarConstraint> candidatesOnTop =
                            currentCm.GetConstraintCandidatesForHandle(handle, splitedRebars[1]);

                        foreach (RebarConstraint candidate in candidatesOnTop)
                        {
                            if (candidate.GetTargetRebarConstraintType() ==
                                TargetRebarConstraintType.OutOfPlaneExtent)
                            {
                                // Binding is not copied when the original used NumberWithSpacing,
                                // the same rule constraintSets applies to that layout.
                                if (originalRebar.LayoutRule != RebarLayoutRule.NumberWithSpacing)
                                {
                                    candidate.SetToBindHandleWithTarget(constr.IsBindingHandleWithTarget());
                                }

                                if (!candidate.ConstrainsRebarEnds())
                                {
                                    candidate.SetToUseClearBarSpacing(constr.IsUsingClearBarSpacing());
                                }

                                currentCm.SetPreferredConstraint(candidate);
                                break;
                            }
                        }
                    }
                }
            }
        }

        // disable warning, pleas keep way how is this written to make comparison with original method easier
#pragma warning disable IDE0090 // Use 'new(...)'
        public static void transferConstraintsFromOriginalToSplit(Rebar newRebar, Rebar originalRebar, RebarHandleType skipHandle)
#pragma warning restore IDE0090 // Use 'new(...)'
        {

            // Copies the original's current constraints onto handles of newRebar that have the
            // same type, except handles whose type is skipHandle.
            RebarConstraintsManager newCm = newRebar.GetRebarConstraintsManager();
            RebarConstraintsManager origCm = originalRebar.GetRebarConstraintsManager();
            IList<RebarConstrainedHandle> origHandles = origCm.GetAllConstrainedHandles();
            IList<RebarConstrainedHandle> newHandles = newCm.GetAllHandles();

            foreach (RebarConstrainedHandle origHandle in origHandles)
            {
                if (origHandle.GetHandleType() != skipHandle)
                {
                    // A handle with no preferred constraint on the original is skipped.
                    RebarConstraint origConstr = origCm.GetPreferredConstraintOnHandle(origHandle);
                    if (origConstr != null)
                    {
                        RebarHandleType originalHandleType = origHandle.GetHandleType();

                        RebarConstrainedHandle newHandle = newHandles.Where(h => h.GetHandleType() == originalHandleType).FirstOrDefault();
                        if (newHandle != null)
                        {
                            RebarConstraint constraintOnHandle = origCm.GetCurrentConstraintOnHandle(origHandle);

                            // Surface constraints and constraints without a target element are
                            // skipped. For the rest, candidates toward the same target are
                            // searched, and the one FindMatchingTargetConstraint returns becomes
                            // preferred; if it returns none, the handle is left as it is.
                            if (constraintOnHandle != null && !constraintOnHandle.IsToSurface() && constraintOnHandle.GetTargetElement() != null)
                            {
                                IList<RebarConstraint> candidates = newCm.GetConstraintCandidatesForHandle(newHandle, constraintOnHandle.GetTargetElement().Id);

                                RebarConstraint matching = ReinfUtilitiesWrapper.FindMatchingTargetConstraint(constraintOnHandle, candidates);
                                if (matching != null)
                                {
                                    newCm.SetPreferredConstraint(matching);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
