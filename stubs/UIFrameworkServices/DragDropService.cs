// Stand-in for the host's UI framework services: files dropped on the host's window open as the host opens model files.
using System;
using System.IO;

namespace UIFrameworkServices
{
    public static class DragDropService
    {
        /// <summary>Stand-in plumbing: how the host opens a model file; the host start sets it.</summary>
        public static Action<string> FileOpener { get; set; } = path => throw new InvalidOperationException("The host opens no model files.");

        /// <summary>Opens each dropped file that exists.</summary>
        public static void openFiles(string[] fileNames)
        {
            foreach (var fileName in fileNames)
            {
                if (File.Exists(fileName))
                {
                    FileOpener(fileName);
                }
            }
        }
    }
}
