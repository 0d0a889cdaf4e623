// Stand-in for the host's API: the type element of a linked model: the reference it was loaded from, and whether it is loaded
// (kept in its parameters, so the model file keeps them).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class RevitLinkType : Element
    {
        public RevitLinkType(Document document) : base(document) { }

        /// <summary>Stand-in plumbing: the external resource server's id and keys this link was loaded from.</summary>
        public void SetExternalResourceReference(ExternalResourceReference reference)
        {
            ParameterValues["LinkServerId"] = reference.ServerId.ToString();
            ParameterValues["LinkReference"] = string.Join(";", reference.GetReferenceInformation().Select(kv => kv.Key + "=" + kv.Value));
            ParameterValues["LinkLoaded"] = 1;
        }

        public static IList<ElementId> GetLinks(Document document, bool loadedOnly, bool includeNested) =>
            document.AllElements.OfType<RevitLinkType>().Where(t => !loadedOnly || t.IsLoaded()).Select(t => t.Id).ToList();

        public static bool IsLoaded(Document document, ElementId typeId) => (document.GetElement(typeId) as RevitLinkType)?.IsLoaded() == true;

        public ExternalResourceReference GetExternalResourceReference(ExternalResourceType resourceType)
        {
            var text = ParameterValues.TryGetValue("LinkReference", out var value) ? (string)value : string.Empty;
            var keys = text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1]);
            var serverId = ParameterValues.TryGetValue("LinkServerId", out var id) ? Guid.Parse((string)id) : Guid.Empty;
            return new ExternalResourceReference(serverId, keys, string.Empty, Name);
        }

        public LinkLoadResult Unload(object saveCoordinates)
        {
            ParameterValues["LinkLoaded"] = 0;
            return new LinkLoadResult();
        }

        private bool IsLoaded() => ParameterValues.TryGetValue("LinkLoaded", out var loaded) && Convert.ToInt32(loaded) == 1;
    }
}
