// Stand-in for the host's API: the host's settings behind the outside data manager's helpers.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Proxy.UI
{
    public static class ExternalDataManagerSettingsProxy
    {
        /// <summary>Stand-in plumbing: the host's setting that keeps its old manage-links dialog.</summary>
        public static bool OldManageLinksDlgEnabled { get; set; }

        /// <summary>Stand-in plumbing: documents in which the host turns the link commands off.</summary>
        public static HashSet<Document> LinkCommandDisabledDocuments { get; } = new HashSet<Document>();
    }
}
