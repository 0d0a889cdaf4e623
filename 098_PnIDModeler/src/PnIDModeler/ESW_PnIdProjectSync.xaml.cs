/*
 * Code-behind for a sync panel whose only logic sends a hyperlink click to the host app, opening
 * Revit help at a fixed topic id.
 */
using System.Windows;
using System.Windows.Controls;

namespace PnIDModeler
{
    /// <summary>
    /// Interaction logic for ESW_PnIdProjectSync.xaml
    /// </summary>
    public partial class ESW_PnIdProjectSync : UserControl
    {
        public ESW_PnIdProjectSync()
        {
            InitializeComponent();
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            ClientApp.HostApp.LaunchRevitHelp("HID_MEP_PNID_MODELER");
        }

    }
}
