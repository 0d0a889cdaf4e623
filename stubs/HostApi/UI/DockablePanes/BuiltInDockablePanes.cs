// Stand-in for the host's API: the ids of the host's own dockable panes.
using System;

namespace Autodesk.Revit.UI.DockablePanes
{
    public static class BuiltInDockablePanes
    {
        /// <summary>The project browser (views, sheets and families of the active document).</summary>
        public static DockablePaneId ViewBrowser { get; } = new DockablePaneId(new Guid("b5d9e1f2-0c3a-4b6e-9a41-7e2f5c8d0b01"));
    }
}
