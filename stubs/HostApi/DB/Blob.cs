// Stand-in for the host's API: a named block of bytes that a translation hands back in memory.
namespace Autodesk.Revit.DB
{
    public class Blob
    {
        public Blob(string name, byte[] data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }
        public byte[] Data { get; }
    }
}
