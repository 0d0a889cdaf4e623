using System;
using Autodesk.Revit.DB;

namespace Autodesk.SteelConnectionsDB.Utils
{
    /// <summary>What the database add-in asks of the user interface add-in, which sets itself as SteelModelManager.UIProxy.</summary>
    internal interface IUIProxy
    {
        bool IsInSketchMode(Document doc);
        void DocStatusChanged(EventArgs e);
        void DisplayWarning(string strTitle, string strWarning, string strAdditionalInfo = "");
    }
}
