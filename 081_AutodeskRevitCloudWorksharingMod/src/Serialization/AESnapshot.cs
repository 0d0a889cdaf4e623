using System.Collections.Generic;
using Autodesk.Revit.CloudWorksharing.ModelEditingPermissions.DataContracts;

namespace Autodesk.Revit.CloudWorksharing.ModelEditingPermissions.Serialization
{
    /// <summary>
    /// The contract to be serialized/deserialized as an AE snapshot which could include both active elements, and active worksets, deleted active elements and deleted active worksets
    /// </summary>
    public class AESnapshot
    {
        /// <summary>
        /// The list of active elements
        /// </summary>
        public List<ExtActiveElement> UpdatedElements { get; set; } = new List<ExtActiveElement>();

        /// <summary>
        /// The list of deleted active elements
        /// </summary>
        public List<ExtActiveElement> DeletedElements { get; set; } = new List<ExtActiveElement>();

        /// <summary>
        /// The list of active worksets
        /// </summary>
        public List<ExtActiveWorkset> UpdatedWorksets { get; set; } = new List<ExtActiveWorkset>();

        /// <summary>
        /// The list of deleted active worksets
        /// </summary>
        public List<ExtActiveWorkset> DeletedWorksets { get; set; } = new List<ExtActiveWorkset>();
    }
}
