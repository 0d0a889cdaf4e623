/*
 * Formats byte counts for display and builds the relative resource URI of the light or dark theme
 * dictionary inside this assembly.
 */
using System;
using System.Reflection;
using System.Windows;
using RevitAccelerator.UI.Helpers;

namespace RevitAccelerator.UI.Utils
{
    public static class CommonUtils
    {
        public static string HumanizeBytes(long bytes)
        {
            var suffix = new string[] { "B", "KB", "MB", "GB", "TB" };

            int i;
            double dblSByte = bytes;

            // Divides by 1024 while the value is at least 1024. For example, 1536 gives 1.5 and
            // then stops at 1, which yields "1.5 KB"; 1048576 passes twice and yields "1 MB".
            // Negative or small values skip the loop and use "B".
            for (i = 0; i < suffix.Length && bytes >= 1024; i++, bytes /= 1024)
            {
                dblSByte = bytes / 1024.0;
            }

            // The format "0.##" keeps at most two decimals and drops trailing zeros.
            return $"{dblSByte:0.##} {suffix[i]}";
        }

        public static ResourceDictionary GetAppThemeResourceDictionary(AppTheme theme)
        {
            var resourceSource = GetThemeSourceUri(theme);
            return
                new ResourceDictionary
                {
                    Source = resourceSource
                };
        }

        public static Uri GetThemeSourceUri(AppTheme theme)
        {
            var currentAssemblyName = typeof(CommonUtils).Assembly.GetName().Name;
            var assemblyResource = $"/{currentAssemblyName};component/Themes";
            // Every theme other than Dark maps to the light dictionary, for example
            // "/<assembly>;component/Themes/LightTheme.xaml".
            var themeResource = theme == AppTheme.Dark ? "DarkTheme.xaml" : "LightTheme.xaml";
            return new Uri($"{assemblyResource}/{themeResource}", UriKind.RelativeOrAbsolute);
        }
    }
}
