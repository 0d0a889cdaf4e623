// Stand-in for the host's API: what the host hands the connection ranges server: the document, the connection's steel unique id and the window the ranges are shown in.
using System;

namespace Autodesk.Revit.DB.Structure
{
    public class ModifyConnectionRangesServiceData
    {
        private readonly IntPtr m_windowHandle;

        public ModifyConnectionRangesServiceData(Document document, Guid connectionUid, IntPtr windowHandle)
        {
            Document = document;
            ConnectionUid = connectionUid;
            m_windowHandle = windowHandle;
        }

        public Document Document { get; }
        public Guid ConnectionUid { get; }

        public IntPtr GetWindowHandle() => m_windowHandle;
    }
}
