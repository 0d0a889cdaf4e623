/*
 * Code-behind for a filler panel that only loads its XAML and holds no state or handlers.
 */
using System.Windows;
using System.Windows.Controls;

using PnIDModeler;
using System.Xml.Serialization;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Logica di interazione per P360OpenProject_Filler.xaml
    /// </summary>
    public partial class P360OpenProject_Filler : System.Windows.Controls.UserControl
    {
        public P360OpenProject_Filler()
        {
            InitializeComponent();
        }

    }
}
