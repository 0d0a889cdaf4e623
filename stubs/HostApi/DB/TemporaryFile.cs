// Stand-in for the host's API: a temporary file, deleted when it is disposed.
using System;
using System.IO;

namespace Autodesk.Revit.DB
{
    public class TemporaryFile : IDisposable
    {
        public TemporaryFile(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; }

        public void Dispose()
        {
            if (!string.IsNullOrEmpty(FilePath) && File.Exists(FilePath))
                File.Delete(FilePath);
        }
    }
}
