// Stand-in for the steel connections' storage in the host model: one parameter set of a connection and its kind.
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace SteelConnectionsInterfaces
{
    public class SteelConnectionParameters
    {
        public SteelConnectionParametersType Type { get; set; }
        public string HeaderName { get; set; }
        public IFiler Filer { get; set; } = new Filer();
    }
}
