// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ExternalDb.UidDictionary, with the members its callers use.
namespace Autodesk.AdvanceSteel.ExternalDb
{
    public partial class UidDictionary
    {
        public string GetHandle(global::System.Guid p0) { return default; }
        public global::System.Guid GetUid(string p0) { return default; }
        public void SetDirty() { }
    }
}
