// Stand-in for the steel connections' storage in the host model: the kinds of parameter sets a connection keeps.
namespace SteelConnectionsInterfaces
{
    public enum SteelConnectionParametersType
    {
        Connection,
        CodeCheck,
        Settings,
    }
}
