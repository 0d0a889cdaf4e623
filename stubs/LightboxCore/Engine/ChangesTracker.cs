// Stand-in for the viewer core library: the changes of outside objects found for each reference, and those the user
// acknowledged, per project; kept with the project's repositories.
using System.Collections.Generic;
using System.Linq;
using LightboxCore.Model;

namespace LightboxCore
{
    public class ChangesTracker
    {
        public void AcknowledgeObjectChanges(string projectId, int referenceId, string externalId)
        {
            var key = Key(referenceId, externalId);
            var acknowledged = Engine.Project(projectId).Acknowledged;
            if (!acknowledged.Contains(key))
            {
                acknowledged.Add(key);
            }
        }

        /// <summary>Stand-in plumbing: whether the changes of the object were acknowledged.</summary>
        public bool IsAcknowledged(string projectId, int referenceId, string externalId) =>
            Engine.Project(projectId).Acknowledged.Contains(Key(referenceId, externalId));

        /// <summary>
        /// Stand-in plumbing: the changes found in the referenced model; each replaces the object's earlier change, and
        /// a changed object is no longer acknowledged.
        /// </summary>
        public void RecordObjectChanges(string projectId, int referenceId, IEnumerable<ChangeInfo> changes)
        {
            var project = Engine.Project(projectId);
            if (!project.Changes.TryGetValue(referenceId, out var known))
            {
                project.Changes[referenceId] = known = new List<ChangeInfo>();
            }
            foreach (var change in changes)
            {
                known.RemoveAll(c => c.ExternalId == change.ExternalId);
                known.Add(change);
                project.Acknowledged.Remove(Key(referenceId, change.ExternalId));
            }
        }

        /// <summary>Stand-in plumbing: the changes of the referenced model that were not acknowledged.</summary>
        public List<ChangeInfo> GetObjectChanges(string projectId, int referenceId) =>
            Engine.Project(projectId).Changes.TryGetValue(referenceId, out var known)
                ? known.Where(c => !IsAcknowledged(projectId, referenceId, c.ExternalId)).ToList() : new List<ChangeInfo>();

        private static string Key(int referenceId, string externalId) => referenceId + ":" + externalId;
    }
}
