// Stand-in for the host CAD program: what the user does in the host's own UI around linked outside data: the Manage Links
// dialog's tab of each data manager server (its rows, and a command run on some of them), a file picked in the next file
// dialog, a selection made in the view, and a snap asked for at a point of the active view.
using System;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB.ExternalService.ExternalServices;
using Autodesk.Revit.UI;

namespace Host
{
    public static class ExternalDataJobs
    {
        /// <summary>
        /// "MANAGE_LINKS" prints the rows of every data manager server's tab; "MANAGE_LINKS:Reload:a.nwd,b.nwd" runs the built-in
        /// command (or a command of the server's, by its GUID) on the rows of those names, all rows when none is named, in
        /// a transaction as the dialog does, and prints the rows after.
        /// </summary>
        public static string ManageLinks(HostSession session)
        {
            var document = session.ActiveUIDocument.Document;
            var service = ExternalServiceRegistry.GetService(BuiltInExternalServices.ExternalDataManagerService);
            var servers = service.GetRegisteredServerIds().Select(service.GetServer).OfType<IExternalDataManagerServer>().ToList();
            var arguments = (session.JobArguments ?? string.Empty).Split(new[] { ':' }, 2);
            foreach (var server in servers.Where(_ => arguments[0].Length > 0))
            {
                var commandId = Guid.TryParse(arguments[0], out var guid) ? new ExternalDataManagerCommandId(guid)
                    : (ExternalDataManagerCommandId)typeof(ExternalDataManagerCommands.BuiltInExternalDataManagerCommands).GetProperty(arguments[0])?.GetValue(null)
                    ?? throw new ArgumentException($"no command {arguments[0]}");
                var names = arguments.Length > 1 ? arguments[1].Split(',') : null;
                var ids = server.GetData(document).Where(item => names == null || names.Contains(item.Name)).Select(item => item.GetId()).ToList();
                if (!server.IsCommandEnabled(document, commandId, ids))
                {
                    session.Output.WriteLine($"host: {server.GetTitle()}: {arguments[0]} is disabled for {ids.Count} rows");
                    continue;
                }
                using (var transaction = new Transaction(document, arguments[0]))
                {
                    transaction.Start();
                    server.OnCommand(document, commandId, ids);
                    transaction.Commit();
                }
            }
            foreach (var server in servers)
            {
                foreach (var item in server.GetData(document))
                {
                    session.Output.WriteLine($"host: {server.GetTitle()}: {item.Name} | {item.Path} | {item.PathType} | {item.Status} | {item.Count} instances");
                }
            }
            return $"{servers.Sum(s => s.GetData(document).Count)} rows";
        }

        /// <summary>"PICK_FILE:path": the user will pick this file in the next file dialog.</summary>
        public static string PickFile(HostSession session)
        {
            FileDialog.ChosenFile = session.JobArguments;
            return $"the next file dialog picks {session.JobArguments}";
        }

        /// <summary>"SELECT:3,5": the user selects these elements; the host raises SelectionChanged.</summary>
        public static string Select(HostSession session)
        {
            var ids = (session.JobArguments ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(id => new ElementId(long.Parse(id))).ToList();
            session.UIApplication.RaiseSelectionChanged(ids);
            return $"selected {ids.Count} elements";
        }

        /// <summary>"SNAP:x,y": the cursor is at this point of the active view; every snapping server adds its snaps.</summary>
        public static string Snap(HostSession session)
        {
            var xy = session.JobArguments.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            var data = new SnappingServiceData(session.ActiveUIDocument.ActiveView, new XYZ(xy[0], xy[1], 0), SnappingServers.RevitSnappers2);
            var service = ExternalServiceRegistry.GetService(BuiltInExternalServices.SnappingService);
            foreach (var server in service.GetRegisteredServerIds().Select(service.GetServer).OfType<ISnappingServer>())
            {
                server.FindSnaps(data);
            }
            foreach (var snap in data.Snaps)
            {
                session.Output.WriteLine($"host: snap {snap.kind} of {snap.elementId}: {string.Join(" ", snap.points)}");
            }
            return $"{data.Snaps.Count} snaps";
        }
    }
}
