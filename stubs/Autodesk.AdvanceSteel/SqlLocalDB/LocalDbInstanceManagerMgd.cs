// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.SqlLocalDB.LocalDbInstanceManagerMgd, with the members its callers use.
namespace Autodesk.AdvanceSteel.SqlLocalDB
{
    public partial class LocalDbInstanceManagerMgd
    {
        public LocalDbInstanceManagerMgd() { }
        public LocalDbInstanceManagerMgd(string p0) { }
        public bool verifyInstanceHealth() { return default; }
        public bool repairInstance() { return default; }
    }
}
