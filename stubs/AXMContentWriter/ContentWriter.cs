// Stand-in for the writer of the conceptual-design program's content format (.axm): its geometry kernel is not rebuilt, so it
// writes the plainest form, a JSON record of each of the family's elements (id, category, name, parameters).
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Newtonsoft.Json.Linq;

namespace AXMContentWriter
{
    public static class ContentWriter
    {
        public static void Write(Document family, string contentPath)
        {
            var content = new JObject
            {
                ["family"] = family.Title,
                ["elements"] = new JArray(family.AllElements.Select(e => new JObject
                {
                    ["id"] = e.Id.ToString(),
                    ["category"] = e.Category?.BuiltInCategory.ToString(),
                    ["name"] = e.Name,
                    ["parameters"] = new JObject(e.ParameterStore.Where(p => p.Value != null).Select(p => new JProperty(p.Key, p.Value.ToString()))),
                })),
            };
            File.WriteAllText(contentPath, content.ToString());
        }
    }
}
