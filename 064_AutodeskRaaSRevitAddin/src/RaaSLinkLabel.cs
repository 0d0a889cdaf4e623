using System.Windows.Forms;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>The add-in's dialogs' linklabel.</summary>
    public class RaaSLinkLabel : LinkLabel
    {
    }
}
