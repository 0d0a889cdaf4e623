/*
 * Limits picking in Revit to DirectShape elements. Every other element and every reference is
 * rejected.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.LightboxUI.Filters
{
    internal class ExternalDataInstanceSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            if (elem is DirectShape)
            {
                return true;
            }
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
