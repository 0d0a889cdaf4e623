/*
 * Lets the user pick physical elements and then analytical elements, and links the two sets in one
 * many-to-many association inside a Revit transaction. If the association helper reports failure,
 * a Revit failure message naming every picked element is posted before the commit. Either pick can
 * end the command early: an empty or null result stops it, and any exception is only reported as a
 * debug warning. The command always returns Succeeded.
 */
using Autodesk.LightboxUI.Filters;
using Autodesk.LightboxUI.Properties;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using LightboxCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.LightboxUI
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class AddMMAssociationCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiDoc = commandData.Application.ActiveUIDocument;
            try
            {
                // The first pick builds the filter with only its second flag set, while the second
                // pick sets only its first flag; the prompts tell the user which side each pick is
                // for.
                IList<Reference> strRefs = uiDoc.Selection.PickObjects(ObjectType.Element, new AnalyticalPhysicalSelectionFilter(false, true, false, null, null), "Select the physical elements for the association:");
                if (null != strRefs && strRefs.Any())
                {
                    IList<Reference> trgRefs = uiDoc.Selection.PickObjects(ObjectType.Element, new AnalyticalPhysicalSelectionFilter(true, false, false, null, null), "Select the analytical elements for the association:");
                    if (null != trgRefs && trgRefs.Any())
                    {
                        using (var t = new Transaction(uiDoc.Document, Resources.String_Analytical2PhysicalRelation))
                        {
                            t.Start();
                            // A false return means no association was made, but the transaction is
                            // still committed so Revit processes the posted failure.
                            if (false == LightboxDB.RevitAssociationsHelper.CreateManyToManyAssociation(uiDoc.Document, strRefs, trgRefs))
                            {
                                var failureMessage = new FailureMessage(LightboxDB.RvtFailureMessages.CanNotCreateAssociation);
                                ICollection<ElementId> ids = new List<ElementId>();
                                // Union drops duplicates, so an element picked in both steps
                                // appears only once among the failing elements.
                                ids = ids.AsEnumerable().Union(strRefs.Select(x => x.ElementId)).ToList();
                                ids = ids.AsEnumerable().Union(trgRefs.Select(x => x.ElementId)).ToList();
                                failureMessage.SetFailingElements(ids);

                                uiDoc.Document.PostFailure(failureMessage);
                            }
                            // Revit handles the posted failure while the commit runs.
                            t.Commit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a cancelled pick, end the command here.
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(ex.Message, "Jane Roe", "2021/10/08");
            }
            return Result.Succeeded;
        }
    }
}
