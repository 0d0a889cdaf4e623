// Stand-in for the host's API: the id of a dockable pane, built-in or an add-in's.
using System;

namespace Autodesk.Revit.UI
{
    public class DockablePaneId
    {
        public DockablePaneId(Guid guid)
        {
            Guid = guid;
        }

        public Guid Guid { get; }
    }
}
