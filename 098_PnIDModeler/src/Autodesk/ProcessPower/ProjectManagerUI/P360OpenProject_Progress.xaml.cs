/*
 * Code-behind for the progress panel; it only loads its XAML and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// Logica di interazione per P360OpenProject_Progress.xaml
    /// </summary>
    public partial class P360OpenProject_Progress : System.Windows.Controls.UserControl
    {
        public P360OpenProject_Progress()
        {
            InitializeComponent();
        }
    }
}
