// Stand-in for the steel modelling library: a tooling command of the joint nodes; its callers only name it.
namespace Autodesk.AdvanceSteel.Nodes
{
    public class ToolingCommand
    {
    }
}
