// Stand-in for the host's API: an element's data as a rebar host: the cover of its faces (its parameter "CoverTypeId").
namespace Autodesk.Revit.DB.Structure
{
    public class RebarHostData
    {
        private readonly Element m_host;

        private RebarHostData(Element host)
        {
            m_host = host;
        }

        public static RebarHostData GetRebarHostData(Element host) => host == null ? null : new RebarHostData(host);

        public RebarCoverType GetCoverType(Reference face) =>
            m_host.ParameterStore.TryGetValue("CoverTypeId", out var id) ? m_host.Document.GetElement(id as ElementId) as RebarCoverType : null;
    }
}
