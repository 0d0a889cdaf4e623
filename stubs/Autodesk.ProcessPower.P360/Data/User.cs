// Stand-in for the plant cloud data library: a user as a document's lock or revision names it.
namespace Autodesk.ProcessPower.P360.Data
{
    public class User
    {
        public string Name { get; set; }
    }
}
