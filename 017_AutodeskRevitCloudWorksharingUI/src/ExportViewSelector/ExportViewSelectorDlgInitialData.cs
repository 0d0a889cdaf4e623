using System.Collections.Generic;
using static Autodesk.Revit.CloudWorksharing.UI.Properties.Resources;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.CloudWorksharing.UI.ExportViewSelector
{
    /// <summary>
    /// This is an data object that holds the initial data used in the <see cref="ExportViewSelectorDlg"/>.
    /// </summary>
    public sealed class ExportViewSelectorDlgInitialData
    {
        /// <summary>
        /// An ExportViewSelectorDlgInitialData creator that also creates a new viewSheetSet to be added to the list in addition to the one that gets passed in.
        /// This is only used when we can create a new set, and uses the name if passed in or our default name if not.
        /// </summary>
        /// <param name="includedViewSetIds">The initial ViewSetIds that are currently included in the output. This can be null and will be handled by replacing with an empty array.</param>
        /// <param name="viewsInNewSet">An optional list of views to place in the new viewSheetSet. Null entries are removed.</param>
        /// <param name="defaultViewSetName">An optional default naming that will be used if this is called as a result of a new ViewSet created externally rather than by a user action. If not provided a default name will be generated.</param>
        /// <returns>An ExportViewSelectorDlgInitialData that is populated with the initial data to show and including functionality for creating a new viewSheetSet.</returns>
        public static ExportViewSelectorDlgInitialData CreateWithNewSet(IList<ElementId> includedViewSetIds, IList<View> viewsInNewSet, string defaultViewSetName = null)
        {
            // Filter out null entries.
            List<View> views = new List<View>();
            // A null list gives an empty list, so NewSetViews is never null when built by this
            // factory.
            if (viewsInNewSet != null)
            {
                int c = viewsInNewSet.Count;
                for (int i = 0; i < c; i++)
                {
                    View v = viewsInNewSet[i];
                    // The type test is false for null, so this step drops the null entries and
                    // keeps every real View in its original order.
                    if (v is View)
                    {
                        views.Add(v);
                    }
                }
            }

            // Create our initialData.
            ExportViewSelectorDlgInitialData initialData = new ExportViewSelectorDlgInitialData(includedViewSetIds, views);

            // If we were passed a default name use it, otherwise create one.
            initialData.DefaultViewSetName = string.IsNullOrEmpty(defaultViewSetName) ?
                Properties.Resources.STR_DefaultSetName :
                defaultViewSetName;

            // DefaultViewSetName is set only in this factory. An empty name gets the same resource
            // default as a null one.
            return initialData;
        }

        /// <summary>
        /// The initial Views in the new ViewSheetSets that need to be included.
        /// </summary>
        public IList<ElementId> IncludedViewSheetSetIds { get; private set; }

        /// <summary>
        /// An optional name to give the initial ViewSheetSet, if this is a request for a new one.
        /// </summary>
        public string DefaultViewSetName { get; private set; }

        /// <summary>
        /// An optional list of views to be placed in the initial ViewSheetSet, if this is a request for a new one.
        /// </summary>
        public IList<View> NewSetViews { get; private set; }

        /// <summary>
        /// Tracks whether an upgrade is needed, initialized to false.
        /// </summary>
        public bool NeedUpgrade { get; set; } = false;

        /// <summary>
        /// No publicly available default constructor for the ExportViewSelectorDlgInitialData. The factory method should be used to create an instance.
        /// </summary>
        /// <param name="includedViewSetIds">The initial ViewSetIds that are currently included in the output. This can be null and will be handled by replacing with an empty array.</param>
        /// <param name="views">An optional list of views to place in the new viewSheetSet.</param>
        private ExportViewSelectorDlgInitialData(IList<ElementId> includedViewSetIds, IList<View> views)
        {
            // A null list becomes an empty fixed-size array, so callers must treat the list as
            // read-only. A non-null list is kept by reference, so later changes made by the caller
            // show through.
            this.IncludedViewSheetSetIds = includedViewSetIds ?? new ElementId[0];
            // The filtered list built by the factory is kept as given, without a copy.
            this.NewSetViews = views;
        }
    }
}
