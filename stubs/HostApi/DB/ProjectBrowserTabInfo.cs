// Stand-in for the host's API: the project browser's tabs of a document: the active one, and where each is scrolled to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB
{
    public class ProjectBrowserTabInfo
    {
        private static readonly ConditionalWeakTable<Document, ProjectBrowserTabInfo> s_tabInfos = new ConditionalWeakTable<Document, ProjectBrowserTabInfo>();
        private readonly Dictionary<ProjectBrowserTabType, int> m_firstVisibleItemIndexes = new Dictionary<ProjectBrowserTabType, int>();

        public static ProjectBrowserTabInfo GetProjectBrowserTabInfo(Document document) => s_tabInfos.GetValue(document, d => new ProjectBrowserTabInfo());

        public ProjectBrowserTabType ActiveTabType { get; set; } = ProjectBrowserTabType.Views;

        /// <summary>The tabs whose top folder of the browser holds anything.</summary>
        public IList<ProjectBrowserTabType> GetVisibleTabTypes(Document document) =>
            Enum.GetValues(typeof(ProjectBrowserTabType)).Cast<ProjectBrowserTabType>()
                .Where(tab => Autodesk.Revit.UI.ProjectBrowserDataProvider.BuildItems(document).Any(item => item.Tab == tab && item.ViewId != null)).ToList();

        /// <summary>The first item the tab shows; 0 until the browser scrolled it.</summary>
        public int GetFirstVisibleItemIndex(Document document, ProjectBrowserTabType tabType) =>
            m_firstVisibleItemIndexes.TryGetValue(tabType, out var index) ? index : 0;

        public void SetFirstVisibleItemIndex(Document document, int index, ProjectBrowserTabType tabType)
        {
            if (index < 0)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException("The index is negative.");
            }
            m_firstVisibleItemIndexes[tabType] = index;
        }
    }
}
