/*
 * Window that shows hole definition settings, bound to the data it is given.
 */
namespace Autodesk.SteelConnectionsUI.GUI
{
    public partial class HoleDefinitionDialog : System.Windows.Window
    {
        public HoleDefinitionDialog(HoleDefinitionDataUI uiData)
        {
            InitializeComponent();
            DataContext = uiData;
        }
    }
}
