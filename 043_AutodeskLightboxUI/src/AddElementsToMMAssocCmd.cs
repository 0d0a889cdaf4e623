/*
 * Lets the user pick one analytical or physical element and collects the counterparts it is
 * already associated with. It then asks for more elements of the picked element's own kind and
 * associates each of them with all those counterparts in one transaction. Nothing happens when the
 * element has no counterparts or the second pick is empty. Any exception, including a cancelled
 * pick, is posted as a debug warning, and the command still reports success.
 */
using Autodesk.LightboxUI.Filters;
using Autodesk.LightboxUI.Properties;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.LightboxUI
{
    /// <summary>
    /// Edits an association: the picked elements join the side of the association's picked element, so each is
    /// associated with the element's counterparts.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class AddElementsToMMAssocCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiDoc = commandData.Application.ActiveUIDocument;
            try
            {
                var assocRef = uiDoc.Selection.PickObject(ObjectType.Element, new AnalyticalPhysicalSelectionFilter(true, true, false, null, null), "Select an element of the association:");
                IList<Reference> counterparts = new List<Reference>();
                var external = new Dictionary<ElementId, HashSet<string>>();
                // The helper writes the picked element's valid counterparts into the list passed
                // by ref, and the command goes on only when that list is not empty.
                LightboxDB.RevitAssociationsHelper.GetValidCounterpartsForElement(uiDoc.Document, assocRef, ref counterparts, ref external);
                if (counterparts.Any())
                {
                    // The new elements are of the picked element's kind: physical beside a physical one, else analytical.
                    bool physical = AnalyticalToPhysicalAssociationManager.IsPhysicalElement(uiDoc.Document, assocRef.ElementId);
                    IList<Reference> added = uiDoc.Selection.PickObjects(ObjectType.Element, new AnalyticalPhysicalSelectionFilter(!physical, physical, false, null, assocRef.ElementId), "Select the elements to add to the association:");
                    if (null != added && added.Any())
                    {
                        using (var t = new Transaction(uiDoc.Document, Resources.String_EditAssociation))
                        {
                            t.Start();
                            // The transaction is committed only when the helper reports that it
                            // created the association. Otherwise disposing the uncommitted
                            // transaction rolls it back.
                            if (LightboxDB.RevitAssociationsHelper.CreateManyToManyAssociation(uiDoc.Document, added, counterparts))
                            {
                                t.Commit();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(ex.Message);
            }
            // Succeeded is returned on every path, including after a caught exception, and message
            // is never set.
            return Result.Succeeded;
        }
    }
}
