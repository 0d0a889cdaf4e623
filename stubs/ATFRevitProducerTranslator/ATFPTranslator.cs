// Stand-in for the exchange-format producer library: the translator. Its geometry kernel is not rebuilt, so it writes the plainest
// exchange form, a JSON record of each model element (id, category, name, parameters), and refuses the solid modeller formats.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ATFRevitProducerTranslator
{
    public class ATFPTranslator
    {
        private readonly Application m_application;

        public ATFPTranslator(Application application)
        {
            m_application = application ?? throw new ArgumentNullException(nameof(application));
        }

        public bool Translate(ATFPTranslationArguments arguments)
        {
            var options = (arguments.Options ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(o => o.Split(new[] { '=' }, 2)).ToDictionary(o => o[0].Trim(), o => o.Length > 1 ? o[1].Trim() : string.Empty, StringComparer.OrdinalIgnoreCase);
            var records = Records(arguments.Document, options.TryGetValue("ViewId", out var viewId) ? viewId : null);
            if (arguments.OutputLocation == null)
            {
                arguments.Blobs.AddRange(records.Select(r => new Blob((string)r["id"], Encoding.UTF8.GetBytes(r.ToString(Formatting.None)))));
                return true;
            }
            if (!string.Equals(Path.GetExtension(arguments.OutputLocation), ".atfxz", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            var exchange = new JObject
            {
                ["document"] = arguments.Document.Title,
                ["version"] = options.TryGetValue("ATFMajorVersion", out var version) && version.Length > 0 ? version : "current",
                ["elements"] = new JArray(records),
            };
            File.WriteAllText(arguments.OutputLocation, exchange.ToString());
            return true;
        }

        /// <summary>The model elements (views and sheets aside), less those of the categories that the view hides.</summary>
        private static List<JObject> Records(Document document, string viewId)
        {
            var view = string.IsNullOrEmpty(viewId) ? null : document.GetElement(new ElementId(long.Parse(viewId)))
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException($"No view {viewId} in the document.");
            var hidden = view != null && view.ParameterStore.TryGetValue("HiddenCategories", out var names) && names is string text
                ? new HashSet<string>(text.Split(';')) : new HashSet<string>();
            return document.AllElements
                .Where(e => e.Category != null && !(e is View) && !hidden.Contains(e.Category.BuiltInCategory.ToString()))
                .Select(e => new JObject
                {
                    ["id"] = e.Id.ToString(),
                    ["category"] = e.Category.BuiltInCategory.ToString(),
                    ["name"] = e.Name,
                    ["parameters"] = new JObject(e.ParameterStore.Where(p => p.Value != null).Select(p => new JProperty(p.Key, p.Value.ToString()))),
                })
                .ToList();
        }
    }
}
