// Stand-in for the plant cloud data library: the link of a plant project to its hub project.
namespace Autodesk.ProcessPower.P360.Data
{
    public class A360Link
    {
        public string Link { get; set; }
    }
}
