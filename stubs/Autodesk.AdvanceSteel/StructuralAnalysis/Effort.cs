// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.StructuralAnalysis.Effort, with the members its callers use.
namespace Autodesk.AdvanceSteel.StructuralAnalysis
{
    public partial class Effort
    {
        public global::Autodesk.AdvanceSteel.StructuralAnalysis.Effort GetCopy() { return default; }
        public string LoadCaseName { get; set; }
        public global::Autodesk.AdvanceSteel.Geometry.Vector3d F { get; set; }
        public global::Autodesk.AdvanceSteel.Geometry.Vector3d M { get; set; }
        public double Fx { get; set; }
        public double Fy { get; set; }
        public double Fz { get; set; }
        public double Mx { get; set; }
        public double My { get; set; }
        public double Mz { get; set; }
    }

    public static class EffortExtensions
    {
        /// <summary>Writes the efforts into the filer, one item per effort.</summary>
        public static void WriteEfforts(this global::System.Collections.Generic.List<Effort> efforts, ref global::Autodesk.AdvanceSteel.ConstructionTypes.Filer filer)
        {
            filer.WriteItem(efforts.Count, "EffortsCount");
            for (int i = 0; i < efforts.Count; i++)
                filer.WriteItem(efforts[i], "Effort" + i);
        }
    }
}
