// Stand-in for the host CAD program: the model file, a plain JSON list of elements (the stand-in's own format,
// since the host's can't be had). Each element has id, class, category, name, parameters and points; a point
// location adds rotation and mirrored. The file also names the active view, the selection, the elements the user picks ("pick") and, when workshared, the central model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Host
{
    public static class ModelFile
    {
        public static JObject Load(string path) => JObject.Parse(File.ReadAllText(path));

        public static void Save(JObject model, string path) => File.WriteAllText(path, model.ToString(Formatting.Indented));

        /// <summary>Builds the in-memory document of a model; the active view and the selection go to the UI document.</summary>
        public static Autodesk.Revit.UI.UIDocument Open(JObject model, Autodesk.Revit.ApplicationServices.Application application)
        {
            // Revit has no public Document constructor, and its Title, PathName, IsFamilyDocument,
            // CreationGUID and IsWorkshared are read-only; this stub builds the document directly
            // and sets each of them from the JSON fields.
            var document = new Document(application)
            {
                Title = (string)model["title"] ?? "Model",
                PathName = (string)model["path"] ?? string.Empty,
                IsFamilyDocument = (bool?)model["familyDocument"] ?? false,
            };
            if (model["creationGuid"] != null)
            {
                document.CreationGUID = (Guid)model["creationGuid"];
            }
            // A workshared model names its central model: a path, on a server, or in the cloud with its project and model.
            if (model["central"] is JObject central)
            {
                document.IsWorkshared = true;
                document.CentralModelPath = new ModelPath((string)central["path"], (bool?)central["server"] ?? false, (bool?)central["cloud"] ?? false,
                    (Guid?)central["projectGuid"] ?? Guid.Empty, (Guid?)central["modelGuid"] ?? Guid.Empty, (string)central["region"]);
                document.CloudProjectId = (string)central["projectId"] ?? string.Empty;
                document.CloudModelUrn = (string)central["modelUrn"] ?? string.Empty;
            }
            // The cloud's central models as the host's cloud cache sees them: each one's latest version and episode.
            foreach (JObject cloudModel in model["cloudCentralModels"] ?? new JArray())
            {
                Autodesk.Revit.DB.Collaborate.CloudCentralModels.Latest[(Guid)cloudModel["modelGuid"]] = ((int)cloudModel["version"], (Guid)cloudModel["episode"]);
            }
            foreach (JObject item in model["elements"] ?? new JArray())
            {
                // In Revit the document assigns each new element its ElementId and the caller
                // cannot choose it; here each element keeps the id written in the file, or 0 when
                // the file gives none.
                document.AddElement(ReadElement(item, document), (long?)item["id"] ?? 0);
            }
            // Project parameters: shared parameters bound to the types (or the elements) of some categories.
            foreach (JObject item in model["parameterBindings"] ?? new JArray())
            {
                var categories = application.Create.NewCategorySet();
                foreach (var name in item["categories"] ?? new JArray())
                {
                    categories.Insert(Category.GetCategory(document, (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), (string)name)));
                }
                // In Revit an ExternalDefinition is not built by a static Create; it comes from a
                // shared parameter file's DefinitionGroup through Definitions.Create. Here it is
                // made straight from the creation options and takes the GUID the file names.
                var definition = ExternalDefinition.Create(new ExternalDefinitionCreationOptions((string)item["name"], new ForgeTypeId((string)item["dataType"])) { GUID = (Guid)item["guid"] });
                document.ParameterBindings.Insert(definition, (bool?)item["type"] ?? false ? (Binding)application.Create.NewTypeBinding(categories) : application.Create.NewInstanceBinding(categories), null);
            }
            var uiDocument = new Autodesk.Revit.UI.UIDocument(document);
            if (model["activeView"] != null)
            {
                uiDocument.ActiveView = document.GetElement(new ElementId((long)model["activeView"])) as View;
            }
            var selection = (model["selection"] ?? new JArray()).Select(id => new ElementId((long)id)).ToList();
            uiDocument.Selection.SetElementIds(selection);
            // Revit's Selection has no PickedElementIds property; this stub adds one and fills it
            // from the file's "pick" list, which stays apart from the selection set on the line
            // above.
            uiDocument.Selection.PickedElementIds = (model["pick"] ?? new JArray()).Select(id => new ElementId((long)id)).ToList();
            return uiDocument;
        }

        /// <summary>Writes the document back in the same format.</summary>
        public static JObject Write(Autodesk.Revit.UI.UIDocument uiDocument)
        {
            var document = uiDocument.Document;
            var model = new JObject
            {
                ["title"] = document.Title,
                ["familyDocument"] = document.IsFamilyDocument,
            };
            if (uiDocument.ActiveView != null)
            {
                model["activeView"] = uiDocument.ActiveView.Id.Value;
            }
            model["selection"] = new JArray(uiDocument.Selection.GetElementIds().Select(id => id.Value));
            // Revit's Document has no AllElements member, and elements are gathered with a
            // FilteredElementCollector; here the stub's own list of every element is written out.
            model["elements"] = new JArray(document.AllElements.Select(WriteElement));
            var bindings = document.ParameterBindings.Bindings.Where(b => b.Key is ExternalDefinition && b.Value is ElementBinding).ToList();
            if (bindings.Count > 0)
            {
                model["parameterBindings"] = new JArray(bindings.Select(b => new JObject
                {
                    ["name"] = b.Key.Name,
                    ["guid"] = ((ExternalDefinition)b.Key).GUID,
                    ["dataType"] = ((ExternalDefinition)b.Key).DataType.TypeId,
                    ["type"] = b.Value is TypeBinding,
                    ["categories"] = new JArray(((ElementBinding)b.Value).Categories.Select(c => c.BuiltInCategory.ToString())),
                }));
            }
            return model;
        }

        /// <summary>What differs between two saved models, one line an element.</summary>
        public static IList<string> Changes(JObject before, JObject after)
        {
            var old = (before["elements"] ?? new JArray()).ToDictionary(item => (long)item["id"]);
            var now = (after["elements"] ?? new JArray()).ToDictionary(item => (long)item["id"]);
            var lines = new List<string>();
            foreach (var pair in now)
            {
                if (!old.TryGetValue(pair.Key, out var was))
                {
                    lines.Add($"added {pair.Key}: {pair.Value.ToString(Formatting.None)}");
                    continue;
                }
                var fields = ((JObject)pair.Value).Properties().Select(p => p.Name).Union(((JObject)was).Properties().Select(p => p.Name))
                    .Where(name => !JToken.DeepEquals(was[name], pair.Value[name]))
                    .Select(name => $"{name} {Show(was[name])} -> {Show(pair.Value[name])}");
                var text = string.Join(", ", fields);
                if (text.Length > 0)
                {
                    lines.Add($"changed {pair.Key} ({pair.Value["name"]}): {text}");
                }
            }
            lines.AddRange(old.Keys.Where(id => !now.ContainsKey(id)).Select(id => $"deleted {id} ({old[id]["name"]})"));
            return lines;
        }

        private static string Show(JToken token) => token == null ? "(none)" : token.ToString(Formatting.None);

        private static Element ReadElement(JObject item, Document document)
        {
            var className = (string)item["class"] ?? nameof(Element);
            var type = typeof(Element).Assembly.GetTypes().FirstOrDefault(t => t.Name == className && typeof(Element).IsAssignableFrom(t))
                ?? throw new InvalidDataException($"The model names an unknown element class {className}.");
            var element = (Element)Activator.CreateInstance(type, document);
            element.Name = (string)item["name"] ?? string.Empty;
            element.Pinned = (bool?)item["pinned"] ?? false;
            if (item["category"] != null)
            {
                element.Category = Category.GetCategory(document, (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), (string)item["category"]));
            }
            foreach (var parameter in (JObject)item["parameters"] ?? new JObject())
            {
                element.ParameterStore[parameter.Key] = ReadValue(parameter.Value);
            }
            var points = (item["points"] ?? new JArray()).Select(p => new XYZ((double)p[0], (double)p[1], (double)p[2])).ToList();
            if (points.Count == 1)
            {
                var placement = Transform.CreateTranslation(points[0]) * Transform.CreateRotation(XYZ.BasisZ, (double?)item["rotation"] ?? 0.0);
                if ((bool?)item["mirrored"] ?? false)
                {
                    placement = placement * Transform.CreateReflection(Plane.CreateByNormalAndOrigin(XYZ.BasisY, XYZ.Zero));
                }
                element.Location = new LocationPoint(placement);
            }
            else if (points.Count == 2)
            {
                element.Location = new LocationCurve(Line.CreateBound(points[0], points[1]));
            }
            return element;
        }

        private static JObject WriteElement(Element element)
        {
            var item = new JObject
            {
                ["id"] = element.Id.Value,
                ["class"] = element.GetType().Name,
            };
            if (element.Category != null)
            {
                item["category"] = element.Category.BuiltInCategory.ToString();
            }
            item["name"] = element.Name;
            if (element.Pinned)
            {
                item["pinned"] = true;
            }
            if (element.ParameterStore.Count > 0)
            {
                item["parameters"] = new JObject(element.ParameterStore.Select(pair => new JProperty(pair.Key, WriteValue(pair.Value))));
            }
            switch (element.Location)
            {
                case LocationPoint point:
                    item["points"] = new JArray { WritePoint(point.Point) };
                    if (Round(point.Rotation) != 0.0)
                    {
                        item["rotation"] = Round(point.Rotation);
                    }
                    if (point.Placement.HasReflection)
                    {
                        item["mirrored"] = true;
                    }
                    break;
                case LocationCurve curve:
                    item["points"] = new JArray { WritePoint(curve.Curve.GetEndPoint(0)), WritePoint(curve.Curve.GetEndPoint(1)) };
                    break;
            }
            return item;
        }

        private static JArray WritePoint(XYZ point) => new JArray(Round(point.X), Round(point.Y), Round(point.Z));

        // Adding zero turns a negative zero into zero, so the file reads 0.0.
        private static double Round(double value) => Math.Round(value, 12) + 0.0;

        private static object ReadValue(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Integer: return (int)token;
                case JTokenType.Float: return (double)token;
                case JTokenType.Boolean: return (bool)token ? 1 : 0;
                case JTokenType.Object: return new ElementId((long)token["id"]);
                case JTokenType.Null: return null;
                default: return (string)token;
            }
        }

        private static JToken WriteValue(object value) =>
            value is ElementId id ? new JObject { ["id"] = id.Value } : value == null ? JValue.CreateNull() : JToken.FromObject(value);
    }
}
