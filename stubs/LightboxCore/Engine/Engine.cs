// Stand-in for the viewer core library: its engine, which keeps each project's associations, references, element groups,
// rule sets and acknowledged changes in memory (a unit of work reads them from and writes them to a storage), the rules it
// knows and the tracker of acknowledged changes.
using System;
using System.Collections.Generic;
using System.Linq;
using LightboxCore.Model;
using LightboxCore.Repository;

namespace LightboxCore
{
    public static partial class Engine
    {
        private static readonly Dictionary<string, ProjectData> s_projects = new Dictionary<string, ProjectData>();

        public static RulesManager RulesManager { get; } = new RulesManager();
        public static ChangesTracker ChangesTracker { get; } = new ChangesTracker();

        public static IAssociationsRepository GetAssociationsRepository(string projectId) => Project(projectId);
        public static IReferencesRepository GetReferencesRepository(string projectId) => Project(projectId);
        public static IElementsGroupsRepository GetElementsGroupsRepository(string projectId) => Project(projectId);
        public static IRulesSetRepository GetRulesSetRepository(string projectId) => Project(projectId);

        internal static ProjectData Project(string projectId)
        {
            if (!s_projects.TryGetValue(projectId ?? string.Empty, out var project))
            {
                project = new ProjectData();
                s_projects[projectId ?? string.Empty] = project;
            }
            return project;
        }

        internal static void SetProject(string projectId, ProjectData project) => s_projects[projectId ?? string.Empty] = project;

        internal static bool IsLoaded(string projectId) => s_projects.ContainsKey(projectId ?? string.Empty);
    }

    /// <summary>The repositories of one project; written as JSON into a storage.</summary>
    internal class ProjectData : IAssociationsRepository, IReferencesRepository, IElementsGroupsRepository, IRulesSetRepository
    {
        public List<Association> Associations { get; set; } = new List<Association>();
        public List<Reference> References { get; set; } = new List<Reference>();
        public List<ElementsGroup> Groups { get; set; } = new List<ElementsGroup>();
        public List<RulesSet> RulesSets { get; set; } = new List<RulesSet>();
        public List<string> Acknowledged { get; set; } = new List<string>();
        /// <summary>The outside objects' changes found for each reference, by reference id.</summary>
        public Dictionary<int, List<ChangeInfo>> Changes { get; set; } = new Dictionary<int, List<ChangeInfo>>();

        public IEnumerable<Association> FindByLocalId(string localId) => Associations.Where(a => a.LocalId == localId).ToList();

        public IEnumerable<Association> FindByExternalId(int referenceId, string externalId) =>
            Associations.Where(a => a.ReferenceId == referenceId && a.ExternalId == externalId).ToList();

        public IEnumerable<Association> FindByExternalReferenceId(int referenceId) => Associations.Where(a => a.ReferenceId == referenceId).ToList();

        /// <summary>Replaces the association of the same local element, reference and outside object.</summary>
        public void Update(Association association)
        {
            var index = Associations.FindIndex(a => Same(a, association));
            if (index < 0)
            {
                throw new InvalidOperationException("The association is not in the repository.");
            }
            Associations[index] = association;
        }

        public bool Remove(Association association) => Associations.RemoveAll(a => Same(a, association)) > 0;

        internal static bool Same(Association a, Association b) => a.LocalId == b.LocalId && a.ReferenceId == b.ReferenceId && a.ExternalId == b.ExternalId;

        public int FindReferenceId(string projectId, string lineageId) =>
            References.FirstOrDefault(r => r.ProjectId == projectId && r.LineageId == lineageId)?.Id ?? -1;

        public Reference FindById(int id) => References.FirstOrDefault(r => r.Id == id);

        public int Count() => References.Count;

        public IEnumerable<ElementsGroup> FindByElemIdAndRefId(string elementId, int referenceId) =>
            Groups.Where(g => g.ReferenceId == referenceId && g.ElementIds.Contains(elementId)).ToList();

        public ElementsGroup FindByGroupId(int groupId) => Groups.FirstOrDefault(g => g.Id == groupId);

        RulesSet IRulesSetRepository.FindById(int id) => RulesSets.FirstOrDefault(s => s.Id == id);

        public int FindRulesSetId(IEnumerable<Guid> rules)
        {
            var wanted = new HashSet<Guid>(rules);
            return RulesSets.FirstOrDefault(s => wanted.SetEquals(s.Rules))?.Id ?? -1;
        }

        public RulesSet Add(RulesSet rulesSet)
        {
            rulesSet.Id = RulesSets.Count == 0 ? 1 : RulesSets.Max(s => s.Id) + 1;
            RulesSets.Add(rulesSet);
            return rulesSet;
        }

        internal Reference AddReference(string projectId, string lineageId)
        {
            var reference = new Reference { Id = References.Count == 0 ? 1 : References.Max(r => r.Id) + 1, ProjectId = projectId, LineageId = lineageId };
            References.Add(reference);
            return reference;
        }
    }
}
