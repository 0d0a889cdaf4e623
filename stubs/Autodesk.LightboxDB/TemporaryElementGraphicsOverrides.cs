// Stand-in for the coordination-model change library: local elements drawn in the selection colour for a while, per
// document; each change asks the host to redraw the elements it touched.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;

namespace Autodesk.LightboxDB
{
    public static class TemporaryElementGraphicsOverrides
    {
        private static readonly ConditionalWeakTable<Document, HashSet<ElementId>> s_selectionColored = new ConditionalWeakTable<Document, HashSet<ElementId>>();

        public static bool HasAnyTemporaryGraphicsOverridesWithSelectionColor(Document document) => s_selectionColored.GetOrCreateValue(document).Count > 0;

        public static void AddTempGraphicsOverridesWithSelectionColor(Document document, ISet<ElementId> elementIds)
        {
            s_selectionColored.GetOrCreateValue(document).UnionWith(elementIds);
            Autodesk.Revit.DB.LightboxClientManager.GetInstance().RequestGraphicalUpdateForElements(document, elementIds);
        }

        public static void RemoveTempGraphicsOverridesWithSelectionColor(Document document)
        {
            var elementIds = s_selectionColored.GetOrCreateValue(document);
            if (elementIds.Count > 0)
            {
                Autodesk.Revit.DB.LightboxClientManager.GetInstance().RequestGraphicalUpdateForElements(document, new HashSet<ElementId>(elementIds));
                elementIds.Clear();
            }
        }
    }
}
