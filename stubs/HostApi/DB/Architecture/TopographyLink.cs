// Stand-in for the host's API: a topography link instance: its type's valid surfaces become the link's toposolids.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public class TopographyLink : Element
    {
        public TopographyLink(Document document) : base(document)
        {
        }

        public ElementId GetTypeId() => LookupParameter("TypeId")?.AsElementId() ?? ElementId.InvalidElementId;

        /// <summary>
        /// Places a link of the type; each surface that can't make a toposolid is named in the warnings. No valid surface at all is refused.
        /// </summary>
        public static TopographyLink Create(Document document, ElementId typeId, TopographyLinkLoadOption option, ref IList<string> warnings)
        {
            if (!document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can't be modified outside a transaction.");
            var type = document.GetElement(typeId) as TopographyLinkType
                ?? throw new Autodesk.Revit.Exceptions.ArgumentException("Not a topography link type.", nameof(typeId));
            var surfaces = type.GetSurfacesData();
            foreach (var invalid in surfaces.Where(s => !s.IsValid))
                warnings.Add(invalid.Name);
            var valid = surfaces.Where(s => s.IsValid).ToList();
            if (valid.Count == 0)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The link has no valid surface.");
            var link = new TopographyLink(document) { Name = type.Name };
            link.ParameterStore["TypeId"] = typeId;
            link.ParameterStore["Toposolids"] = string.Join(", ", valid.Select(s => s.Name));
            document.AddElement(link);
            return link;
        }
    }
}
