/*
 * Revit external command behind the family conversion button; each run builds a fresh Command_IMP
 * and returns its result, so no state carries over between runs.
 */
using System.Windows;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

namespace RFAToAXMAddon
{
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual), Journaling(JournalingMode.NoCommandData)]
    public class RFAToAXMCommand : IExternalCommand
    {
         
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Command_IMP importer = new Command_IMP();
            return importer.Execute(commandData, ref message, elements);
        }

         
    }
}
