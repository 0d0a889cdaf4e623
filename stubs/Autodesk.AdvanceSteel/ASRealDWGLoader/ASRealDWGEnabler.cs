// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.ASRealDWGLoader.ASRealDWGEnabler, with the members its callers use.
namespace Autodesk.AdvanceSteel.ASRealDWGLoader
{
    public partial class ASRealDWGEnabler
    {
        public ASRealDWGEnabler() { }
        public void SetCurrentDatabase(global::Autodesk.AutoCAD.DatabaseServices.Database p0) { }
        public bool MarkUndoStart(object p0) { return default; }
        public bool MarkUndoEnd(global::Autodesk.AutoCAD.DatabaseServices.Database p0) { return default; }
        public bool Undo(global::Autodesk.AutoCAD.DatabaseServices.Database p0, int p1) { return default; }
        public ASRealDWGEnabler(global::Autodesk.AutoCAD.DatabaseServices.Database p0, bool p1) { }
        public bool EnableUndo(global::Autodesk.AutoCAD.DatabaseServices.Database p0) { return default; }
    }
}
