/*
 * Holds the change-review state for one document: the two compared model versions, the
 * added/modified/deleted filter, the selected tree item and objects, and highlight data grouped by
 * Revit element. IsValid accepts a context only when a data source and both versions are set.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Autodesk.LightboxUI.ChangesReview
{
    internal class ChangesContext
    {
        public JSModelChangesBetweenVersions? ChangesBetweenVersions;
        public JSModelVersions? SelectedModelVersions;

        public Dictionary<ElementId, List<HighlightHelper.ExternalDataInstanceObjectsHighlightData>>? HighlightedRvtElementsData { get; private set; }
        /// <summary>
        /// Throws away earlier highlight data and rebuilds it from ediohds, but only when ediohds
        /// has at least one item. Null or empty input leaves the current data as it is.
        /// </summary>
        internal void SetHighlightedElementsData(HashSet<HighlightHelper.ExternalDataInstanceObjectsHighlightData>? ediohds)
        {
            if (ediohds != null && ediohds.Any())
            {
                HighlightedRvtElementsData = new Dictionary<ElementId, List<HighlightHelper.ExternalDataInstanceObjectsHighlightData>>();
                AddHighlightedElementsData(ediohds);
            }
        }

        /// <summary>
        /// Groups entries by InstanceId and appends to any list already stored. Example: two
        /// entries with instance 7 and one with instance 9 give a two-item list under 7 and a
        /// one-item list under 9.
        /// </summary>
        internal void AddHighlightedElementsData(HashSet<HighlightHelper.ExternalDataInstanceObjectsHighlightData>? ediohds)
        {
            if(ediohds != null && ediohds.Any())
            {
                if (HighlightedRvtElementsData == null)
                {
                    HighlightedRvtElementsData = new Dictionary<ElementId, List<HighlightHelper.ExternalDataInstanceObjectsHighlightData>>();
                }

                foreach (var ediohd in ediohds)
                {
                    List<HighlightHelper.ExternalDataInstanceObjectsHighlightData>? valEdiohd = null;
                    if (!HighlightedRvtElementsData.TryGetValue(ediohd.InstanceId, out valEdiohd))
                    {
                        valEdiohd = new List<HighlightHelper.ExternalDataInstanceObjectsHighlightData>();
                    }

                    valEdiohd.Add(ediohd);
                    HighlightedRvtElementsData[ediohd.InstanceId] = valEdiohd;
                }
            }
        }

        /// <summary>
        /// All three flags default to false. The browser interop sets each flag to the inverse of
        /// the page's matching visibility toggle.
        /// </summary>
        internal class Filter
        {
            public bool Added;
            public bool Modified;
            public bool Deleted;
        }
        public Filter ChangesFilter = new Filter();

        public string SelectedItemId = string.Empty;
        public HashSet<JSChangedObject>? SelectedObjects = new HashSet<JSChangedObject>();

        /// <summary>
        /// The context is invalid when it is null, when ChangesBetweenVersions is missing, when its
        /// DataSource is null or empty, or when either the reference version or the previous
        /// version is missing.
        /// </summary>
        internal static bool IsValid(ChangesContext? context)
        {
            if (context == null)
                return false;

            if (context.ChangesBetweenVersions == null)
                return false;

            if (string.IsNullOrEmpty(context.ChangesBetweenVersions.DataSource))
                return false;

            if (context.ChangesBetweenVersions.ReferenceVersion == null)
                return false;

            if (context.ChangesBetweenVersions.PreviousVersion == null)
                return false;

            return true;
        }
    }
}
