/*
 * Wires the accelerator's settings view model, tray icon and event handlers to a core through two
 * event managers, one for each direction. The tests then check what the user sees as the cache
 * fills, as limits are set and as the theme changes. The constructor points the cache root at a
 * fresh temp folder through PAC_CACHE_ROOT and creates the core on the two managers. It then
 * registers each core-to-UI handler behind OnUiThread, so replies are handled before Send returns.
 * Dispose clears the variable and deletes the folder; the later tests drive the toggler, range
 * selection and theme observable directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using RevitAccelerator;
using RevitAccelerator.UI.EventsHandling.EventHandlers;
using RevitAccelerator.UI.EventsHandling.UIModels;
using RevitAccelerator.UI.Helpers;
using RevitAccelerator.UI.Helping;
using RevitAccelerator.UI.SystemTray;
using RevitAccelerator.UI.ThemeObserver;
using RevitAccelerator.UI.Utils;
using RevitAccelerator.UI.ViewModels;
using RevitAccelerator.UiInterop.Eventing;
using RevitAccelerator.UiInterop.Events.Core;
using RevitAccelerator.UiInterop.Events.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Part 095: the accelerator's tray UI against the accelerator core's stand-in. Mono has no WPF, so PacUIApp (its windows) can't
    /// be made: the models, handlers and tray icon are wired to the core's channels here as SetupCommunicationWithCore wires them.
    /// </summary>
    public class RevitAcceleratorUITests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own randomly named cache
        /// folder.
        /// </summary>
        private readonly string m_root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly PacEventManager m_uiToCore = new PacEventManager();
        private readonly PacEventManager m_coreToUi = new PacEventManager();
        private readonly AcceleratorSettingsViewModel m_viewModel = new AcceleratorSettingsViewModel();
        /// <summary>
        /// The toggler's actions do nothing here; the icon is kept only for the range and theme it
        /// takes.
        /// </summary>
        private readonly SystemTrayIcon m_trayIcon = new SystemTrayIcon(new SystemTrayClickToggler(() => { }, () => { }));

        public RevitAcceleratorUITests()
        {
            Environment.SetEnvironmentVariable("PAC_CACHE_ROOT", m_root);
            // The core is not kept in a field; the tests reach it only through the two managers it
            // was given.
            new PacCore(m_uiToCore, m_coreToUi);
            var pacSettingsModel = new PacSettingsModel(m_uiToCore, m_viewModel);
            // The settings model sends on the UI-to-core manager and is handed to the view model,
            // which the handlers below then update.
            m_viewModel.SetPacSettingsModel(pacSettingsModel);
            m_coreToUi.Register(new OnUiThread(new SystemTrayPacCacheViewBaseEventHandler(new SystemTrayIconModel(m_trayIcon))));
            m_coreToUi.Register(new OnUiThread(new SetDiskCacheLimitUpdatedEventHandler(pacSettingsModel)));
            m_coreToUi.Register(new OnUiThread(new PacCacheViewEventHandler(pacSettingsModel)));
            m_coreToUi.Register(new OnUiThread(new HelpItemUrlsFilledEventHandler()));
        }

        /// <summary>
        /// Mono's dispatcher lacks Invoke(Delegate, object[]), through which a handler runs on the UI thread; the tests send from
        /// the UI thread, where that Invoke runs the handler at once, as this does.
        /// </summary>
        private class OnUiThread : IPacEventHandler
        {
            private readonly MainThreadPacEventHandler m_handler;

            public OnUiThread(MainThreadPacEventHandler handler) => m_handler = handler;

            public Type PacEventType => m_handler.PacEventType;

            /// <summary>
            /// Calls the handler's non-public HandleInMainThread by reflection, so each event is
            /// handled on the sending thread before Send returns; if that method were renamed,
            /// GetMethod would return null and Invoke would throw.
            /// </summary>
            public void HandlePacEvent(PacEvent evnt) =>
                typeof(MainThreadPacEventHandler).GetMethod("HandleInMainThread", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_handler, new object[] { evnt });
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PAC_CACHE_ROOT", null);
            m_trayIcon.Dispose();
            // The recursive delete also removes any cache files the test wrote.
            Directory.Delete(m_root, true);
        }

        [Fact]
        public void TheSettingsAndTheTrayIconShowTheCachesFill()
        {
            // 1536 bytes is 1.5 × 1024, which the view model formats as "1.5 KB".
            File.WriteAllBytes(Path.Combine(m_root, "model.bin"), new byte[1536]);
            m_viewModel.Refresh();
            Assert.Equal(m_root, m_viewModel.RootCachePath);
            Assert.Equal(1536, m_viewModel.UsedSpaceBytes);
            Assert.Equal("1.5 KB", m_viewModel.FormattedUsedSpace);
            // Free space equals the total less the 1536 used bytes.
            Assert.Equal(m_viewModel.TotalStorageAvailableBytes - 1536, m_viewModel.FreeSpaceBytes);
            // With no limit submitted, the limit reads 20 GB, which is the value
            // SubmitDefaultCacheLimit restores in a later test.
            Assert.Equal(20, m_viewModel.DiskCacheLimitGB);
            // The tray icon takes the blue range of a cache under 98 % full.
            var range = (TakenSpaceRange)typeof(SystemTrayIcon).GetField("_spaceRange", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_trayIcon);
            Assert.Equal(TakenSpaceRange.LessThan98PercentBound, range.PercentBound);
            Assert.NotNull(range.LightIcon);
            m_trayIcon.SetTheme(AppTheme.Dark);
            // Switching the theme and displaying the icon must work once a range has been chosen.
            m_trayIcon.Display();
        }

        [Fact]
        public void ANewCacheLimitIsAnsweredAndATooSmallOneRefused()
        {
            var results = new List<SetDiskCacheLimitUpdateResult>();
            m_viewModel.OnShowCacheLimitUpdatedMessage = results.Add;
            // Each submit reaches the core, and its result comes back through the handlers at
            // once, so results fills in call order.
            m_viewModel.SubmitNewCacheLimit(8);
            Assert.Equal(8, m_viewModel.ActualDiskCacheLimitGB);
            // A 2 GB limit is below the minimum, so it is refused and the actual limit stays at 8.
            m_viewModel.SubmitNewCacheLimit(2);
            // This is an edit typed into the box but never submitted.
            m_viewModel.DiskCacheLimitGB = 3;
            // Leaving the box drops an edit that was not taken.
            m_viewModel.ResetDiskCacheLimitToActual();
            Assert.Equal(8, m_viewModel.DiskCacheLimitGB);
            m_viewModel.SubmitDefaultCacheLimit();
            Assert.Equal(new[] { SetDiskCacheLimitUpdateResult.Success, SetDiskCacheLimitUpdateResult.FailureDueToMinimum, SetDiskCacheLimitUpdateResult.Success }, results.ToArray());
            // The default submit succeeds and brings the actual limit back to 20 GB.
            Assert.Equal(20, m_viewModel.ActualDiskCacheLimitGB);
        }

        [Fact]
        public void TheHelpLinksComeFromTheCore()
        {
            // Asks the core for the link of every known help item; HelpItemUrlsFilledEventHandler
            // writes the answers back into PacHelp.ItemLinks.
            m_uiToCore.Send(new GetHelpItemUrlsEvent { ItemGuids = new List<string>(PacHelp.ItemLinks.Keys) });
            Assert.Equal(new Uri("https://help.vendor.example/accelerator/" + PacHelp.About), PacHelp.ItemLinks[PacHelp.About]);
        }

        [Fact]
        public void TheRangeIsYellowAbove98PercentAndWhenTheDiskIsFullOrUnknown()
        {
            // 98 of 100 still falls under the 98 bound, while 99 of 100, a total of 0, and usage
            // above the total all select the 100 bound.
            Assert.Equal(98, TakenSpaceRange.SelectLocatedCacheSpaceRange(98, 100).PercentBound);
            Assert.Equal(100, TakenSpaceRange.SelectLocatedCacheSpaceRange(99, 100).PercentBound);
            Assert.Equal(100, TakenSpaceRange.SelectLocatedCacheSpaceRange(1, 0).PercentBound);
            Assert.Equal(100, TakenSpaceRange.SelectLocatedCacheSpaceRange(101, 100).PercentBound);
            // Used beyond the total shows no free space.
            m_viewModel.TotalStorageAvailableBytes = 100;
            m_viewModel.UsedSpaceBytes = 150;
            var shown = new List<int>();
            m_viewModel.OnShowStorageChangesMessage = range => shown.Add(range.PercentBound);
            m_viewModel.SetUIProperties();
            m_viewModel.SetUIProperties();
            // 150 used of 100 would give -50; free space is held at 0 instead.
            Assert.Equal(0, m_viewModel.FreeSpaceBytes);
            // The second call, made with the same figures, raises no new message, so only one 100
            // is recorded.
            Assert.Equal(new[] { 100 }, shown.ToArray());
        }

        [Fact]
        public void ATrayClickOpensThePopupOrBringsTheOpenSettingsForwardAndTheClickThatClosedThePopupIsSwallowed()
        {
            var opened = new List<string>();
            var toggler = new SystemTrayClickToggler(() => opened.Add("popup"), () => opened.Add("settings"));
            // The first click opens the popup; while the settings form is visible, the second
            // click brings settings forward instead.
            toggler.OnIconMouseClick();
            toggler.OnEditSettingFormIsVisibleChanged(true);
            toggler.OnIconMouseClick();
            toggler.OnEditSettingFormIsVisibleChanged(false);
            // The popup lost its focus as the mouse came over the icon: that click only closed it.
            toggler.OnIconMouseMove();
            // A mouse move over the icon followed by the popup losing focus marks the next click
            // as the one that closed it, so that click opens nothing and the click after it opens
            // the popup again.
            toggler.OnFormDeactivated();
            toggler.OnIconMouseClick();
            toggler.OnIconMouseClick();
            Assert.Equal(new[] { "popup", "settings", "popup" }, opened);
        }

        /// <summary>
        /// Returns whatever theme the test assigns, as the machine's theme.
        /// </summary>
        private class Themes : IWindowsThemesProvider
        {
            public AppTheme Theme { get; set; }

            public AppTheme GetWindowsThemeOnMachine() => Theme;
        }

        /// <summary>
        /// Records each theme it is told to use, in order.
        /// </summary>
        private class Observer : IUIElementObserver
        {
            public List<AppTheme> Themes { get; } = new List<AppTheme>();

            public void SetTheme(AppTheme theme) => Themes.Add(theme);
        }

        [Fact]
        public void TheUiFollowsAChangeOfTheWindowsTheme()
        {
            var themes = new Themes { Theme = AppTheme.Light };
            var observable = new ThemeObservable(themes);
            var observer = new Observer();
            observable.Add(observer);
            // SetAppTheme reads the current Light theme and passes it to the observer.
            observable.SetAppTheme();
            themes.Theme = AppTheme.Dark;
            // A Color preference change reads the theme again and passes Dark on.
            observable.UserPreferenceChangedHandler(null, new UserPreferenceChangedEventArgs(UserPreferenceCategory.Color));
            // The two General changes add nothing to the observer's list.
            observable.UserPreferenceChangedHandler(null, new UserPreferenceChangedEventArgs(UserPreferenceCategory.General));
            observable.UserPreferenceChangedHandler(null, new UserPreferenceChangedEventArgs(UserPreferenceCategory.General));
            Assert.Equal(new[] { AppTheme.Light, AppTheme.Dark }, observer.Themes.ToArray());
        }
    }
}
