// Stand-in for the host's API: the path of a model file on this machine.
namespace Autodesk.Revit.DB
{
    public class FilePath : ModelPath
    {
        public FilePath(string path) : base(path) { LocalPath = path; }

        /// <summary>Stand-in plumbing: the file's path.</summary>
        public string LocalPath { get; }
    }
}
