// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Modelling.Modeler, with the members its callers use.
namespace Autodesk.AdvanceSteel.Modelling
{
    public partial class Modeler
    {
        public static dynamic BodyContext { get; set; }
    }
}
