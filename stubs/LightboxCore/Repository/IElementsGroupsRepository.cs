// Stand-in for the viewer core library: the element groups of a project.
using System.Collections.Generic;
using LightboxCore.Model;

namespace LightboxCore.Repository
{
    public interface IElementsGroupsRepository
    {
        IEnumerable<ElementsGroup> FindByElemIdAndRefId(string elementId, int referenceId);
        ElementsGroup FindByGroupId(int groupId);
    }
}
