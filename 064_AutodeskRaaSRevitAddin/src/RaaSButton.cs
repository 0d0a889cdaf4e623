using System.Windows.Forms;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>The add-in's dialogs' button.</summary>
    public class RaaSButton : Button
    {
    }
}
