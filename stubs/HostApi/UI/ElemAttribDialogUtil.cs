// Stand-in for the host's API: opens the host's own element settings dialogs, which the stand-in reports.
using System;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public static class ElemAttribDialogUtil
    {
        public static void ShowEnergyDataSettingsDialog(Document document, bool showAll) =>
            Console.WriteLine($"[dialog] energy settings of {document.Title}");
    }
}
