// Stand-in for the viewer core library: the associations of a project.
using System.Collections.Generic;
using LightboxCore.Model;

namespace LightboxCore.Repository
{
    public interface IAssociationsRepository
    {
        IEnumerable<Association> FindByLocalId(string localId);
        IEnumerable<Association> FindByExternalId(int referenceId, string externalId);
        IEnumerable<Association> FindByExternalReferenceId(int referenceId);
        void Update(Association association);
        /// <summary>Removes the association of the same local element, reference and outside object; false when there is none.</summary>
        bool Remove(Association association);
    }
}
