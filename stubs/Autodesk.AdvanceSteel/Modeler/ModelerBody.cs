// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modeler.ModelerBody, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modeler
{
    public partial class ModelerBody
    {
        public void Dispose() { }
    }
}
