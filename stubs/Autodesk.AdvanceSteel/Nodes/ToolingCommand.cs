// Stand-in for the steel modelling library: Autodesk.AdvanceSteel.Nodes.ToolingCommand, with the members its callers use.
namespace Autodesk.AdvanceSteel.Nodes
{
    public partial class ToolingCommand
    {
    }
}
