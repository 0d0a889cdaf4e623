/*
 * Runs as a Revit external command that asks the user to pick an element passing the
 * external-data-instance filter, and once one is picked, runs the rules engine over the whole
 * document. The pick only gates the run; its reference is not passed on. Any exception, including
 * a cancelled pick, is logged, and the command still returns Succeeded.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.LightboxDB;
using Autodesk.Revit.UI.Selection;
using Autodesk.LightboxUI.Filters;

namespace Autodesk.LightboxUI
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class CmdApplyRulesOnChanges : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIDocument uiDoc = commandData?.Application?.ActiveUIDocument;

            try
            {
                var reference = uiDoc?.Selection?.PickObject(ObjectType.Element, new ExternalDataInstanceSelectionFilter(), "Select an external instance:");
                if (null != reference)
                {
                    RulesEngine.ExecuteRules(uiDoc.Document);
                }
            }
            catch (Exception e)
            {
                Autodesk.Revit.ApplicationServices.Application.PostInHouseDbgWarn(e.Message, "Alex Doe", "2021/07/26");
            }

            return Result.Succeeded;
        }
    }
}
