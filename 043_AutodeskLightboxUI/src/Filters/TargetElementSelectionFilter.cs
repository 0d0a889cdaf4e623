/*
 * Lets the user pick only elements that have no external data type, and rejects every reference.
 * ValidSelection applies the same check to a reference that has already been picked.
 */
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.LightboxUI.Filters
{
    internal class TargetElementSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// A null elem skips the check and is accepted.
        /// </summary>
        public bool AllowElement(Element elem)
        {
            if (elem != null)
            {
                var externalDataType = ExternalDataTypeUtils.GetExternalDataType(elem.Document, elem.Id);
                if (externalDataType != null)
                {
                    return false;
                }
            }
            return true;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }

        /// <summary>
        /// Looks up the external data type of the element behind refElement, and returns false
        /// whenever one is found.
        /// </summary>
        public bool ValidSelection(Document doc, Reference refElement)
        {
            var externalDataType = ExternalDataTypeUtils.GetExternalDataType(doc, refElement.ElementId);
            if (externalDataType != null)
            {
                return false;
            }
            return true;
        }
    }
}
