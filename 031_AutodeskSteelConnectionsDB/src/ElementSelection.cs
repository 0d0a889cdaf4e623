using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>Selects the host elements that can carry steel objects, and the objects of the attached steel model.</summary>
    internal static class ElementSelection
    {
        private static readonly List<BuiltInCategory> s_cellCategories = new List<BuiltInCategory>
        {
            BuiltInCategory.OST_StructuralFraming, BuiltInCategory.OST_StructuralColumns,
        };

        /// <summary>The elements that can carry a steel object: framing and columns, and the structural connections when asked.</summary>
        internal static ElementFilter GetRevitElementsThatCanHaveCellFilter(bool includeConnections) =>
            new ElementMulticategoryFilter(includeConnections ? s_cellCategories.Concat(new[] { BuiltInCategory.OST_StructConnections }).ToList() : s_cellCategories);

        internal static int GetNumberOfRelevantRevitElements(Document doc, bool includeConnections) =>
            new FilteredElementCollector(doc).WherePasses(GetRevitElementsThatCanHaveCellFilter(includeConnections)).GetElementCount();

        internal static int GetNumberOfRelevantRevitElements(Document doc) => GetNumberOfRelevantRevitElements(doc, true);

        /// <summary>A concrete element: its material is a concrete one.</summary>
        internal static bool IsConcreteObject(Element element) =>
            element.ParameterStore.TryGetValue("Material", out var material) && material is string name && name.StartsWith("Concrete");

        /// <summary>The objects of the document's steel model that the filter accepts.</summary>
        internal static ObjectId[] GetASElements(Document doc, ClassTypeFilter filter, bool includeErased) =>
            SteelModelManager.Instance.GetAttachments(doc)?.Db?.GetObjectIds(filter)?.ToArray() ?? new ObjectId[0];

        internal static List<ObjectId> GetAllASElements(Document doc) => GetASElements(doc, null, false).ToList();
    }
}
