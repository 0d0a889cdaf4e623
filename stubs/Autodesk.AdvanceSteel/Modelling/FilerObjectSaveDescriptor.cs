// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.FilerObjectSaveDescriptor, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class FilerObjectSaveDescriptor
    {
        public FilerObjectSaveDescriptor() { }
        public int GetNumBytes() { return default; }
        public void SaveTo(global::System.IO.MemoryStream p0) { }
        public bool LoadFrom(global::System.IO.MemoryStream p0, out int p1) { p1 = default; return default; }
        public global::System.Guid Id { get; set; }
        public FilerObjectSaveDescriptor(global::Autodesk.AdvanceSteel.CADAccess.FilerObject p0, dynamic p1) { }
        public void Dispose() { }
    }
}
