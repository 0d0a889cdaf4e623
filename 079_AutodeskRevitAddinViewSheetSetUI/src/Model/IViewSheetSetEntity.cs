using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.Model
{
    /// <summary>
    /// <see cref="ViewSheetSetEntity"/> serve as the interface providing common information regarding Revit's SheetSetElement/ViewSheetSet
    /// </summary>
    public interface IViewSheetSetEntity
    {
        /// <summary>
        /// The display name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Is this an in-session set
        /// </summary>
        bool InSession { get; }

        /// <summary>
        /// The collection of views in the printing set
        /// </summary>
        IList<ElementId> ViewIds { get; set; }

        /// <summary>
        /// The set id
        /// </summary>
        ElementId Id { get; }

        /// <summary>
        /// The auto sort option for views within the sheet set
        /// </summary>
        bool IsAutoSort { get; set; }

        /// <summary>
        /// The auto sort schema option
        /// </summary>
        ElementId ViewSchemaId { get; set; }

        /// <summary>
        /// The auto sort schema option
        /// </summary>
        ElementId SheetSchemaId { get; set; }

        /// <summary>
        /// Determine whether the information stored in Revit is different from the information defined in UI
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// Revert the current modification and pop stick with the definition we have in Revit
        /// </summary>
        void Revert();
    }
}
