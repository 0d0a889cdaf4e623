/*
 * Settings dialog that hosts the mapping pages. Choosing an entry in mListViewOption turns the
 * item's Uid into a SettingsMappingType and passes it to the view model's UpdateContentScreen.
 * Help requests open a fixed help topic. The static Tab handler here is shared by the piping and
 * property mapping grids.
 */
using Autodesk.UI.Windows;
using RevitModelingHost.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RevitModelingHost.Views
{
    public partial class RevitPnIDModelerSettingsDialog : ChildWindow
    {
        public RevitPnIDModelerSettingsDialog()
        {
            InitializeComponent();
            // Starting on the first option gives the list a selection before the dialog is shown.
            mListViewOption.SelectedIndex = 0;
        }

        /// <summary>
        /// Static so that other views can call it from their own PreviewKeyUp handlers. On Tab
        /// release, it puts a cell into edit mode when the text block's templated parent is a
        /// ContentPresenter whose parent is a DataGridCell. Other keys and other layouts are
        /// ignored.
        /// </summary>
        public static void TextBlockPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                TextBlock oTextBlock = sender as TextBlock;
                if (oTextBlock != null)
                {
                    if (oTextBlock.TemplatedParent != null)
                    {
                        if (oTextBlock.TemplatedParent is ContentPresenter oPresenter)
                        {
                            if (oPresenter.Parent is DataGridCell oCell)
                            {
                                oCell.IsEditing = true;
                            }
                        }
                    }
                }
            }
        }

        private void OnHelpClick(object sender, RoutedEventArgs e)
        {
            OnContextHelp();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // A true result tells the caller that the settings were accepted.
            DialogResult = true;
        }

        private void mListViewOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListViewItem oListViewItem = mListViewOption.SelectedItem as ListViewItem;
            if (oListViewItem != null)
            {
                string sUid = oListViewItem.Uid.ToString();
                // An item with an empty Uid is ignored and no page update is made.
                if (!(String.IsNullOrEmpty(sUid)))
                {
                    SettingsDialogViewModel oSettingsDialogVM = this.DataContext as SettingsDialogViewModel;
                    // If the data context is not a SettingsDialogViewModel, the selection change
                    // has no effect.
                    if (oSettingsDialogVM != null)
                    {
                        // An unrecognised Uid leaves eInvalid, and that value is still passed to
                        // UpdateContentScreen.
                        SettingsDialogViewModel.SettingsMappingType eType = SettingsDialogViewModel.SettingsMappingType.eInvalid;
                        switch (sUid)
                        {
                            case "uidPipingSystems":
                                eType = SettingsDialogViewModel.SettingsMappingType.ePipingSystems;
                                break;
                            case "uidObjectMapping":
                                eType = SettingsDialogViewModel.SettingsMappingType.eObjectMapping;
                                break;
                            case "uidPropertyMapping":
                                eType = SettingsDialogViewModel.SettingsMappingType.ePropertyMapping;
                                break;
                        }
                        oSettingsDialogVM.UpdateContentScreen(eType);
                    }
                }
            }
        }

        protected override bool OnContextHelp()
        {
            Utils.LaunchRevitHelp("HID_MEP_PNID_SETTINGS");
            // Returning true reports that the help request was handled.
            return true;
        }
    }
}
