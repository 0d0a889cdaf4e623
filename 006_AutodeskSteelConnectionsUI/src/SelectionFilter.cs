/*
 * Lets a Revit pick operation accept only elements whose runtime type is T or derives from it,
 * while every reference and point passes unchecked.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.SteelConnectionsUI
{
    /// <summary>
    /// Helper class to filter selected elements.
    /// </summary>
    public class SelectionFilter<T> : ISelectionFilter
    {
        #region Class Members
        #region ISelectionFilter Members

        public bool AllowElement(Element element)
        {
            return element is T;
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            return true;
        }
        #endregion
        #endregion
    }
}
