// Stand-in for the host's API: what the host hands the connection parameters server: the document, the connection's steel unique id, the owner window (none for the docked editor) and the manager of modeless editors.
using System;

namespace Autodesk.Revit.DB.Structure
{
    public class ModifyConnectionParametersServiceData
    {
        private readonly IntPtr m_windowHandle;

        public ModifyConnectionParametersServiceData(Document document, Guid connectionUid, IntPtr windowHandle, ModelessUIManager modelessManager)
        {
            Document = document;
            ConnectionUid = connectionUid;
            m_windowHandle = windowHandle;
            ModelessManager = modelessManager;
        }

        public Document Document { get; }
        public Guid ConnectionUid { get; }
        public ModelessUIManager ModelessManager { get; }

        public IntPtr GetWindowHandle() => m_windowHandle;
    }
}
