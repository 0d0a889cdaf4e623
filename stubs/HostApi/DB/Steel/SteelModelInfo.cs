// Stand-in for the host's API: SteelModelInfo, with the members the steel add-ins use.
namespace Autodesk.Revit.DB.Steel
{
    public class SteelModelInfo
    {
        public static global::Autodesk.Revit.DB.Steel.SteelModelInfo Instance(global::Autodesk.Revit.DB.Document p0) { return default; }
        public string ExtModelId { get; set; }
        public void SetExtModelLocalChangesIncrement(global::System.Guid p0, global::System.IntPtr p1, int p2) { }
        public void ResetLocalIncrementalChanges() { }
        public bool GetExtModelDataHash(global::Autodesk.Revit.DB.Steel.SteelModelFlavour p0, out string p1) { p1 = default; return default; }
        public int GetExtModelDataSize(global::Autodesk.Revit.DB.Steel.SteelModelFlavour p0) { return default; }
        public bool GetExtModelData(global::Autodesk.Revit.DB.Steel.SteelModelFlavour p0, global::System.IntPtr p1, int p2) { return default; }
        public int GetExtModelChangesIncrementsCount() { return default; }
        public int GetExtModelChangesIncrementSize(int p0) { return default; }
        public bool GetExtModelChangesIncrement(int p0, global::System.IntPtr p1, int p2) { return default; }
        public int GetExtModelLocalChangesIncrementSize() { return default; }
        public bool GetExtModelLocalChangesIncrement(global::System.IntPtr p0, int p1) { return default; }
        public void Reset(object p0) { }
        public void SetExtModelData(global::Autodesk.Revit.DB.Steel.SteelModelFlavour p0, global::System.IntPtr p1, int p2, string p3) { }
    }
}
