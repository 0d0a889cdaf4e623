// Stand-in for the coordination-model change library: applies the rules of associations to the changes of the outside
// objects they associate. An association whose rule set holds rules has its local element's rule scripts run (by the
// add-in's user interface) and its object's changes acknowledged; one without rules keeps its changes.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using LightboxCore;
using LightboxCore.Model;
using LightboxCoreImpl.UnitOfWork;

namespace Autodesk.LightboxDB
{
    public static class RulesEngine
    {
        /// <summary>Applies the rules of every association whose outside object has changes not acknowledged; the number applied.</summary>
        public static int ExecuteRules(Document doc)
        {
            var projectId = RevitRepoStorageHelper.GetOrCreateLightboxProjectId(doc);
            return Change(doc, projectId, "Apply rules", () =>
            {
                var references = Engine.GetReferencesRepository(projectId);
                var associations = Engine.GetAssociationsRepository(projectId);
                int applied = 0;
                for (int referenceId = 1; referenceId <= references.Count(); referenceId++)
                {
                    var changed = new HashSet<string>(Engine.ChangesTracker.GetObjectChanges(projectId, referenceId).Select(c => c.ExternalId));
                    foreach (var association in associations.FindByExternalReferenceId(referenceId).Where(a => changed.Contains(a.ExternalId)))
                    {
                        applied += Apply(doc, projectId, association) ? 1 : 0;
                    }
                }
                return applied;
            });
        }

        /// <summary>Runs the association's rules and acknowledges its object's changes; false when its rule set holds no rules.</summary>
        internal static bool Apply(Document doc, string projectId, Association association)
        {
            var rules = Engine.GetRulesSetRepository(projectId).FindById(association.RulesSetId)?.Rules;
            if (rules == null || rules.Count == 0 || association.IsLocalGroup || !long.TryParse(association.LocalId, out var localId))
            {
                return false;
            }
            LightboxClientManager.GetInstance().UIProxy?.ExecuteDynamoScripts(doc, new ElementId(localId));
            Engine.ChangesTracker.AcknowledgeObjectChanges(projectId, association.ReferenceId, association.ExternalId);
            return true;
        }

        /// <summary>
        /// Runs a change of the document's associations store in a unit of work, written into the document in one
        /// transaction unless one is open; kept only when it changed something.
        /// </summary>
        internal static int Change(Document doc, string projectId, string name, System.Func<int> change)
        {
            using (var transaction = doc.IsModifiable ? null : new Transaction(doc, name))
            using (var unitOfWork = new UnitOfWork(projectId, RevitRepoStorageHelper.Instance))
            {
                transaction?.Start();
                int changed = change();
                if (changed > 0)
                {
                    unitOfWork.Commit();
                    transaction?.Commit();
                }
                else
                {
                    unitOfWork.Cancel();
                    transaction?.RollBack();
                }
                return changed;
            }
        }
    }
}
