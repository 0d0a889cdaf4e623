using System;
using Autodesk.Revit.DB;

namespace Autodesk.CoordinationModelDB
{
    /// <summary>
    /// The UI side that lets the user choose the model of a new coordination model link: a file
    /// dialog for a local model, the cloud model browser otherwise.
    /// </summary>
    public interface IBIM360ModelBrowserUIProxy
    {
        /// <summary>
        /// Null when nothing is chosen; oldDataType is the link being replaced, or null.
        /// </summary>
        ExternalDataType GetNewExternalDataType(Document doc, Guid serverId, bool localModel, ExternalDataType oldDataType);
    }
}
