// Stand-in for the host CAD program: its jobs on cloud models: publishing the active cloud model, reloading the active
// model's links through the servers of the host's external resource service (a cloud link through its server), and the
// host's Save As, which tells the add-ins around the save.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;

namespace Host
{
    public static class CloudModelJobs
    {
        /// <summary>The host's Publish of the active cloud model: the active server of its cloud service publishes the latest version.</summary>
        public static string Publish(HostSession session)
        {
            var service = (SingleServerService)ExternalServiceRegistry.GetService(BuiltInExternalServices.CloudExternalService);
            if (!(service.GetServer(service.GetActiveServerId()) is ICloudExternalServer server))
            {
                return "no cloud server";
            }
            var document = session.ActiveUIDocument.Document;
            if (!document.IsModelInCloud)
            {
                return "not a cloud model";
            }
            server.PublishModel(document, document.GetCloudModelPath());
            return "handed to " + server.GetName();
        }

        /// <summary>The host's Save As of the active model to the file the job names (SAVE_AS:path), with SavingAs and SavedAs around it.</summary>
        public static string SaveAs(HostSession session)
        {
            var document = session.ActiveUIDocument.Document;
            var path = System.IO.Path.GetFullPath(session.JobArguments ?? document.Title + ".json");
            session.Application.RaiseDocumentSavingAs(document, path, false);
            document.SaveAs(path, new SaveAsOptions { OverwriteExistingFile = true });
            session.Application.RaiseDocumentSavedAs(document, false);
            return "saved as " + path;
        }

        /// <summary>
        /// The host's Reload of the active model's links: each link type is loaded again by the server its reference names; what
        /// each load answered is printed, with the local file the host links.
        /// </summary>
        public static string ReloadLinks(HostSession session)
        {
            var service = ExternalServiceRegistry.GetService(BuiltInExternalServices.ExternalResourceService);
            var results = new List<string>();
            foreach (var type in session.ActiveUIDocument.Document.AllElements.OfType<RevitLinkType>())
            {
                var reference = type.GetExternalResourceReference(ExternalResourceTypes.BuiltInExternalResourceTypes.RevitLink);
                if (!(service.GetServer(reference.ServerId) is IExternalResourceServer server))
                {
                    results.Add($"{type.Name}: no server");
                    continue;
                }
                var content = new LinkLoadContent();
                try
                {
                    server.LoadResource(Guid.NewGuid(), ExternalResourceTypes.BuiltInExternalResourceTypes.RevitLink, reference,
                        new ExternalResourceLoadContext(LoadOperationType.Explicit), content);
                }
                catch (Exception e)
                {
                    // What the server threw, as the host reports a failed load.
                    while (e.InnerException != null) e = e.InnerException;
                    results.Add($"{type.Name}: {content.LoadStatus}: {e.Message}");
                    continue;
                }
                var path = content.GetLinkDataPath();
                // The UI servers of the link's server are handed the load, to show the user the failures it kept.
                var uiService = ExternalServiceRegistry.GetService(BuiltInExternalServices.ExternalResourceUIService);
                foreach (var uiServer in uiService.GetRegisteredServerIds().Select(uiService.GetServer).OfType<Autodesk.Revit.UI.IExternalResourceUIServer>()
                    .Where(ui => ui.GetDBServerId() == reference.ServerId).ToList())
                {
                    uiServer.HandleLoadResourceResults(session.ActiveUIDocument.Document, new List<ExternalResourceLoadData> { new ExternalResourceLoadData() });
                }
                // The failures the host's own servers kept (and no UI server took) are reported with the load.
                var failures = (server as IExternalResourceServerInternal)?.GetAndClearAllExceptions().Select(e => e.GetType().Name) ?? Enumerable.Empty<string>();
                results.Add($"{type.Name}: {content.LoadStatus}" + (path == null ? string.Empty : " from " + ModelPathUtils.ConvertModelPathToUserVisiblePath(path))
                    + string.Concat(failures.Select(failure => ": " + failure)));
            }
            return results.Count == 0 ? "no links" : string.Join("; ", results);
        }
    }
}
