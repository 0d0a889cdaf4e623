// Stand-in for the host's API: the type of a topography link: the linked file's path and size, and the surfaces read from it.
// The surfaces live in memory for the session; their names and counts are kept in the parameter "Surfaces" so a saved model shows them.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace Autodesk.Revit.DB.Architecture
{
    public class TopographyLinkType : ElementType
    {
        /// <summary>Stand-in plumbing: the most triangles a surface may have for the link's full accuracy.</summary>
        public static int LinkTopoAccuracyFacetsLimit { get; set; } = 1000000;

        private IList<ToposurfaceData> m_surfaces = new List<ToposurfaceData>();

        public TopographyLinkType(Document document) : base(document)
        {
        }

        public string PathName => LookupParameter("Path")?.AsString() ?? string.Empty;

        public IList<ToposurfaceData> GetSurfacesData() => m_surfaces.ToList();

        public static TopographyLinkType Create(Document document, string path, out LinkLoadResult result)
        {
            if (!document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can't be modified outside a transaction.");
            var type = new TopographyLinkType(document) { Name = System.IO.Path.GetFileNameWithoutExtension(path) };
            type.ParameterStore["Path"] = path;
            document.AddElement(type);
            result = new LinkLoadResult { LoadResult = LinkLoadResultType.LinkLoaded };
            return type;
        }

        public void SetSurfacesData(IList<ToposurfaceData> surfaces)
        {
            m_surfaces = surfaces.ToList();
            ParameterStore["Surfaces"] = string.Join("; ", m_surfaces.Select(s => $"{s.Name}: {s.Points.Count} points, {s.Faces.Count} faces"));
        }

        /// <summary>Points-only surfaces get their triangles (a fan over the points in order) when asked or when they have none.</summary>
        public void UpdateToposurfaceDataIfNecessary(bool force)
        {
            m_surfaces = m_surfaces.Select(s => !force && s.Faces.Count > 0 ? s : new ToposurfaceData(s.Name, s.Points,
                Enumerable.Range(1, System.Math.Max(0, s.Points.Count - 2)).Select(i => (IList<int>)new List<int> { 0, i, i + 1 }).ToList())).ToList();
        }

        public void UpdateFileSize(double size)
        {
            ParameterStore["FileSize"] = size;
        }

        public bool AnySurfaceExceedLinkTopoAccuracyFacetsLimit() => m_surfaces.Any(s => s.Faces.Count > LinkTopoAccuracyFacetsLimit);

        public bool AnyInvalidSurfaceToGenerateToposolid() => m_surfaces.Any(s => !s.IsValid);

        /// <summary>
        /// Reloads the surfaces (from the path, when one is given): the host asks the site insert service's active server to update this
        /// type's data. A surface that was there and is gone is a nested result of bad data, the others are loaded.
        /// </summary>
        public LinkLoadResult ReloadInternal(string path, bool isInAPIMode)
        {
            var before = m_surfaces.Select(s => s.Name).ToList();
            var service = (SingleServerService)ExternalServiceRegistry.GetService(BuiltInExternalServices.SiteInsertService);
            var server = service.GetServer(service.GetActiveServerId()) as ISiteInsertServer;
            if (server == null)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("No site insert server.");
            if (!string.IsNullOrEmpty(path))
                ParameterStore["Path"] = path;
            var data = new SiteInsertServiceData(Document, PathName, ImportPlacement.Shared, Id) { IsRevitInAPIMode = isInAPIMode };
            if (!server.UpdateSiteData(data))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The link's file gives no valid surface.");
            var after = new HashSet<string>(m_surfaces.Select(s => s.Name));
            var result = new LinkLoadResult { LoadResult = LinkLoadResultType.LinkLoaded };
            foreach (var name in before.Concat(after).Distinct())
                result.NestedResults[name] = new LinkLoadResult { LoadResult = after.Contains(name) ? LinkLoadResultType.LinkLoaded : LinkLoadResultType.LinkLoadBadData };
            return result;
        }
    }
}
