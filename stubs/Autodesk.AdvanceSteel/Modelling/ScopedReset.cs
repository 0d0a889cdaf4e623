// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.ScopedReset, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class ScopedReset<T> : global::System.IDisposable
    {
        public ScopedReset() { }
        public ScopedReset(global::System.Func<object> p0, global::System.Action<object> p1, bool p2) { }
        public void Dispose() { }
    }
}
