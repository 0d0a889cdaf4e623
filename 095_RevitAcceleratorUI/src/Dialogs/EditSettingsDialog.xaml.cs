/*
 * Drives the settings window: a side menu moves a frame between three page instances built once in
 * the constructor, all bound to the window's view model, and the view model calls back into the
 * window to show the outcome of a cache limit change as a colored banner. PrepareForm resets the
 * window before each showing, while closing only hides it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.Extensions;
using RevitAccelerator.UI.Helpers;
using RevitAccelerator.UI.Pages;
using RevitAccelerator.UI.SystemTray;
using RevitAccelerator.UI.ThemeObserver;
using RevitAccelerator.UI.Utils;
using RevitAccelerator.UI.ViewModels;
using RevitAccelerator.UiInterop.Events.Core;

namespace RevitAccelerator.UI.Dialogs
{
    /// <summary>
    /// The settings window: its side menu picks the page (storage limits, cache location, about) shown beside the cache's
    /// figures, and the core's answer to a cache limit change is shown above the page.
    /// </summary>
    public partial class EditSettingsDialog : IUIElementObserver
    {
        private readonly AcceleratorSettingsViewModel _viewModel;
        private readonly ISystemTrayClickToggler _systemTrayClickToggler;
        private readonly Page[] _pages;

        public EditSettingsDialog(AcceleratorSettingsViewModel viewModel, ISystemTrayClickToggler systemTrayClickToggler)
        {
            InitializeComponent();
            DataContext = viewModel;
            _viewModel = viewModel;
            _systemTrayClickToggler = systemTrayClickToggler;
            // In the order of the side menu's items; a page in a frame does not inherit the window's data.
            _pages = new Page[] { new StorageLimitsPage(), new CacheLocationPage(), new AboutPage(new ThirdPartyNotices()) };
            foreach (var page in _pages)
            {
                page.DataContext = viewModel;
            }
            // Hands the view model a callback, so a cache limit result reported to it appears as a
            // banner in this window.
            viewModel.OnShowCacheLimitUpdatedMessage = ShowCacheLimitUpdatedMessage;
            // Reports each show and hide to the tray toggler, including the hide that OnClosing
            // does instead of closing.
            IsVisibleChanged += (sender, e) => _systemTrayClickToggler.OnEditSettingFormIsVisibleChanged((bool)e.NewValue);
        }

        /// <summary>
        /// Opens on the first page with no message, and asks the core for its current figures.
        /// </summary>
        public void PrepareForm()
        {
            Message.Visibility = Visibility.Collapsed;
            // If the menu already stood on item 0, setting it again raises no selection change, so
            // the frame is navigated explicitly below.
            SideMenu.SelectedIndex = 0;
            PageFrame.Navigate(_pages[0]);
            _viewModel.Refresh();
        }

        public void SetTheme(AppTheme theme)
        {
            // Clearing first drops the previous theme's dictionary, so repeated switches don't
            // stack dictionaries.
            Resources.MergedDictionaries.Clear();
            Resources.MergedDictionaries.Add(CommonUtils.GetAppThemeResourceDictionary(theme));
            // Pages that are not currently in the frame sit in no tree at all, so each page gets
            // the theme itself and looks right when navigated to later.
            foreach (var page in _pages)
            {
                page.Resources.MergedDictionaries.Clear();
                page.Resources.MergedDictionaries.Add(CommonUtils.GetAppThemeResourceDictionary(theme));
            }
        }

        /// <summary>
        /// Closing only hides the window, so the same instance can be shown again from the tray.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            Check.IsNotNull(e, nameof(e));

            Visibility = Visibility.Hidden;
            // Cancelling the close keeps the window, its pages, the view model's callback and the
            // tray hook alive for the next showing.
            e.Cancel = true;
        }

        private void OnSideMenuSelectionChanged(object sender, EventArgs e)
        {
            // Skips -1, which a selector reports when nothing is selected, and any index beyond
            // the pages.
            if (SideMenu.SelectedIndex >= 0 && SideMenu.SelectedIndex < _pages.Length)
            {
                PageFrame.Navigate(_pages[SideMenu.SelectedIndex]);
            }
        }

        private void ShowCacheLimitUpdatedMessage(SetDiskCacheLimitUpdateResult result)
        {
            // InvalidFormat and FailureDueToMinimum share one warning text and icon; any result
            // not named here gets the generic failure banner.
            switch (result)
            {
                case SetDiskCacheLimitUpdateResult.Success:
                    ShowMessage(Properties.Resources.WarningMessage_Title_DiskCacheLimitChangedSuccess,
                        Properties.Resources.WarningMessage_Description_DiskCacheLimitChangedSuccess, Properties.Resources.Success_Icon, "SuccessMessageColor");
                    break;
                case SetDiskCacheLimitUpdateResult.InvalidFormat:
                case SetDiskCacheLimitUpdateResult.FailureDueToMinimum:
                    ShowMessage(Properties.Resources.WarningMessage_Title_DiskCacheLimitInvalid,
                        Properties.Resources.WarningMessage_Description_DiskCacheLimitChangedFailInvalidFormatOrFailDueMin, Properties.Resources.Warning_Icon, "WarningMessageColor");
                    break;
                case SetDiskCacheLimitUpdateResult.FailureDueToMaximum:
                    ShowMessage(Properties.Resources.WarningMessage_Title_DiskCacheLimitChangedFail,
                        Properties.Resources.WarningMessage_Description_WithHyperLink_DiskCacheLimitChangedFailDueMax, Properties.Resources.Error_Icon, "WarningMessageColor");
                    break;
                default:
                    ShowMessage(Properties.Resources.WarningMessage_Title_DiskCacheLimitChangedFail,
                        Properties.Resources.WarningMessage_Description_WithHyperLink_DiskCacheLimitChangedFail, Properties.Resources.Error_Icon, "WarningMessageColor");
                    break;
            }
        }

        private void ShowMessage(string title, string description, System.Drawing.Bitmap icon, string colorKey)
        {
            Message.Title = title;
            Message.Content = new TextBlock { Text = description, TextWrapping = TextWrapping.Wrap };
            // TryFindResource returns null for a missing key, which leaves the banner with no
            // background brush instead of throwing.
            Message.BackgroundColorBrush = TryFindResource(colorKey) as SolidColorBrush;
            var image = new BitmapImage();
            // Copies the drawing bitmap into a WPF image by saving it as PNG to memory. OnLoad
            // makes EndInit read the whole stream, so the stream can be disposed afterwards.
            using (var stream = new MemoryStream())
            {
                icon.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the position at the end of the stream, so it is rewound before the
                // decoder reads it.
                stream.Position = 0;
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            Message.WarningIcon = image;
            Message.Visibility = Visibility.Visible;
        }
    }
}
