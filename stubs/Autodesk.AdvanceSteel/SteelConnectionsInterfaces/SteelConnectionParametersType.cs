// Stand-in for the steel modelling library: SteelConnectionsInterfaces.SteelConnectionParametersType, with the members its callers use.
namespace SteelConnectionsInterfaces
{
    public enum SteelConnectionParametersType
    {
        Connection,
        CodeCheck,
        Settings,
    }
}
