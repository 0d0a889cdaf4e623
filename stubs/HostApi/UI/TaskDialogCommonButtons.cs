// Stand-in for the host's API: the common buttons of a task dialog.
using System;

namespace Autodesk.Revit.UI
{
    [Flags]
    public enum TaskDialogCommonButtons
    {
        None = 0,
        Ok = 1,
        Yes = 2,
        No = 4,
        Cancel = 8,
        Retry = 16,
        Close = 32,
    }
}
