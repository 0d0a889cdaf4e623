// Stand-in for the host's API: the definition (name) of a parameter.
namespace Autodesk.Revit.DB
{
    public class Definition
    {
        internal Definition(string name) { Name = name; }

        public string Name { get; }
    }
}
