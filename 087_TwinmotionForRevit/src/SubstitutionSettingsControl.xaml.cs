/*
 * Lets the user pick the Twinmotion library folder for the settings view model through a Windows
 * Forms folder browser. The dialog opens at the view model's current TMLibPath when that directory
 * exists, and otherwise at the user profile folder. A chosen folder is written back to TMLibPath
 * only when the dialog returns OK, so cancelling leaves the path untouched.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using System.IO;
using System.Windows.Forms;

namespace TwinmotionForRevit
{
    /// <summary>
    /// Interaction logic for SubstitutionSettingsControl.xaml
    /// </summary>
    public partial class SubstitutionSettingsControl : System.Windows.Controls.UserControl
    {
        public SubstitutionSettingsControl()
        {
            InitializeComponent();
        }

        private void OnChangeLibPath(object sender, RoutedEventArgs e)
        {
            // Does nothing unless the DataContext is a SubstitutionSettingsViewModel.
            if (DataContext is not SubstitutionSettingsViewModel vm) { return; }

            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.ShowNewFolderButton = false;

            var defaultPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);

            dialog.SelectedPath = defaultPath;
            bool useDefaultPath = true;
            // An exception while building the DirectoryInfo, such as from a null or malformed
            // TMLibPath, is swallowed and leaves the profile folder as the starting point.
            try
            {
                DirectoryInfo dir = new DirectoryInfo(vm.TMLibPath);
                if (dir.Exists)
                {
                    dialog.SelectedPath = dir.FullName;
                    useDefaultPath = false;
                }
            }
            catch{ }

            if (useDefaultPath == false)
            {
                // If showing the dialog at the stored folder throws, it is shown once more
                // starting from the profile folder. An exception in that second attempt is not
                // caught here.
                try
                {
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        vm.TMLibPath = dialog.SelectedPath;
                    }
                }
                catch
                {
                    dialog.SelectedPath = defaultPath;

                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        vm.TMLibPath = dialog.SelectedPath;
                    }
                }
            }
            else
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    vm.TMLibPath = dialog.SelectedPath;
                }
            }
        }
    }
}
