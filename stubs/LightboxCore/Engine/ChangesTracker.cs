// Stand-in for the viewer core library: the changes of outside objects that the user acknowledged, per project; kept with
// the project's repositories.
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

        private static string Key(int referenceId, string externalId) => referenceId + ":" + externalId;
    }
}
