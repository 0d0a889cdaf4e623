// Stand-in for the host's export view selector library: reads a model's export view options (in its project information).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Addin.ExportViewSelector
{
    public static class ExportViewOptionHelper
    {
        internal const string VersionKey = "ExportViewOptions.Version";
        internal const string ViewsKey = "ExportViewOptions.Views";
        internal const string SheetSetIdsKey = "ExportViewOptions.SheetSetIds";

        /// <summary>The model's options; a model that never kept any has the current version's, with no views.</summary>
        public static ExportViewOptionData GetExportViewData(Document document)
        {
            var store = document.ProjectInformation.ParameterStore;
            var version = store.TryGetValue(VersionKey, out var value) ? Convert.ToString(value)
                : $"{ExportViewSheetSetManager.majorVersion}.{ExportViewSheetSetManager.minorVersion}";
            var parts = version.Split('.');
            var views = Ids(store, ViewsKey).Select(document.GetElement).OfType<View>().ToList();
            return new ExportViewOptionData(int.Parse(parts[0]), parts.Length > 1 ? int.Parse(parts[1]) : 0, views);
        }

        internal static IList<ElementId> Ids(IDictionary<string, object> store, string key) =>
            (store.TryGetValue(key, out var value) ? Convert.ToString(value) : string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => new ElementId(long.Parse(id))).ToList();
    }
}
