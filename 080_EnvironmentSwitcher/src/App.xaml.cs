/*
 * Starts the WPF application. It prepares the shared diagnostic log, picks the UI culture from the
 * command line, and shows the main window bound to a new MainWindowViewModel. The log path is set
 * and the old log file is removed before any other step logs, so every later Append from the
 * culture helpers and the view model ends up in a fresh file when it is flushed. The culture is
 * assigned to the generated Resources class before the window is built, so localized strings
 * resolve in that culture from the first binding.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;
using EnvironmentSwitcher.Helpers;
using EnvironmentSwitcher.ViewModel;

namespace EnvironmentSwitcher
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The singleton's path can be set only once, so this first assignment fixes where
            // every later Flush writes for the whole run.
            var outputFileAppender = OutputFileAppender.Instance;
            outputFileAppender.OutputFilePath = RevitHelperBase.GetRevitIniFileLocation();
            // Removes the previous run's log file; any failure is swallowed inside Delete, so
            // startup continues.
            outputFileAppender.Delete();
            
            // GetLanguageCode always returns a code, so GetCultureInfo always receives a non-null
            // string.
            var cultureInfo = GetCultureInfo(GetLanguageCode(e));
            EnvironmentSwitcher.Properties.Resources.Culture = cultureInfo;

            var mainWindow = new MainWindow
            {
                DataContext = new MainWindowViewModel()
            };

            mainWindow.Show();
        }

        /// <summary>
        /// Maps a three-letter language code to a culture. Matching is case-sensitive, so "enu"
        /// falls to the default branch. "ESN" and "ESP" both give Spanish. An unknown code logs a
        /// default note, and then the chosen culture name is logged for every code.
        /// </summary>
        private static CultureInfo GetCultureInfo(string languageCode)
        {
            CultureInfo cultureInfo;

            switch (languageCode)
            {
                case "ENU":
                    cultureInfo = new CultureInfo("en-EN");
                    break;
                case "ENG":
                    cultureInfo = new CultureInfo("en-GB");
                    break;
                case "FRA":
                    cultureInfo = new CultureInfo("fr-FR");
                    break;
                case "DEU":
                    cultureInfo = new CultureInfo("de-DE");
                    break;
                case "ITA":
                    cultureInfo = new CultureInfo("it-IT");
                    break;
                case "JPN":
                    cultureInfo = new CultureInfo("ja-JP");
                    break;
                case "KOR":
                    cultureInfo = new CultureInfo("ko-KR");
                    break;
                case "PLK":
                    cultureInfo = new CultureInfo("pl-PL");
                    break;
                case "ESN":
                case "ESP":
                    cultureInfo = new CultureInfo("es-ES");
                    break;
                case "CHS":
                    cultureInfo = new CultureInfo("zh-CN");
                    break;
                case "CHT":
                    cultureInfo = new CultureInfo("zh-TW");
                    break;
                case "PTB":
                    cultureInfo = new CultureInfo("pt-BR");
                    break;
                case "RUS":
                    cultureInfo = new CultureInfo("ru-RU");
                    break;
                case "CSY":
                    cultureInfo = new CultureInfo("cs-CZ");
                    break;
                default:
                    cultureInfo = new CultureInfo("en-EN");
                    OutputFileAppender.Instance.Append($"OnStartup - using default culture info ='{cultureInfo.Name}'");
                    break;
            }

            OutputFileAppender.Instance.Append($"OnStartup - culture info ='{cultureInfo.Name}'");
            return cultureInfo;
        }

        /// <summary>
        /// Reads the code only when exactly two arguments are given and the first is "/language" in
        /// any letter case. For example, "/LANGUAGE FRA" yields "FRA", while a call with one or
        /// three arguments yields "ENU".
        /// </summary>
        private static string GetLanguageCode(StartupEventArgs e)
        {
            if (e.Args.Length == 2 &&
                string.Equals(e.Args[0], "/language", StringComparison.InvariantCultureIgnoreCase))
            {
                OutputFileAppender.Instance.Append($"GetLanguageCode - language code='{e.Args[1]}'");
                return e.Args[1];
            }

            OutputFileAppender.Instance.Append("GetLanguageCode - no language code provided. Using default language code='ENU'");
            return "ENU";
        }
    }
}
