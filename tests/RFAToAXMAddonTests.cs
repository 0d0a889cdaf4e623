/*
 * Runs the family-to-content conversion command in a host session with the user's data folder
 * redirected into a random temporary folder. It checks the dialog the command answers, the folders
 * it remembers and the log it writes. Run can first write a recent-paths file that points at a
 * family folder and a content folder; it then runs the command once and returns the host's output.
 * The constructor sets XDG_DATA_HOME for the test, and Dispose restores the value read when the
 * instance was made.
 */
using System;
using System.IO;
using Xunit;

namespace Tests
{
    public class RFAToAXMAddonTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// Read at construction so that Dispose can restore it; if the variable was unset this is
        /// null, and setting null removes the variable.
        /// </summary>
        private readonly string m_dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public RFAToAXMAddonTests()
        {
            // The recent folders are kept in the user's local application data: here a folder of the test's own.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(m_folder, "data"));
        }

        public void Dispose() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_dataHome);

        /// <summary>
        /// The file where the add-in keeps its recent folders, under the redirected data folder.
        /// </summary>
        private string RecentPaths => Path.Combine(m_folder, "data", "Autodesk", "FormItConversion", "RFAToAXMAddon.xml");

        /// <summary>
        /// With families null no recent-paths file is written, so the add-in starts from its
        /// defaults.
        /// </summary>
        private string Run(string families = null)
        {
            if (families != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(RecentPaths));
                // The content folder is always inside the test folder, so the log and the
                // converted files land there.
                File.WriteAllText(RecentPaths, $"<RecentPaths><FamilyLibraryPath>{families}</FamilyLibraryPath><ContentLibraryPath>{m_folder}/content</ContentLibraryPath></RecentPaths>");
            }
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "RFAToAXMAddon"))
            {
                session.Open(TestHost.Model());
                // The command reports Succeeded whether the dialog was cancelled or some
                // conversions failed.
                Assert.Equal("Succeeded", session.Run("RFAToAXMCommand"));
            }
            return output.ToString();
        }

        [Fact]
        public void AFamilyLibraryWithNoFamilyIsAskedForAgainAndCancelled()
        {
            var output = Run();
            // OK with no family answers Retry: the dialog comes back, and the second time it is cancelled.
            Assert.Contains("dialog Convert Families to FormIt Content: Family library folder: | Content library folder: | C:\\FormIt360\\Contents -> OK", output);
            Assert.Contains("Content library folder: | C:\\FormIt360\\Contents -> Cancel", output);
            // Nothing after the cancel mentions a conversion, so cancelling runs none.
            Assert.DoesNotContain("Conversion", output.Substring(output.IndexOf("-> Cancel")));
            // The first run writes the default folders.
            Assert.Contains("<ContentLibraryPath>C:\\FormIt360\\Contents</ContentLibraryPath>", File.ReadAllText(RecentPaths));
        }

        [Fact]
        public void EachFamilyIsConvertedInItsSubFolderAndOneThatCantBeOpenedIsLoggedFailed()
        {
            var families = Path.Combine(m_folder, "families");
            // Door.rfa sits in a subfolder to check that the content tree mirrors the family tree;
            // Broken.rfa isn't valid JSON, so it can't be opened.
            Directory.CreateDirectory(Path.Combine(families, "Doors"));
            File.WriteAllText(Path.Combine(families, "Doors", "Door.rfa"), "{ \"elements\": [ { \"category\": \"OST_Doors\", \"name\": \"Panel\" } ] }");
            File.WriteAllText(Path.Combine(families, "Chair.rfa"), "{ \"elements\": [] }");
            File.WriteAllText(Path.Combine(families, "Broken.rfa"), "not a family");
            var output = Run(families);
            Assert.Contains("dialog Conversion Failed: Some families could not be converted. -> close", output);
            var log = File.ReadAllLines(Path.Combine(m_folder, "content", "RFAToAXMAddon.log.txt"));
            // The log opens with the family library path, followed by one line per family.
            Assert.Equal("Family library: " + families, log[0]);
            Assert.Contains("Converted: " + Path.Combine(families, "Doors", "Door.rfa") + " -> " + Path.Combine(m_folder, "content", "Doors", "Door.axm"), log);
            Assert.Contains("Converted: " + Path.Combine(families, "Chair.rfa") + " -> " + Path.Combine(m_folder, "content", "Chair.axm"), log);
            Assert.Single(log, line => line.StartsWith("Failed: " + Path.Combine(families, "Broken.rfa")));
            // The converted file keeps the family's element data.
            Assert.Contains("\"name\": \"Panel\"", File.ReadAllText(Path.Combine(m_folder, "content", "Doors", "Door.axm")));
            // The chosen family folder is written back as the new recent path.
            Assert.Contains("<FamilyLibraryPath>" + families + "</FamilyLibraryPath>", File.ReadAllText(RecentPaths));
        }
    }
}
