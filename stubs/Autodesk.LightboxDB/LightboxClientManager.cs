// Stand-in for the coordination-model change library: its client manager. It reads the changes of a link's cloud model
// that a document's associations store holds, ignores or applies the rules to those of a local element's associations,
// and keeps the add-in's user interface that it reports to.
using System.Linq;
using Autodesk.CoordinationModelDB;
using Autodesk.Revit.DB;
using LightboxCore;
using LightboxCore.Model;
using LightboxCoreImpl.UnitOfWork;

namespace Autodesk.LightboxDB
{
    public class LightboxClientManager
    {
        private static readonly LightboxClientManager s_instance = new LightboxClientManager();

        public static LightboxClientManager GetInstance() => s_instance;

        public IUIProxy UIProxy { get; set; }
        public IUIProxyAssociations UIProxyAssocs { get; set; }

        /// <summary>The changes not acknowledged of the cloud model the link shows; null when the store has no reference to it.</summary>
        public ChangesStatus GetChangesStatusFromRepo(Document doc, ElementId linkId)
        {
            var data = ExternalDataTypeUtils.GetExternalDataType(doc, linkId);
            if (data == null)
            {
                return null;
            }
            var projectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(doc);
            using (new UnitOfWork(projectId, RevitRepoStorageHelper.Instance))
            {
                int referenceId = Engine.GetReferencesRepository(projectId).FindReferenceId(ExternalDataTypeUtils.GetProjectId(data), ExternalDataTypeUtils.GetItemId(data));
                if (referenceId < 0)
                {
                    return null;
                }
                var status = new ChangesStatus { ReferenceId = referenceId };
                foreach (var change in Engine.ChangesTracker.GetObjectChanges(projectId, referenceId))
                {
                    if (change.ChangeType == ChangeTypeEnum.MODIFY)
                    {
                        status.ModifiedElements[change.ExternalId] = change;
                    }
                    else if (change.ChangeType == ChangeTypeEnum.DELETE)
                    {
                        status.DeletedElements[change.ExternalId] = change;
                    }
                }
                return status;
            }
        }

        /// <summary>Acknowledges the changes (not acknowledged yet) of the objects associated with the element; the number acknowledged.</summary>
        public int IgnoreChangesForRvtElement(Document doc, ElementId elementId, ChangesStatus changes) =>
            ForElement(doc, elementId, changes, "IgnoreChanges", (projectId, association) =>
            {
                Engine.ChangesTracker.AcknowledgeObjectChanges(projectId, association.ReferenceId, association.ExternalId);
                return true;
            });

        /// <summary>Applies the rules of the element's associations with changed objects; the number applied.</summary>
        public int ExecuteRulesOnChangesForRvtElement(Document doc, ElementId elementId, ChangesStatus changes) =>
            ForElement(doc, elementId, changes, "ApplyRules", (projectId, association) => RulesEngine.Apply(doc, projectId, association));

        private int ForElement(Document doc, ElementId elementId, ChangesStatus changes, string request, System.Func<string, Association, bool> act)
        {
            if (doc == null || elementId == null || changes == null)
            {
                return 0;
            }
            var projectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(doc);
            int done = RulesEngine.Change(doc, projectId, request, () => Engine.GetAssociationsRepository(projectId).FindByLocalId(elementId.ToString())
                .Where(a => a.ReferenceId == changes.ReferenceId && (changes.ModifiedElements.ContainsKey(a.ExternalId) || changes.DeletedElements.ContainsKey(a.ExternalId))
                    && !Engine.ChangesTracker.IsAcknowledged(projectId, a.ReferenceId, a.ExternalId))
                .Count(a => act(projectId, a)));
            if (done > 0)
            {
                Autodesk.Revit.DB.LightboxClientManager.GetInstance().ChangesRequestForElementExecuted(doc, elementId, request);
                UIProxyAssocs?.LighboxReposUpdated(projectId);
            }
            return done;
        }
    }
}
