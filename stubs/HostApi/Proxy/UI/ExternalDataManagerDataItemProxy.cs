// Stand-in for the host's API: the host-side row of the outside data manager window.
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Proxy.UI
{
    public class ExternalDataManagerDataItemProxy : IDisposable
    {
        private bool m_disposed;

        public ExternalDataManagerDataItemProxy(ExternalDataManagerDataItemIdProxy id)
        {
            Id = id;
        }

        public ExternalDataManagerDataItemProxy(ExternalDataManagerDataItemProxy other)
        {
            Id = other.Id;
            Name = other.Name;
            Path = other.Path;
            Size = other.Size;
            Count = other.Count;
            Status = other.Status;
            ReferenceType = other.ReferenceType;
            PathType = other.PathType;
            Resolution = other.Resolution;
            Version = other.Version;
            LocalAlias = other.LocalAlias;
            PositionsNotSaved = other.PositionsNotSaved;
        }

        public ExternalDataManagerDataItemIdProxy Id { get; }
        public string Name { get; set; } = string.Empty;
        public string Path { get; set; } = string.Empty;
        public int Size { get; set; }
        public int Count { get; set; }
        public LinkedFileStatus Status { get; set; }
        public string ReferenceType { get; set; } = string.Empty;
        public string PathType { get; set; } = string.Empty;
        public string Resolution { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        public string LocalAlias { get; set; } = string.Empty;
        public int PositionsNotSaved { get; set; }
        public bool IsValidObject => !m_disposed;

        public void Dispose() => m_disposed = true;
    }
}
