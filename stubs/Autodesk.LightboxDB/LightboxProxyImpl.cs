// Stand-in for the coordination-model change library: its side of the coordination model links. When a link is
// reloaded at another version of its cloud model, and the document's associations store refers to that model, the
// changes between the two versions are worked out off the host's thread; when the host is next idle they are
// committed into the store (the changes of the model's objects, the version the store last saw) and the user
// interface is told that the calculation finished.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.DB;
using LightboxCore;
using LightboxCoreImpl.UnitOfWork;

namespace Autodesk.LightboxDB
{
    public class LightboxProxyImpl : ILightboxProxy
    {
        private readonly List<(Document Document, string ProjectId, string ItemId, Task<ChangeQueryResponse> Query)> m_pending =
            new List<(Document, string, string, Task<ChangeQueryResponse>)>();

        public static LightboxProxyImpl Instance { get; } = new LightboxProxyImpl();

        public void ExternalDataReloaded(Document doc, ElementId handleTypeId, ExternalDataType curData, ExternalDataType newData)
        {
            var projectId = ExternalDataTypeUtils.GetProjectId(newData);
            var itemId = ExternalDataTypeUtils.GetItemId(newData);
            string version = BIM360ExternalDataTypeServer.LinkProperties.Version.ToString();
            if (!int.TryParse(curData?.GetProperty(version), out var previous) || !int.TryParse(newData?.GetProperty(version), out var current) || previous == current)
            {
                return;
            }
            var lightboxProjectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(doc);
            using (new UnitOfWork(lightboxProjectId, RevitRepoStorageHelper.Instance))
            {
                if (Engine.GetReferencesRepository(lightboxProjectId).FindReferenceId(projectId, itemId) < 0)
                {
                    return;
                }
            }
            var view = newData.GetProperty(BIM360ExternalDataTypeServer.LinkProperties.ViewName.ToString());
            lock (m_pending)
            {
                m_pending.Add((doc, projectId, itemId, QueryChangesRequestHelper.Query(doc, projectId, itemId, view, current, previous)));
            }
        }

        /// <summary>
        /// Commits the finished calculations of the document into its store; their changes, or null when none had
        /// finished. A calculation that failed is dropped.
        /// </summary>
        public List<ChangesBetweenVersions> CommitPendingChangedData(Document doc)
        {
            List<(Document Document, string ProjectId, string ItemId, Task<ChangeQueryResponse> Query)> finished;
            lock (m_pending)
            {
                finished = m_pending.Where(p => p.Document == doc && p.Query.IsCompleted).ToList();
                m_pending.RemoveAll(p => finished.Contains(p));
            }
            var committed = finished.Where(p => p.Query.Status == TaskStatus.RanToCompletion && p.Query.Result.Result == QueryResult.Succeeded).ToList();
            if (committed.Count == 0)
            {
                return null;
            }
            var lightboxProjectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(doc);
            RulesEngine.Change(doc, lightboxProjectId, "Coordination model changes", () =>
            {
                foreach (var calculation in committed)
                {
                    var references = Engine.GetReferencesRepository(lightboxProjectId);
                    var reference = references.FindById(references.FindReferenceId(calculation.ProjectId, calculation.ItemId));
                    if (reference == null)
                    {
                        continue;
                    }
                    var changes = calculation.Query.Result.ChangesBetweenVersions;
                    Engine.ChangesTracker.RecordObjectChanges(lightboxProjectId, reference.Id, changes.ElementChanges);
                    reference.LastKnownVersion = changes.CurrentVersion;
                }
                return committed.Count;
            });
            LightboxClientManager.GetInstance().UIProxy?.ChangesCalculationFinished(doc);
            return committed.Select(p => p.Query.Result.ChangesBetweenVersions).ToList();
        }
    }
}
