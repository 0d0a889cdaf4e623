/*
 * Runs at most one background task per document hash. The task builds the drawing list cache of
 * the context's selected project, unless it is already cached, and can then refresh the pane. The
 * dictionary, always used under its own lock, marks running fetches: stopFetch removes a
 * document's entry without cancelling the task, and the task removes its own entry when it ends,
 * even on failure.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using PnIDModeler;
using PnIDModeler.Models;

namespace RevitModelingHost
{
    /// <summary>
    /// Fetches the drawing list of a reopened document's linked project into its context in the background, for the
    /// drawing selection page; the pane is refreshed when asked.
    /// </summary>
    public static class PnIdProjectFetcher
    {
        private static readonly Dictionary<int, Task> s_fetches = new Dictionary<int, Task>();

        public static void startFetcher(Document doc, bool bInvalidateView)
        {
            int docHash = doc.GetHashCode();
            PnIdModelerContext context = PnIdModelerContext.getPnIDModelerContext(docHash);
            lock (s_fetches)
            {
                // Without a context or a selected project there is nothing to fetch, and an
                // existing entry means a fetch for this document is already running.
                if (context == null || context.SelectedProject == null || s_fetches.ContainsKey(docHash))
                    return;
                s_fetches[docHash] = Task.Run(() =>
                {
                    try
                    {
                        PnIdProjectSyncer.CloudDocProjectKey project = new PnIdProjectSyncer.CloudDocProjectKey(context);
                        if (context.getDrawingInfoList(project.Key) == null)
                            context.createDrawingInfoListCache(project.Region, project.Key);
                        bool stopped;
                        lock (s_fetches)
                            stopped = !s_fetches.ContainsKey(docHash);
                        // The refresh is skipped when stopFetch removed the entry while the
                        // drawings were loading.
                        if (bInvalidateView && !stopped)
                            ClientApp.InvalidateView();
                    }
                    finally
                    {
                        lock (s_fetches)
                            s_fetches.Remove(docHash);
                    }
                });
            }
        }

        public static void stopFetch(Document doc)
        {
            lock (s_fetches)
                s_fetches.Remove(doc.GetHashCode());
        }
    }
}
