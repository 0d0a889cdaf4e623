// Stand-in for the host CAD program: its Link Topography button and a topography link's Reload / Reload From and accuracy upgrade.
// With no file named ("LINK_TOPOGRAPHY"), the host asks the site linker UI server that goes with the active site insert server
// for the cloud file, toposolid type and level; with one ("LINK_TOPOGRAPHY:/path/site.xml") it links that file. The site insert
// service's active server does the work inside the host's transaction, which is rolled back when the server gives up.
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace Host
{
    public static class LinkTopographyJob
    {
        public static string Link(HostSession session)
        {
            if (!(ActiveServer() is ISiteInsertServer server))
                return "no site insert server";
            var document = session.ActiveUIDocument.Document;
            var path = session.JobArguments;
            var uiData = new SiteLinkerUIData();
            if (string.IsNullOrEmpty(path))
            {
                var uiService = ExternalServiceRegistry.GetService(BuiltInExternalServices.SiteLinkerUIService);
                var uiServer = uiService.GetRegisteredServerIds().Select(uiService.GetServer).OfType<ISiteLinkerUIServer>()
                    .FirstOrDefault(s => s.GetDBServerId() == server.GetServerId());
                if (uiServer == null)
                    return "no site linker UI server";
                session.Output.WriteLine($"host: asks {uiServer.GetName()} for the topography file to link");
                if (!uiServer.ShowLinkDlg(document, true, uiData))
                    return "cancelled";
                path = uiData.FilePath;
            }
            var data = new SiteInsertServiceData(document, path, ImportPlacement.Shared, ElementId.InvalidElementId);
            data.GetLinkLoadOption().ToposolidTypeId = uiData.ElemTypeId;
            data.GetLinkLoadOption().LevelId = uiData.LevelId;
            session.Output.WriteLine($"host: links {path} through {server.GetName()}");
            return Run(document, "Link Topography", () => server.Insert(data), () => Describe(document, data.LinkId));
        }

        /// <summary>Reloads the selected topography link (else the first); "RELOAD_TOPOGRAPHY:/path" reloads it from another file.</summary>
        public static string Reload(HostSession session)
        {
            if (!(ActiveServer() is ISiteInsertServer server))
                return "no site insert server";
            var document = session.ActiveUIDocument.Document;
            var link = session.ActiveUIDocument.Selection.GetElementIds().Select(document.GetElement).OfType<TopographyLink>().FirstOrDefault()
                ?? document.AllElements.OfType<TopographyLink>().FirstOrDefault();
            if (link == null)
                return "no topography link";
            var from = session.JobArguments;
            var type = (TopographyLinkType)document.GetElement(link.GetTypeId());
            var data = new SiteInsertServiceData(document, string.IsNullOrEmpty(from) ? type.PathName : from, ImportPlacement.Shared, type.Id)
            {
                DoReload = true,
                DoReloadFrom = !string.IsNullOrEmpty(from),
            };
            data.GetLinkLoadOption().LoadType = data.DoReloadFrom ? TopographyLinkLoadType.ReloadFrom : TopographyLinkLoadType.Reload;
            session.Output.WriteLine($"host: reloads {type.Name} through {server.GetName()}");
            return Run(document, "Reload Topography", () => server.Insert(data), () =>
                string.Join("; ", data.GetLinkLoadResult()?.GetNestedLinkLoadResults().Select(p => $"{p.Key}: {p.Value.LoadResult}") ?? Enumerable.Empty<string>())
                + " | " + Describe(document, link.Id));
        }

        /// <summary>The host offers a link made before its full accuracy the upgrade; an accepted one is reloaded.</summary>
        public static string UpgradeAccuracy(HostSession session)
        {
            if (!(ActiveServer() is ISiteInsertServer server))
                return "no site insert server";
            return server.ShowLinkTopoAccuracyUpgradeTaskDlg() ? Reload(session) : "upgrade declined";
        }

        private static IExternalServer ActiveServer()
        {
            var service = (SingleServerService)ExternalServiceRegistry.GetService(BuiltInExternalServices.SiteInsertService);
            return service.GetServer(service.GetActiveServerId());
        }

        private static string Run(Document document, string name, System.Func<bool> work, System.Func<string> result)
        {
            using (var transaction = new Transaction(document, name))
            {
                transaction.Start();
                if (!work())
                {
                    transaction.RollBack();
                    return "not linked";
                }
                transaction.Commit();
                return result();
            }
        }

        private static string Describe(Document document, ElementId linkId)
        {
            if (!(document.GetElement(linkId) is TopographyLink link))
                return "no link";
            var type = (TopographyLinkType)document.GetElement(link.GetTypeId());
            return $"link {link.Id} of {type.Name}: toposolids {link.LookupParameter("Toposolids")?.AsString()}; surfaces {type.LookupParameter("Surfaces")?.AsString()}";
        }
    }
}
