/*
 * Runs a menu item's bound command from a mouse button handler, passing a null parameter, and only
 * when CanExecute(null) returns true.
 */
namespace TwinmotionForRevit
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for SubstitutionMenu.xaml
    /// </summary>
    public partial class SubstitutionMenu : UserControl
    {
        public SubstitutionMenu()
        {
            InitializeComponent();
        }

        private void OnClickSubstitutionMenu(object sender, MouseButtonEventArgs e)
        {
            // Senders that are not a MenuItem, and menu items with no command, are ignored.
            if (sender is MenuItem item && item.Command != null)
            {
                if (item.Command.CanExecute(null))
                {
                    item.Command.Execute(null);
                }
            }
        }
    }
}
