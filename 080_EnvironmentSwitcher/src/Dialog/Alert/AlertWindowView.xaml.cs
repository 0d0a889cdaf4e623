/*
 * Code-behind for the alert dialog that DialogService creates for DialogType.Alert.
 */
using System.Windows;

namespace EnvironmentSwitcher.Dialog.Alert
{
    public partial class AlertWindowView : IDialogWindow
    {
        public AlertWindowView()
        {
            InitializeComponent();
        }
    }
}
