// Stand-in for the steel modelling library: the outcome of an audit of the steel model.
namespace Autodesk.AdvanceSteel.CADAccess
{
    public enum eAuditCheckResult
    {
        eNoFabricationFound,
        eOk,
        eNotOk,
    }
}
