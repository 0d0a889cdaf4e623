/*
 * Keeps the object mapping in step with families and launches help by context id. The pipe, pipe
 * accessory and mechanical fields each store, per P&ID class, a family type's element id as text.
 * IsFamilyCachedInSettings finds a class whose stored type belongs to a family of a given name.
 * UpdateSettingsDataFromReloadFamily then points that class at a type of the reloaded family.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitModelingHost.RevitHelpers;

namespace RevitModelingHost
{
    /// <summary>Help, and the object mapping kept right when a mapped family is reloaded.</summary>
    public static class Utils
    {
        /// <summary>
        /// The system and property fields hold no family types, so only these three are searched
        /// and rewritten.
        /// </summary>
        private static readonly string[] s_objectMappingFields =
        {
            PnIDDataStorageUtils.PipeMappingField, PnIDDataStorageUtils.PipeAccessoryMappingField, PnIDDataStorageUtils.MechanicalMappingField
        };

        public static void LaunchRevitHelp(string contextId)
        {
            new ContextualHelp(ContextualHelpType.ContextId, contextId).Launch();
        }

        /// <summary>
        /// Null when the text isn't a number, the id names no element, or the element is not a
        /// family type.
        /// </summary>
        private static Family FamilyOf(Document doc, string typeId) =>
            long.TryParse(typeId, out long id) ? (doc.GetElement(new ElementId(id)) as FamilySymbol)?.Family : null;

        /// <summary>Whether a P&amp;ID class is mapped to a type of the family; the class is handed out.</summary>
        public static bool IsFamilyCachedInSettings(Document doc, string familyName, out string pnidClassName)
        {
            pnidClassName = null;
            // Fields and their entries are searched in order and the first match wins, so a family
            // mapped to several classes reports only one of them.
            foreach (string field in s_objectMappingFields)
            {
                foreach (KeyValuePair<string, string> mapping in PnIDDataStorageUtils.GetSettingsData(doc, field))
                {
                    if (FamilyOf(doc, mapping.Value)?.Name == familyName)
                    {
                        pnidClassName = mapping.Key;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The family of the class's type was reloaded under a new id: the class is mapped to the new family's type of the
        /// same name, else its first type.
        /// </summary>
        public static void UpdateSettingsDataFromReloadFamily(Document doc, ElementId originalFamilyId, ElementId newFamilyId, string pnidClassName)
        {
            // An unchanged id means nothing was replaced.
            if (originalFamilyId == newFamilyId)
                return;
            List<FamilySymbol> newTypes = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Where(s => s.Family?.Id == newFamilyId).ToList();
            // If the new family has no types, the mapping is left as it is.
            if (newTypes.Count == 0)
                return;
            // A transaction is opened only when the document isn't already modifiable; inside an
            // open one, the writes join it and the null-conditional calls skip Start and Commit.
            using (Transaction transaction = doc.IsModifiable ? null : new Transaction(doc, Resources.ResourceMain.PnIdSettings))
            {
                transaction?.Start();
                foreach (string field in s_objectMappingFields)
                {
                    Dictionary<string, string> mappings = PnIDDataStorageUtils.GetSettingsData(doc, field);
                    // Fields without this class, or with a non-numeric id, are skipped.
                    if (!mappings.TryGetValue(pnidClassName, out string typeId) || !long.TryParse(typeId, out long id))
                        continue;
                    Element oldType = doc.GetElement(new ElementId(id));
                    // A stored type that still exists but belongs to another family is left alone;
                    // a type that no longer exists is remapped.
                    if (oldType != null && (oldType as FamilySymbol)?.Family?.Id != originalFamilyId)
                        continue;
                    // Example: a class mapped to "150 mm" whose new family has "100 mm" and "150
                    // mm" maps to the new "150 mm". With no same-named type, or with the old type
                    // gone and its name null, the first new type is taken.
                    FamilySymbol newType = newTypes.FirstOrDefault(s => s.Name == oldType?.Name) ?? newTypes[0];
                    mappings[pnidClassName] = newType.Id.Value.ToString();
                    PnIDDataStorageUtils.SetSettingsData(doc, field, mappings);
                }
                transaction?.Commit();
            }
        }
    }
}
