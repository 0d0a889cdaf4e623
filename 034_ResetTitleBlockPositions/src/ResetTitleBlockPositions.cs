/*
 * Rebinds Revit's built-in command that resets sheet title block positions, so that the command
 * runs this add-in's logic. OnStartup looks the command up by name and attaches a CanExecute
 * handler and an Executed handler. CanExecute enables the command in project documents when a
 * sheet view is active with nothing selected, or when the selection holds a title block or a
 * sheet. Executed collects the affected title blocks and, in one transaction, un-mirrors them,
 * clears their rotation and moves each insertion point to the origin. Unpinner clears an element's
 * Pinned flag for the span of a using block and then restores it.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI.Events;
#endregion

namespace ResetTitleBlockPositions
{
    [Autodesk.Revit.Attributes.TransactionAttribute(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class ResetTitleBlockPositions : Autodesk.Revit.UI.IExternalApplication
    {
        public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication uiApp)
        {
            // If no command has this name, nothing is bound, and startup still reports success.
            var cmdIdReset = Autodesk.Revit.UI.RevitCommandId.LookupCommandId("ID_RESET_SHEET_TITLE_BLOCK_POSITIONS");
            if (null != cmdIdReset)
            {
                var cmdReset = uiApp.CreateAddInCommandBinding(cmdIdReset);
                cmdReset.CanExecute += CanExecute;
                cmdReset.Executed += Executed;
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        private void CanExecute(object sender, CanExecuteEventArgs e)
        {
            var canExecute = true;
            // When the sender is not a UIApplication, the command stays enabled by default.
            if (sender is Autodesk.Revit.UI.UIApplication uiApp)
            {
                canExecute = CanResetTitleBlock(uiApp.ActiveUIDocument);
            }
            e.CanExecute = canExecute;
        }

        private void Executed(object sender, Autodesk.Revit.UI.Events.ExecutedEventArgs e)
        {
            // The boolean returned by ResetTitleBlocks is not used here.
            if (sender is Autodesk.Revit.UI.UIApplication uiApp)
            {
                ResetTitleBlocks(uiApp.ActiveUIDocument);
            }
        }

        public Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication uiApp)
        {
            return Autodesk.Revit.UI.Result.Succeeded;
        }

        /// <summary>
        /// Returns false for family documents. With an empty selection, it returns true only if the
        /// active view is a ViewSheet. Otherwise, it returns true on the first non-null selected
        /// element in the title block or sheet category, so selecting a wall and a sheet is enough.
        /// </summary>
        public bool CanResetTitleBlock(Autodesk.Revit.UI.UIDocument uiDoc)
        {
            var doc = uiDoc.Document;
            if (doc.IsFamilyDocument)
            {
                return false;
            }
            var selIds = uiDoc.Selection.GetElementIds();
            if (selIds.Count < 1)
            {
                if (uiDoc.ActiveView is Autodesk.Revit.DB.ViewSheet)
                {
                    return true;
                }
            }
            else
            {
                var selElems = selIds.Select(id => doc.GetElement(id)).ToList();
                // multiple selected.
                foreach (var selElem in selElems)
                {
                    if (selElem is not null)
                    {
                        var catId = selElem.Category.BuiltInCategory;
                        if ((catId == Autodesk.Revit.DB.BuiltInCategory.OST_TitleBlocks)
                            || (catId == Autodesk.Revit.DB.BuiltInCategory.OST_Sheets))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Retrieves the first title block found in the provided design sheet element assuming it is a ViewSheet.
        /// </summary>
        /// <param name="elemSheet">The <see cref="Autodesk.Revit.DB.Element"/> element assumed to 
        /// be a <see cref="Autodesk.Revit.DB.ViewSheet">ViewSheet</see>.</param>
        /// <returns>The first found <see cref="Autodesk.Revit.DB.FamilyInstance">titleblock 
        /// instance</see> within the provided sheet.</returns>
        private static Autodesk.Revit.DB.FamilyInstance GetTitleBlockFromSheet(Autodesk.Revit.DB.Element elemSheet)
        {
            // Any element that is not a ViewSheet gives null. The as cast also gives null when the
            // sheet's title block id does not resolve to a FamilyInstance.
            if (elemSheet is not Autodesk.Revit.DB.ViewSheet sheetView)
            {
                return null;
            }
            return elemSheet.Document.GetElement(sheetView.SheetTitleBlockId) as Autodesk.Revit.DB.FamilyInstance;
        }

        /// <summary>
        /// Returns true when there is nothing to reset or when the changes are committed. Returns
        /// false only when a Revit ApplicationException causes a rollback.
        /// </summary>
        public static bool ResetTitleBlocks(Autodesk.Revit.UI.UIDocument uiDoc)
        {
            var selId = uiDoc.Selection.GetElementIds();
            var doc = uiDoc.Document;
            var tblocks = new List<Autodesk.Revit.DB.FamilyInstance>();
            var selElements = selId.Select(id => doc.GetElement(id)).ToList();
            // With no selection, only the active view's title block is used, and the loop below
            // runs zero times.
            if (selElements.Count < 1)
            {
                // no selection; use ActiveView.
                var tblock = GetTitleBlockFromSheet(uiDoc.ActiveView);
                if (tblock is not null)
                {
                    tblocks.Add(tblock);
                }
            }
            foreach (var elem in selElements)
            {
                if (elem is not null)
                {
                    // Selected title blocks are taken directly. Selected sheets contribute the
                    // title block reported by the sheet. Elements in other categories are skipped.
                    if (elem.Category.BuiltInCategory == Autodesk.Revit.DB.BuiltInCategory.OST_TitleBlocks)
                    {
                        if (elem is Autodesk.Revit.DB.FamilyInstance titleBlock)
                        {
                            tblocks.Add(titleBlock);
                        }
                    }
                    else if (elem.Category.BuiltInCategory == Autodesk.Revit.DB.BuiltInCategory.OST_Sheets)
                    {
                        // this is a sheet; find its title block.
                        var tblock = GetTitleBlockFromSheet(elem);
                        if (tblock is not null)
                        {
                            tblocks.Add(tblock);
                        }
                    }
                }
            }
            // No transaction is opened when nothing was collected, and the method still reports
            // success.
            if (tblocks.Count < 1)
            {
                // neither a titleblock nor a sheet; someone is not listening.
                return true;
            }
            using (var tx = new Autodesk.Revit.DB.Transaction(doc))
            {
                tx.Start(Properties.Resources.String_ResetTitleBlockPositions);
                // Only Revit ApplicationException is caught. Any other exception leaves the using
                // block without a Commit.
                try
                {
                    foreach (var titleBlock in tblocks)
                    {
                        if (titleBlock is not null)
                        {
                            // Pinned is cleared before the mirror, rotate and move edits. It is
                            // restored when the block ends, inside the still-open transaction.
                            using (new Unpinner(titleBlock))
                            {
                                if (titleBlock.Mirrored)
                                {
                                    var tbe = new List<Autodesk.Revit.DB.ElementId>() { titleBlock.Id };
                                    // Mirrors about the plane through the origin with normal
                                    // BasisX, without making a copy. This flips the X coordinate,
                                    // so a block at (2, 1) lands at (-2, 1), which the move step
                                    // below then resets.
                                    Autodesk.Revit.DB.ElementTransformUtils.MirrorElements(doc,
                                        tbe,
                                        Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(Autodesk.Revit.DB.XYZ.BasisX, Autodesk.Revit.DB.XYZ.Zero),
                                        false);
                                }
                                if (titleBlock.Location is Autodesk.Revit.DB.LocationPoint lp)
                                {
                                    // The near-zero tolerance avoids issuing a rotation for
                                    // negligible angles.
                                    if (!Autodesk.Revit.DB.MathComparisonUtils.IsAlmostEqual(0.0, lp.Rotation))
                                    {
                                        // reset rotation: rotate counter, or negative to ActiveView.
                                        var rot = lp.Rotation * -1.0;
                                        // Rotates about a vertical axis through the insertion
                                        // point by the negated angle. For example, a Rotation of
                                        // 0.5 rad gets a turn of -0.5 rad, which leaves the angle
                                        // at 0 and the point unchanged.
                                        lp.Rotate(Autodesk.Revit.DB.Line.CreateBound(lp.Point, lp.Point + Autodesk.Revit.DB.XYZ.BasisZ), rot);
                                    }
                                    if (!lp.Point.IsZeroLength())
                                    {
                                        // reset location: move counter, or negative to ActiveView.
                                        lp.Move(lp.Point * -1.0);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Autodesk.Revit.Exceptions.ApplicationException)
                {
                    // Failed to update something; do nothing.
                    tx.RollBack();
                    return false;
                }
                // Every collected block is changed in this single transaction, so a commit records
                // one undoable step.
                tx.Commit();
                return true;
            }
        }
    }

    /// <summary>
    /// Holds one element and its original Pinned value from construction until Dispose.
    /// </summary>
    internal class Unpinner
        : IDisposable
    {
        /// <summary>
        /// Constructor. Temporarily sets <see cref="Autodesk.Revit.DB.Element.Pinned"/> property to false.
        /// </summary>
        /// <param name="element">The element to operate on, by ref.</param>
        public Unpinner(Autodesk.Revit.DB.Element element)
        {
            // The original value is read before Pinned is set to false, so that Dispose can write
            // it back.
            m_wasOriginallyPinned = element.Pinned;
            m_element = element;
            m_element.Pinned = false;
        }

        /// <summary>
        /// Resets <see cref="Autodesk.Revit.DB.Element.Pinned"/> property to original value.
        /// </summary>
        public void Dispose()
        {
            // Runs at the end of the using block, including when an exception leaves the block, so
            // the pin is restored before a rollback or commit.
            m_element.Pinned = m_wasOriginallyPinned;
        }

        // Member variable bag.
        /// <summary>
        /// Stores the original state of the <see cref="Autodesk.Revit.DB.Element.Pinned"/> property.
        /// </summary>
        private readonly Boolean m_wasOriginallyPinned;
        /// <summary>
        /// Stores the element.
        /// </summary>
        private readonly Autodesk.Revit.DB.Element m_element;
    }
}
