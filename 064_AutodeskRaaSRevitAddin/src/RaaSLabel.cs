using System.Windows.Forms;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>The add-in's dialogs' label.</summary>
    public class RaaSLabel : Label
    {
    }
}
