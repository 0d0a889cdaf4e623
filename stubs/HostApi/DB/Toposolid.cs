// Stand-in for the host's API: a toposolid; the document's cut-void stability setting of toposolids, kept in the
// project information's parameter "CutVoidStability" so the model file keeps it.
namespace Autodesk.Revit.DB
{
    public class Toposolid : Element
    {
        private const string CutVoidStability = "CutVoidStability";

        public Toposolid(Document document) : base(document) { }

        public static bool IsCutVoidStabilityEnabled(Document document) =>
            document.ProjectInformation.ParameterStore.TryGetValue(CutVoidStability, out var value) && System.Convert.ToBoolean(value);

        public static void SetCutVoidStability(Document document, bool enable)
        {
            if (!document.IsModifiable)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document can't be modified outside a transaction.");
            }
            document.ProjectInformation.ParameterStore[CutVoidStability] = enable ? 1 : 0;
        }
    }
}
