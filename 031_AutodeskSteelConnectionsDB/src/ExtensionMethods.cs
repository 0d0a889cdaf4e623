using System.Collections.Generic;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.StructuralAnalysis;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Steel;
using Autodesk.SteelConnectionsDB.FamilyProfile;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>Helpers on the host's elements and on joint data that the steel add-in uses throughout.</summary>
    internal static class ExtensionMethods
    {
        /// <summary>The host's language, read once at start-up for the texts and help addresses that depend on it.</summary>
        internal static LanguageType Language { get; private set; } = LanguageType.English_USA;

        internal static void SetLanguageDependentData(ControlledApplication application)
        {
            Language = application.Language;
        }

        /// <summary>The language code of the help pages for each host language.</summary>
        internal static Dictionary<LanguageType, string> HelpURLMap { get; } = new Dictionary<LanguageType, string>
        {
            [LanguageType.English_USA] = "enu", [LanguageType.English_GB] = "enu", [LanguageType.German] = "deu", [LanguageType.Spanish] = "esp",
            [LanguageType.French] = "fra", [LanguageType.Italian] = "ita", [LanguageType.Dutch] = "nld", [LanguageType.Chinese_Simplified] = "chs",
            [LanguageType.Chinese_Traditional] = "cht", [LanguageType.Japanese] = "jpn", [LanguageType.Korean] = "kor", [LanguageType.Russian] = "rus",
            [LanguageType.Czech] = "csy", [LanguageType.Polish] = "plk", [LanguageType.Hungarian] = "hun", [LanguageType.Brazilian_Portuguese] = "ptb",
        };

        /// <summary>The add-in's help page in the host's language (English where it has none).</summary>
        internal static string ApplicationHelpURL =>
            "http://help.example/rvt-steel-connections-2020-" + (HelpURLMap.TryGetValue(Language, out var code) ? code : HelpURLMap[LanguageType.English_USA]);

        /// <summary>Whether the analytical member has forces at its start (true) or end (false).</summary>
        internal static bool HasStructuralMemberForces(Autodesk.Revit.DB.Structure.AnalyticalMember member, bool start) =>
            System.Linq.Enumerable.Any(member.GetMemberForces(), forces => forces.Start == start);

        /// <summary>The efforts a joint's filer holds, as WriteEfforts stores them.</summary>
        internal static List<Effort> ReadEfforts(IFiler filer)
        {
            var efforts = new List<Effort>();
            int count = filer.ReadItem("EffortsCount") is int n ? n : 0;
            for (int i = 0; i < count; i++)
                if (filer.ReadItem("Effort" + i) is Effort effort)
                    efforts.Add(effort);
            return efforts;
        }

        /// <summary>The steel object the element is linked to, in the document's attached model.</summary>
        internal static ExtObjectId GetExtObjectId(this Element element, Document doc) =>
            new ExtObjectId { ExtId = SteelElementProperties.GetExternalId(doc, element.Id), ModelId = SteelModelManager.Instance.GetAttachments(doc)?.ExtModelId };

        /// <summary>True for a folded (bent) plate element that has been unfolded.</summary>
        internal static bool IsUnfolded(this Element element) =>
            element.ParameterStore.TryGetValue("IsUnfolded", out var value) && value is bool unfolded && unfolded;

        /// <summary>The structural data of a framing, column, foundation, wall or floor element, which its steel object is built from.</summary>
        internal static ObjectData GetObjectData(this Element element, Document doc)
        {
            if (element?.Category == null)
                return null;
            var category = (BuiltInCategory)element.Category.Id.Value;
            ObjectData data;
            if (category == BuiltInCategory.OST_StructuralFraming || category == BuiltInCategory.OST_StructuralColumns)
                data = new BeamData { ObjectType = ObjectData.StructuralObjectType.Beam };
            else
                return null;
            data.Material = element.ParameterStore.TryGetValue("Material", out var material) ? material as string : null;
            if (data is BeamData beam)
            {
                // The member's system line in millimetres, its section by its type's name.
                beam.IsColumn = category == BuiltInCategory.OST_StructuralColumns;
                beam.SectionSize = element.Name;
                if (element.Location is LocationCurve line)
                {
                    beam.StartPoint = Autodesk.SteelConnections.ASRvtGeomConversions.GeometryConversion.ScaleToMM(Autodesk.SteelConnections.ASRvtGeomConversions.GeometryConversion.ToPoint(line.Curve.GetEndPoint(0)));
                    beam.EndPoint = Autodesk.SteelConnections.ASRvtGeomConversions.GeometryConversion.ScaleToMM(Autodesk.SteelConnections.ASRvtGeomConversions.GeometryConversion.ToPoint(line.Curve.GetEndPoint(1)));
                }
            }
            data.IsConcreteObject = data.Material != null && data.Material.StartsWith("Concrete");
            if (data.IsConcreteObject)
                data.ObjectType = ObjectData.StructuralObjectType.ConcreteBeam;
            return data;
        }
    }
}
