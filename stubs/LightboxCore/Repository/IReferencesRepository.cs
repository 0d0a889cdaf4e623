// Stand-in for the viewer core library: the models a project's associations refer to.
using LightboxCore.Model;

namespace LightboxCore.Repository
{
    public interface IReferencesRepository
    {
        /// <summary>The id of the reference to the model of this project and lineage; -1 when there is none.</summary>
        int FindReferenceId(string projectId, string lineageId);
        Reference FindById(int id);
        int Count();
    }
}
