using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.AdvanceSteel.CADAccess;
using Autodesk.AdvanceSteel.DotNetRoots.DatabaseAccess;
using Autodesk.AdvanceSteel.Geometry;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>Small helpers the steel add-in shares: its environment, the steel library's texts, materials and tolerances.</summary>
    internal static class HelperMethods
    {
        private static bool s_environmentSet;

        /// <summary>The folder of the add-in, where the steel engine's own files are looked up.</summary>
        internal static string AddinFolder => Path.GetDirectoryName(typeof(HelperMethods).Assembly.Location);

        /// <summary>Puts the add-in's folder on the process path, so that the steel engine's libraries load from it.</summary>
        internal static void SetAddinEnvironment()
        {
            string path = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            if (!path.Split(Path.PathSeparator).Contains(AddinFolder))
                Environment.SetEnvironmentVariable("PATH", AddinFolder + Path.PathSeparator + path);
            s_environmentSet = true;
        }

        /// <summary>Whether the document's pending steel changes hold one of this type on the steel object.</summary>
        internal static bool IsTaskOfTypeXInProgressForSteelElement(Document doc, Guid steelElementId, SteelElementChangeType changeType) =>
            SteelModelManager.Instance.GetAttachments(doc)?.RevitChanges.HasChange(steelElementId, changeType) ?? false;

        internal static void EnsureAddinEnvironmentSet()
        {
            if (!s_environmentSet)
                SetAddinEnvironment();
        }

        /// <summary>A user text of the steel library by its number.</summary>
        internal static string ReadUPS_PRP(int id) => AstCrtlDb.Instance.readUPS_PRP(id);

        internal static bool ISEQUAL(double a, double b, double tolerance) => Math.Abs(a - b) <= tolerance;
        internal static bool ISEQUAL(double a, double b) => ISEQUAL(a, b, 1e-6);

        /// <summary>Reads an XML file into an object of the given type.</summary>
        internal static T Deserialize<T>(string path)
        {
            using (var reader = new StreamReader(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        /// <summary>The unique ids of the steel objects attached to the given one (its features) that the document links.</summary>
        internal static IEnumerable<Guid> GetConnectedObjects(RvtExtLink link, FilerObject obj) =>
            (obj as Autodesk.AdvanceSteel.ConstructionTypes.AtomicElement)?.GetFeatures()?.Select(id => link.GetExtUniqueId(id.Handle)).Where(g => g != Guid.Empty).ToList() ?? new List<Guid>();

        /// <summary>The name under which the steel object's material is known in the document: the document's material of that name, else the name itself.</summary>
        internal static string RegisterMaterialForASElement(string materialName, Document doc)
        {
            var material = new FilteredElementCollector(doc).OfClass(typeof(Material)).Cast<Material>().FirstOrDefault(m => m.Name == materialName);
            return material?.Name ?? materialName;
        }

        internal static string GetMaterialForASElement(ElementId materialId, Document doc, bool useDefault) =>
            (doc.GetElement(materialId) as Material)?.Name ?? (useDefault ? "Steel" : null);

        internal static string GetMaterialForASElement(ElementId materialId, Document doc) => GetMaterialForASElement(materialId, doc, true);

        /// <summary>True when every arc corner of the outline has the same radius, which is given back.</summary>
        internal static bool HasIdenticalRadiusAtAllCorners(Polyline3d polyline, out double radius)
        {
            radius = 0.0;
            var radii = new List<double>();
            for (int i = 0; i < polyline.VertexCount; i++)
            {
                polyline.GetVertexInfoAt(i, out var info);
                if (info != null && info.Radius > 0.0)
                    radii.Add(info.Radius);
            }
            if (radii.Count == 0)
                return false;
            radius = radii[0];
            double first = radius;
            return radii.All(r => ISEQUAL(r, first));
        }
    }
}
