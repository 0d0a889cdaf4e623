/*
 * Lets the user pick analytical or physical elements and removes every association each one has,
 * in one transaction that is committed only when the helper reports something was removed. An
 * empty pick does nothing. Any exception, including a cancelled pick, is posted as a debug
 * warning, and the command still returns success.
 */
using Autodesk.LightboxUI.Filters;
using Autodesk.LightboxUI.Properties;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.LightboxUI
{
    /// <summary>
    /// Removes all the associations of the picked analytical or physical elements.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class RemoveMMAssociationCmd : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiDoc = commandData.Application.ActiveUIDocument;
            try
            {
                IList<Reference> refs = uiDoc.Selection.PickObjects(ObjectType.Element, new AnalyticalPhysicalSelectionFilter(true, true, false, null, null), "Select the elements whose associations are removed:");
                if (null != refs && refs.Any())
                {
                    // One transaction covers all the picked elements, so their associations are
                    // removed together or not at all.
                    using (var t = new Transaction(uiDoc.Document, Resources.String_RemoveAssociations))
                    {
                        t.Start();
                        // Nothing removed: the transaction rolls back on dispose.
                        if (LightboxDB.RevitAssociationsHelper.RemoveAssociationsFromLightboxRepos(uiDoc.Document, refs))
                        {
                            t.Commit();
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
