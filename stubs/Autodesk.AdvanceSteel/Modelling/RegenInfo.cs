// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.RegenInfo, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class RegenInfo
    {
        public eRegenReason _reason { get; set; }
        public void AddChild(global::System.Guid p0, object p1) { }
        [global::System.Flags]
        public enum eRegenReason
        {
            kErased = 1,
            kHardFeatureChanged = 2,
            kAll = 4,
            kHardChange = 8,
            kNotify = 16,
            kSupport = 32,
            kWeakFeatureChanged = 64,
            kUnset = 0,
        }
    }
}
