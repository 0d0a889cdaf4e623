using System;
using System.IO;
using EnvironmentSwitcher.Constants;
using EnvironmentSwitcher.Helpers;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The environment switcher (part 080), a WPF program of its own: Mono has no WPF, so its window and view model can't load
    /// here. Tested: the switch its buttons run (SwitcherHelper) refusing without the host's ini file, and the recent-file lists it
    /// swaps in that file, over a host settings folder made in the test (the user's application data points at it).
    /// </summary>
    public class EnvironmentSwitcherTests : IDisposable
    {
        private readonly string m_appData = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        private readonly string m_previousAppData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public EnvironmentSwitcherTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_appData);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_previousAppData);
            Directory.Delete(m_appData, true);
        }

        [Fact]
        public void SwitchNeedsTheHostsIniFile()
        {
            var output = OutputFileAppender.Instance;
            var switcher = new SwitcherHelper(output, new RevitHelper(output), new RevitAcceleratorHelper(output),
                new BatchScriptHelper(output, new JalranixIdentityManagerHelper(output)));
            Assert.Equal(SwitcherExitCodes.RevitIniFileDoesNotExist, switcher.SwitchEnvironment(AutodeskEnvironments.FedRamp));
        }

        [Fact]
        public void RecentFilesAreKeptPerEnvironment()
        {
            var helper = new RecentFilesHelper(OutputFileAppender.Instance);
            Directory.CreateDirectory(RevitHelperBase.GetRevitIniFileLocation());
            Assert.EndsWith("Revit 2025", RevitHelperBase.GetRevitIniFileLocation());
            var ini = helper.GetRevitIniFilePath();
            File.WriteAllLines(ini, new[] { "[Colors]", "Background=0", "[Recent File List]", "File1=C:\\commercial\\Tower.rvt", "[Directories]", "Data=C:\\data" });

            // The first switch keeps the commercial list and, with no federal list yet, leaves none.
            Assert.True(helper.UpdateRecentFiles(AutodeskEnvironments.Commercial, AutodeskEnvironments.FedRamp));
            Assert.DoesNotContain("[Recent File List]", File.ReadAllText(ini));
            Assert.Equal(new[] { "File1=C:\\commercial\\Tower.rvt" }, helper.ReadRecentFilesForEnvironment(AutodeskEnvironments.Commercial));

            // Switching back brings the commercial list back, after the other sections.
            Assert.True(helper.UpdateRecentFiles(AutodeskEnvironments.FedRamp, AutodeskEnvironments.Commercial));
            Assert.Equal(new[] { "[Colors]", "Background=0", "[Directories]", "Data=C:\\data", "[Recent File List]", "File1=C:\\commercial\\Tower.rvt" },
                File.ReadAllLines(ini));
        }
    }
}
