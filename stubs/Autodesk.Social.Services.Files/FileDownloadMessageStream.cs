// Stand-in for the maker's files service contracts: the answer to a file download, the file's content as a stream.
using System;
using System.IO;

namespace Autodesk.Social.Services.Files.ServiceContracts.Client.Internals
{
    public class FileDownloadMessageStream : IDisposable
    {
        public FileDownloadMessageStream(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }

        public void Dispose()
        {
            Stream.Dispose();
        }
    }
}
