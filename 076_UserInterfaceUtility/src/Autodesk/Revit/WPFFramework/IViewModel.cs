using System;

namespace Autodesk.Revit.WPFFramework
{
    /// <summary>
    /// A screen's model: it tells whether the user has unsaved changes.
    /// </summary>
    public interface IViewModel
    {
        Boolean IsDirty { get; }

        event EventHandler IsDirtyChanged;
    }
}
