// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.ProfileType, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class ProfileType
    {
        public void SaveTo(global::System.IO.MemoryStream p0) { }
        public static global::Autodesk.AdvanceSteel.Modelling.ProfileType LoadFrom(global::System.IO.MemoryStream p0, out int p1) { p1 = default; return default; }
        public string InternalName { get; set; }
        public void GetSectionClass(out string p0, out string p1) { p0 = default; p1 = default; }
        public dynamic RunName { get; set; }
        public bool IsDynamic { get; set; }
        public void Dispose() { }
        public double GetGeometricalData(object p0) { return default; }
        public enum eCommonData
        {
            kWidth,
        }
    }
}
