// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.CADAccess.eAuditCheckResult, with the members its callers use.
namespace Autodesk.AdvanceSteel.CADAccess
{
    public enum eAuditCheckResult
    {
        eNoFabricationFound,
        eOk,
        eNotOk,
    }
}
