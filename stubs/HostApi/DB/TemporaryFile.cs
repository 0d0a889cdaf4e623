// Stand-in for the host's API: TemporaryFile, with the members the steel add-ins use.
namespace Autodesk.Revit.DB
{
    public class TemporaryFile : global::System.IDisposable
    {
        public TemporaryFile() { }
        public TemporaryFile(string p0) { }
        public string FilePath { get; set; }
        public void Dispose() { }
    }
}
