// Stand-in for the drawing database library: the working database, the one of the current document.
using Autodesk.AdvanceSteel.DocumentManagement;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public static class HostApplicationServices
    {
        public static Database WorkingDatabase
        {
            get => DocumentManager.GetCurrentDocument()?.CurrentCADDatabase;
            set => DocumentManager.MakeCurrent(value);
        }
    }
}
