// Stand-in for the maker's ribbon library: the common buttons of its task dialog.
using System;

namespace Autodesk.Windows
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
