/*
 * Revit external command that builds a fresh Command_IMP per run and returns its result, so it
 * performs exactly the same family conversion flow as RFAToAXMCommand.
 */
using System.Windows;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

namespace RFAToAXMAddon
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual), Journaling(JournalingMode.NoCommandData)]
    public class SketchUpToAXMCommand : IExternalCommand
    {
         
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Command_IMP importer = new Command_IMP();
            return importer.Execute(commandData, ref message, elements);
        }
    }
}
