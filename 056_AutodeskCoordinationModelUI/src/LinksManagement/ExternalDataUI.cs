using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Autodesk.CoordinationModelUI.LinksManagement
{
    /// <summary>
    /// A row item for Navisworks link browser.
    /// </summary>
    public class ExternalDataUI
    {
        /// <summary>
        /// Element Ids
        /// </summary>
        public IList<ElementId> InstanceIds { get; set; }

        /// <summary>
        /// HandleTypeId
        /// </summary>
        public ElementId HandleTypeId { get; set; }

        /// <summary>
        /// EDT
        /// </summary>
        public ExternalDataType EDT { get; set; }

        /// <summary>
        /// Extra Properties
        /// </summary>
        public IDictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Allow PathType Change
        /// </summary>
        public bool AllowPathTypeChange { get; set; }

        /// <summary>
        /// Row Automation Id
        /// </summary>
        public string EdtItemAutomationId => $"Row_{EDT?.Id}";

        /// <summary>
        /// ToString
        /// </summary>
        public override string ToString()
        {
            // The automation id is returned so rows read the same in accessibility tools and
            // debugging.
            return EdtItemAutomationId;
        }
    }
}
