// Stand-in for the host's API: SteelElementGeometryHistoryData, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public class SteelElementGeometryHistoryData
    {
        public global::System.Guid GetGuid() { return default; }
        public int GetGeometryGenerationHistorySize() { return default; }
        public void GetGeometryGenerationHistory(global::System.IntPtr p0) { }
        public void SetGeometryGenerationHistory(global::System.IntPtr p0, int p1) { }
    }
}
