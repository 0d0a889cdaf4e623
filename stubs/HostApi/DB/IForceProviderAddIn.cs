// Stand-in for the host's API: an add-in that gives the host member forces, under named force paths (load cases or results sets).
using System.Collections.Generic;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public interface IForceProviderAddIn
    {
        string GetName();

        /// <summary>The force paths the add-in has for the document.</summary>
        List<string> GetForcePaths(Document document);

        /// <summary>The forces at the member's ends under the path; none when it has none.</summary>
        IList<MemberForces> GetMemberForces(Document document, string path, ElementId memberId);
    }
}
