// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.ASModelProxy, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class ASModelProxy : global::System.IDisposable
    {
        public ASModelProxy() { }
        public ASModelProxy(global::Autodesk.AdvanceSteel.ExternalDb.UidDictionary p0) { }
        public void AddNewObjects(global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.Modelling.FilerObjectSaveDescriptor> p0) { }
        public void UpdateObjects(global::System.Collections.Generic.List<global::Autodesk.AdvanceSteel.Modelling.FilerObjectSaveDescriptor> p0) { }
        public void Dispose() { }
    }
}
