using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// Look-ups of coordination model links by the cloud project and item their link types keep.
    /// </summary>
    public static class ExternalDataTypeUtils
    {
        /// <summary>
        /// The data of a link type or of an instance of one; null for any other element.
        /// </summary>
        public static ExternalDataType GetExternalDataType(Document document, ElementId id)
        {
            return id == null ? null : ExternalDataTypeManager.GetExternalDataType(document, id);
        }

        public static string GetProjectId(ExternalDataType data)
        {
            return data?.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.ProjectId.ToString()) ?? string.Empty;
        }

        public static string GetItemId(ExternalDataType data)
        {
            return data?.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.ItemId.ToString()) ?? string.Empty;
        }

        /// <summary>
        /// The data of the first placed link instance that shows this cloud project's item, and that instance's id; null
        /// when none does.
        /// </summary>
        public static ExternalDataType GetExternalDataTypeInstance(Document document, string projectId, string itemId, ref ElementId elementId)
        {
            foreach (KeyValuePair<ElementId, ExternalDataType> instance in ExternalDataTypeManager.GetExternalDataTypeInstances(document, BIM360ExternalDataTypeServer.Id))
            {
                if (GetProjectId(instance.Value) == projectId && GetItemId(instance.Value) == itemId)
                {
                    elementId = instance.Key;
                    return instance.Value;
                }
            }
            return null;
        }
    }
}
