using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using PnIDModeler.Models;
using PnIDModeler.ViewModels;

namespace RevitModelingHost
{
    /// <summary>
    /// Loads the linked project of a document into its modeler context in the background (drawings, their lines and the
    /// lines' parts); then the document's instance mapping storages are set up from the API context.
    /// </summary>
    public static class PnIdProjectSyncer
    {
        private static readonly Dictionary<int, Task> s_syncs = new Dictionary<int, Task>();

        public static bool isSyncing(Document doc)
        {
            lock (s_syncs)
                return doc != null && s_syncs.ContainsKey(doc.GetHashCode());
        }

        public static void startSyncer(Document doc)
        {
            int docHash = doc.GetHashCode();
            PnIdModelerContext context = PnIdModelerContext.getPnIDModelerContext(docHash);
            lock (s_syncs)
            {
                if (context == null || context.SelectedProject == null || s_syncs.ContainsKey(docHash))
                    return;
                s_syncs[docHash] = Task.Run(() =>
                {
                    try
                    {
                        HashSet<string> lines = LoadProject(context);
                        PnIDKey projectKey = PnIDKey.NewProjectIdKey(context.SelectedProject.Id);
                        SyncPnIDProjectEventHandler.raiseNewEvent(docHash, lines, context.getAllNonPipeStartAndEndPartsByProject(projectKey));
                    }
                    catch (System.Exception e)
                    {
                        PnIDModeler.ClientApp.HostApp?.PnidJournalComment("PnIdProjectSyncer", e.Message);
                    }
                    finally
                    {
                        lock (s_syncs)
                            s_syncs.Remove(docHash);
                    }
                });
            }
        }

        /// <summary>A stopped sync's answers are dropped with the document's context; the running requests end on their own.</summary>
        public static void stopSync(Document doc)
        {
            lock (s_syncs)
                s_syncs.Remove(doc.GetHashCode());
        }

        /// <summary>Caches the project's drawings, lines and parts in the context; returns the lines' ids.</summary>
        internal static HashSet<string> LoadProject(PnIdModelerContext context)
        {
            CloudDocProjectKey project = new CloudDocProjectKey(context);
            HashSet<string> lines = new HashSet<string>();
            ObservableCollection<DrawingInfoViewModel> drawings = context.getDrawingInfoList(project.Key) ?? context.createDrawingInfoListCache(project.Region, project.Key);
            foreach (DrawingInfoViewModel drawing in drawings)
            {
                PnIDKey drawingKey = new PnIDKey(project.Key.ProjectId, drawing.DrawingId);
                ObservableCollection<LineInfoViewModel> lineInfos = context.getLineInfoList(drawingKey) ?? context.createLineInfoListCache(project.Region, drawingKey);
                foreach (LineInfoViewModel line in lineInfos ?? new ObservableCollection<LineInfoViewModel>())
                {
                    context.createPartListCache(project.Region, new PnIDKey(project.Key.ProjectId, drawing.DrawingId, line.LineId));
                    lines.Add(line.LineId);
                }
            }
            return lines;
        }

        /// <summary>The context's project as the cache keys and requests name it.</summary>
        internal struct CloudDocProjectKey
        {
            public CloudDocProjectKey(PnIdModelerContext context)
            {
                Region = context.SelectedProject.Region;
                Key = PnIDKey.NewProjectIdKey(context.SelectedProject.Id);
            }

            public string Region;
            public PnIDKey Key;
        }
    }
}
