/*
 * Overrides Revit's built-in text-note align and distribute commands with handlers that move every
 * selected annotation. At startup each command id that is found gets a CanExecute check and an
 * Executed handler. The handlers take the active UI document from the sender and call Align with
 * one of six align types, or Distribute with a direction. Both methods read each element's
 * outline, convert its corners from model space into the active view's crop-box coordinates and
 * compute a per-element offset there. They then convert that offset back to model space and move
 * the elements inside one transaction that is rolled back if any move fails.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Exceptions;

namespace AlignMultipleAnnotations
{
    /// <summary>
    /// Registered as a Revit external application; it keeps no state between commands, so each
    /// command reads the current selection afresh.
    /// </summary>
    public class AlignMultipleText : IExternalApplication
    {
        /// <summary>
        /// A lookup may return null when the running Revit has no command with that id; that
        /// binding is then skipped and the others still register. All six align bindings share
        /// MultiAlignCanExecute, and the two distribute bindings share DistributeCanExecute.
        /// </summary>
        public Result OnStartup(UIControlledApplication uiApp)
        {
            RevitCommandId commandIdLeft = RevitCommandId.LookupCommandId("ID_TEXTNOTE_LEFT_ALIGN");
            if (commandIdLeft != null)
            {
                var commandBindingLeft = uiApp.CreateAddInCommandBinding(commandIdLeft);
                commandBindingLeft.CanExecute += MultiAlignCanExecute;
                commandBindingLeft.Executed += LeftAlignExecuted;
            }

            RevitCommandId commandIdCenterHor = RevitCommandId.LookupCommandId("ID_TEXTNOTE_CENTER_HOR_ALIGN");
            if (commandIdCenterHor != null)
            {
                var commandBindingCenterHor = uiApp.CreateAddInCommandBinding(commandIdCenterHor);
                commandBindingCenterHor.CanExecute += MultiAlignCanExecute;
                commandBindingCenterHor.Executed += CenterHorAlignExecuted;
            }

            RevitCommandId commandIdRight = RevitCommandId.LookupCommandId("ID_TEXTNOTE_RIGHT_ALIGN");
            if (commandIdRight != null)
            {
                var commandBindingRight = uiApp.CreateAddInCommandBinding(commandIdRight);
                commandBindingRight.CanExecute += MultiAlignCanExecute;
                commandBindingRight.Executed += RightAlignExecuted;
            }

            RevitCommandId commandIdTop = RevitCommandId.LookupCommandId("ID_TEXTNOTE_TOP_ALIGN");
            if (commandIdTop != null)
            {
                var commandBindingTop = uiApp.CreateAddInCommandBinding(commandIdTop);
                commandBindingTop.CanExecute += MultiAlignCanExecute;
                commandBindingTop.Executed += TopAlignExecuted;
            }

            RevitCommandId commandIdCenterVert = RevitCommandId.LookupCommandId("ID_TEXTNOTE_CENTER_VERT_ALIGN");
            if (commandIdCenterVert != null)
            {
                var commandBindingCenterVert = uiApp.CreateAddInCommandBinding(commandIdCenterVert);
                commandBindingCenterVert.CanExecute += MultiAlignCanExecute;
                commandBindingCenterVert.Executed += CenterVertAlignExecuted;
            }

            RevitCommandId commandIdBottom = RevitCommandId.LookupCommandId("ID_TEXTNOTE_BOTTOM_ALIGN");
            if (commandIdBottom != null)
            {
                var commandBindingBottom = uiApp.CreateAddInCommandBinding(commandIdBottom);
                commandBindingBottom.CanExecute += MultiAlignCanExecute;
                commandBindingBottom.Executed += BottomAlignExecuted;
            }

            RevitCommandId commandIdVertDistribute = RevitCommandId.LookupCommandId("ID_TEXTNOTE_VERT_DISTRIBUTE");
            if (commandIdVertDistribute != null)
            {
                var commandBindingVertDistribute = uiApp.CreateAddInCommandBinding(commandIdVertDistribute);
                commandBindingVertDistribute.CanExecute += DistributeCanExecute;
                commandBindingVertDistribute.Executed += VerticalDistributeExecuted;
            }

            RevitCommandId commandIdHorDistribute = RevitCommandId.LookupCommandId("ID_TEXTNOTE_HOR_DISTRIBUTE");
            if (commandIdHorDistribute != null)
            {
                var commandBindingHorDistribute = uiApp.CreateAddInCommandBinding(commandIdHorDistribute);
                commandBindingHorDistribute.CanExecute += DistributeCanExecute;
                commandBindingHorDistribute.Executed += HorizontalDistributeExecuted;
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Leaves the align commands enabled with any selection, including an empty one; Align
        /// itself returns early when nothing is selected and quits on an unsupported element.
        /// </summary>
        private void MultiAlignCanExecute(object sender, Autodesk.Revit.UI.Events.CanExecuteEventArgs e)
        {
            e.CanExecute = true;
            e.IsAllowedInEditMode = true;
        }

        /// <summary>
        /// Enables distributing only when more than two elements are selected, since with two or
        /// fewer there is no middle element to move. Any other state, including a sender that is
        /// not a UIApplication, disables the command and its use in edit mode.
        /// </summary>
        private void DistributeCanExecute(object sender, Autodesk.Revit.UI.Events.CanExecuteEventArgs e)
        {
            if (sender is UIApplication uiApp && uiApp.ActiveUIDocument != null)
            {
                ICollection<ElementId> selection = uiApp.ActiveUIDocument.Selection.GetElementIds();
                if (selection != null && selection.Count > 2)
                {
                    e.CanExecute = true;
                    e.IsAllowedInEditMode = true;
                    return;
                }
            }

            e.CanExecute = false;
            e.IsAllowedInEditMode = false;
        }

        /// <summary>
        /// Each Executed handler only maps its command to an AlignType or a direction; if the
        /// sender is not a UIApplication, nothing happens.
        /// </summary>
        private void LeftAlignExecuted(object sender, Autodesk.Revit.UI.Events.ExecutedEventArgs e)
        {
            if (sender is UIApplication uiApp)
            {
                Align(uiApp.ActiveUIDocument, AlignType.Left);
            }
        }

        private void CenterHorAlignExecuted(object sender, Autodesk.Revit.UI.Events.ExecutedEventArgs e)
        {
            if (sender is UIApplication uiApp)
            {
                Align(uiApp.ActiveUIDocument, AlignType.CenterHor);
            }
        }

        private void RightAlignExecuted(object sender, Autodesk.Revit.UI.Events.ExecutedEventArgs e)
        {
            if (sender is UIApplication uiApp)
            {
                Align(uiApp.ActiveUIDocument, AlignType.Right);
            }
        }

        private void TopAlignExecuted(object sender, Autodesk.Revit.UI.Events.ExecutedEventArgs e)
        {
            if (sender is UIApplication uiApp)
            {
                Align(uiApp.ActiveUIDocument, AlignType.Top);
            }
        }

        private void CenterVertAlignExecuted(object sender, Autodesk.Revit.UI.Events.ExecutedEventArgs e)
        {
            if (sender is UIApplication uiApp)
            {
                Align(uiApp.ActiveUIDocument, AlignType.CenterVert);
            }
        }

        private void BottomAlignExecuted(object sender, Autodesk.Revit.UI.Events.ExecutedEventArgs e)
        {
            if (sender is UIApplication uiApp)
            {
                Align(uiApp.ActiveUIDocument, AlignType.Bottom);
            }
        }

        private void VerticalDistributeExecuted(object sender, Autodesk.Revit.UI.Events.ExecutedEventArgs e)
        {
            if (sender is UIApplication uiApp)
            {
                Distribute(uiApp.ActiveUIDocument, DistributeDirection.Vertical);
            }
        }

        private void HorizontalDistributeExecuted(object sender, Autodesk.Revit.UI.Events.ExecutedEventArgs e)
        {
            if (sender is UIApplication uiApp)
            {
                Distribute(uiApp.ActiveUIDocument, DistributeDirection.Horizontal);
            }
        }

        public Result OnShutdown(UIControlledApplication uiApp)
        {
            return Result.Succeeded;
        }
        /// <summary>
        /// Left, CenterHor and Right compare X coordinates, and the other three compare Y. An
        /// unlisted value posts PostInHouseDbgWarn and falls back to Horizontal instead of
        /// throwing.
        /// </summary>
        public AlignDirection GetAlignDirectionFromType(AlignType alignType)
        {
            switch (alignType)
            {
                case AlignType.Left:
                case AlignType.CenterHor:
                case AlignType.Right:
                    return AlignDirection.Horizontal;
                case AlignType.Top:
                case AlignType.CenterVert:
                case AlignType.Bottom:
                    return AlignDirection.Vertical;
                default:
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Unknown alignType", "Sam Doe", "2023/05/23");
                    return AlignDirection.Horizontal;
            }

        }

        /// <summary>
        /// Aligns the selected annotations to a common edge or center line in the active view.
        /// Every element must pass ElementSupportsMultiAlign and yield an outline; otherwise the
        /// method returns before opening a transaction, so nothing moves.
        /// </summary>
        public void Align(UIDocument uiDoc, AlignType alignType)
        {
            var alignDirection = GetAlignDirectionFromType(alignType);

            // Get references to elements from selected ids
            ICollection<ElementId> elementIds = uiDoc.Selection.GetElementIds();
            // An empty selection is a no-op.
            if (elementIds.Count == 0)
            {
                return;
            }
            Autodesk.Revit.DB.Document doc = uiDoc.Document;

            // Get transform to use when accessing the annotation crop region in the view
            if (uiDoc.ActiveView == null)
            {
                // Throws instead of returning, so the caller sees the failure.
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("There is no active view.");
            }
            // The crop box transform maps view coordinates to model coordinates. Its inverse is
            // used below to read corners in the view's X and Y, and the transform itself turns
            // view-space offsets back into model vectors.
            Autodesk.Revit.DB.Transform transform = uiDoc.ActiveView.CropBox.Transform;
            // The index in elements is reused for corners, distances and dists, so these lists
            // stay parallel in selection order.
            List<Element> elements = elementIds.Select(id => doc.GetElement(id)).ToList();

            IList<IList<Autodesk.Revit.DB.XYZ>> corners = new List<IList<Autodesk.Revit.DB.XYZ>>();

            foreach (var it in elements)
            {
                if (!AnnotationMultipleAlignmentUtils.ElementSupportsMultiAlign(it))
                {
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Not all elements selected are alignable", "Kim Roe", "2023/10/03");
                    return;
                }

                // An ArgumentException while reading one outline aborts the whole command with a
                // warning instead of skipping that element.
                try
                {
                    IList<Autodesk.Revit.DB.XYZ> outline = AnnotationMultipleAlignmentUtils.GetAnnotationOutlineWithoutLeaders(it);
                    List<Autodesk.Revit.DB.XYZ> viewCorners = outline.Select(corner => transform.Inverse.OfPoint(corner)).ToList();
                    corners.Add(viewCorners);
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException)
                {
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Failed to retreive BBox corners for element", "Kim Roe", "2023/10/04");
                    return;
                }
            }


            // Select the coordinate used to determine the distance needed to move elements to get them aligned
            IEnumerable<IEnumerable<double>> otherDirectionCoords;
            if (alignDirection == AlignDirection.Horizontal)
            {
                // Horizontal alignment works on each note's view X values and vertical alignment
                // on its Y values. The result stays lazy and is enumerated again on each use
                // below.
                otherDirectionCoords = corners.Select(note => note.Select(corner => corner.X));
            }
            else if (alignDirection == AlignDirection.Vertical)
            {
                otherDirectionCoords = corners.Select(note => note.Select(corner => corner.Y));
            }
            else
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Unknown alignDirection", "Sam Doe", "2023/05/23");
                return;

            }

            // Determine which function to call on the line selected for alignment
            Func<IEnumerable<double>, double> funcToApply;
            // The same function picks each element's own reference value and also the shared line.
            // Left and Bottom use the smallest value, Right and Top the largest, and the centers
            // use the midpoint of min and max.
            switch (alignType)
            {
                case AlignType.Left:
                case AlignType.Bottom:
                    funcToApply = list => list.Min();
                    break;
                case AlignType.CenterHor:
                case AlignType.CenterVert:
                    funcToApply = list => (list.Max() + list.Min()) / 2;
                    break;
                case AlignType.Right:
                case AlignType.Top:
                    funcToApply = list => list.Max();
                    break;
                default:
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Unknown alignType", "Sam Doe", "2023/05/23");
                    return;
            }

            // Determine the line to align to based on the funcToApply and the selected coordinates 
            var numDefininglineToAlignTo = funcToApply(otherDirectionCoords.Select(corners => funcToApply(corners)));

            // Distance of each annotation from the line to align to
            var distances = otherDirectionCoords.Select(corners => funcToApply(corners) - numDefininglineToAlignTo).ToList();

            // Set the vector values depending on the align type
            List<Autodesk.Revit.DB.XYZ> dists;
            if (alignDirection == AlignDirection.Horizontal)
            {
                // The sign is flipped so each note moves toward the line: an offset of -3 moves
                // the note whose left edge is at 5 over to 2. Offsets stay on the view's X or Y
                // axis only, with the other components set to zero.
                dists = distances.Select(dist => new Autodesk.Revit.DB.XYZ(-1 * dist, 0, 0)).ToList();
            }
            else if (alignDirection == AlignDirection.Vertical)
            {
                dists = distances.Select(dist => new Autodesk.Revit.DB.XYZ(0, -1 * dist, 0)).ToList();
            }
            else
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Unknown alignDirection", "Sam Doe", "2023/05/23");
                return;
            }

            using Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(doc);
            // All moves share one transaction, so a failure on any element undoes the moves
            // already made; the using declaration disposes the transaction when the method exits.
            transaction.Start(Properties.Resources.String_AlignMultipleAnnotations);
            // Move the annotations by applying the difference and the transform vector
            for (int i = 0; i < elements.Count(); i++)
            {
                try
                {
                    // The view-space offset is turned into a model-space vector before the element
                    // is moved.
                    AnnotationMultipleAlignmentUtils.MoveWithAnchoredLeaders(elements[i], transform.OfVector(dists[i]));
                }
                catch (Autodesk.Revit.Exceptions.ApplicationException e)
                {
                    // An InvalidOperationException is rolled back without a warning; other Revit
                    // application exceptions first post their message when it is not null.
                    if (e is not Autodesk.Revit.Exceptions.InvalidOperationException)
                    {
                        if (e.Message != null)
                        {
                            Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Kim Roe", "2023/10/04");
                        }
                    }
                    transaction.RollBack();
                    return;
                }
            }

            transaction.Commit();
        }
        /// <summary>
        /// Spaces the selected annotations evenly along one view axis while the outermost two stay
        /// where they are. Elements are ordered by their lower edge, so the first and last in that
        /// order fix the total span, and only the ones between them are moved.
        /// </summary>
        public void Distribute(UIDocument uiDoc, DistributeDirection distributeDirection)
        {
            // A null UI document or document ends the command without any change.
            if (uiDoc == null)
            {
                return;
            }
            Autodesk.Revit.DB.Document doc = uiDoc.Document;
            if (doc == null)
            {
                return;
            }

            // Get references to elements from selected ids
            ICollection<ElementId> elementIds = uiDoc.Selection.GetElementIds();

            // Get transform to use when accessing the annotation crop region in the view
            if (uiDoc.ActiveView == null)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("There is no active view.");
            }

            Autodesk.Revit.DB.Transform viewToModelTransform = uiDoc.ActiveView.CropBox.Transform;
            // Model-to-view is used to measure extents, and view-to-model turns the computed
            // offsets back into model vectors.
            Autodesk.Revit.DB.Transform modelToViewTransform = viewToModelTransform.Inverse;

            List<IList<Autodesk.Revit.DB.XYZ>> corners = new();
            foreach (ElementId eid in elementIds)
            {
                Element element = doc.GetElement(eid);
                // One unsupported element, or an outline that can't be read, stops the command
                // before any transaction starts.
                if (!AnnotationMultipleAlignmentUtils.ElementSupportsMultiAlign(element))
                {
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Selected elements can not be distributed", "Lee Poe", "2023/10/29");
                    return;
                }

                try
                {
                    IList<Autodesk.Revit.DB.XYZ> outline = AnnotationMultipleAlignmentUtils.GetAnnotationOutlineWithoutLeaders(element);
                    corners.Add(outline);
                }
                catch (Autodesk.Revit.Exceptions.ArgumentException)
                {
                    Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn("Failed to retreive BBox corners for element", "Kim Roe", "2023/10/04");
                    return;
                }
            }

            // For each element: convert its corners to view coordinates, keep Y for vertical or X
            // for horizontal, then reduce them to the min and max along that axis.
            var minsMaxs = corners
                .Select(a => a.ToList()
                .Select(cornerPoint => modelToViewTransform.OfPoint(cornerPoint)).ToList())
                .Select(
                    a => a.Select(
                        cornerPoint => (distributeDirection == DistributeDirection.Vertical) ? cornerPoint.Y : cornerPoint.X).ToList())
                .Select(a => new { Min = a.Min(), Max = a.Max() });

            // Zip pairs each extent with its id by position, relying on corners having been built
            // in the same order as elementIds. Sorting by Min then orders the elements along the
            // axis.
            var annos = minsMaxs.Zip(elementIds, (a, id) => new { Min = a.Min, Max = a.Max, Id = id })
                                .OrderBy(a => a.Min).ToList();

            double totalSpan = annos.Last().Max - annos.First().Min;
            // totalHeight is the sum of all extents along the chosen axis, whichever axis that is.
            // totalSpan runs from the lowest min to the max of the element with the highest min.
            double totalHeight = annos.Sum(a => a.Max - a.Min);

            // With fewer than three elements, the method returns before any move.
            if(annos.Count < 3)
            {
                return;
            }

            // Example: extents [0,2], [3,4] and [10,12] give a span of 12, a height of 5 and a gap
            // of (12-5)/2 = 3.5.
            double gap = (totalSpan - totalHeight) / (annos.Count - 1);

            // Each element's target min is the previous target min plus the previous extent plus
            // the gap. In the example the targets are 0, 5.5 and 10, so the distances are 0, 2.5
            // and 0. The middle note moves up 2.5 to span 5.5 to 6.5, leaving 3.5 on each side.
            double nextMin = annos.First().Min;
            List<(double distance, ElementId id)> distances = new();
            foreach(var anno in annos)
            {
                double distance = nextMin - anno.Min;
                distances.Add((distance, anno.Id));
                double span = anno.Max - anno.Min;
                nextMin += span;
                nextMin += gap;
            }

            // Each distance is placed on the chosen view axis, then converted to a model-space
            // vector with the crop box transform.
            var vectors = distances.Select(tx => new
            {
                tx.id,
                delta = (distributeDirection == DistributeDirection.Vertical) ? new Autodesk.Revit.DB.XYZ(0, tx.distance, 0) : new Autodesk.Revit.DB.XYZ(tx.distance, 0, 0)
            }).Select(tx => new
            {
                tx.id,
                delta = viewToModelTransform.OfVector(tx.delta)
            }).ToList();

            using Autodesk.Revit.DB.Transaction transaction = new Autodesk.Revit.DB.Transaction(doc);
            transaction.Start(Properties.Resources.String_DistributeMultipleAnnotations);
            // Skip and Take leave out the first and last elements in sorted order. Zero-length
            // deltas are skipped, so elements already in place are not touched.
            foreach(var vector in vectors.Skip(1).Take(vectors.Count - 2))
            {
                if (vector.delta.IsZeroLength())
                {
                    continue;
                }
                Element element = doc.GetElement(vector.id);
                try
                {
                    AnnotationMultipleAlignmentUtils.MoveWithAnchoredLeaders(element, vector.delta);
                }
                catch (Autodesk.Revit.Exceptions.ApplicationException e)
                {
                    if (e is not Autodesk.Revit.Exceptions.InvalidOperationException)
                    {
                        if (e.Message != null)
                        {
                            Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Kim Roe", "2023/10/04");
                        }
                    }

                    // Any failed move rolls back the moves already made in this transaction.
                    transaction.RollBack();
                    return;
                }
            }
            transaction.Commit();
        }
    }
}
