/*
 * Checks that the generative design add-in, loaded with the Dynamo player, starts its client for
 * each of its two commands and writes a start line to the player log. It also checks that the
 * add-in fails at startup and leaves its commands unknown when nothing has been installed into the
 * folder. ProgramW6432 points to a new temp folder for each test and is cleared afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>The generative design add-in (part 047): a script-player application that starts the generative design client (stand-in).</summary>
    public class GenerativeDesignForRevitTests : IDisposable
    {
        private readonly string m_folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gd-" + Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// Points ProgramW6432 at this test's own new folder; the third test installs nothing into
        /// it, and the add-in then fails to start.
        /// </summary>
        public GenerativeDesignForRevitTests() => Environment.SetEnvironmentVariable("ProgramW6432", m_folder);

        public void Dispose() => Environment.SetEnvironmentVariable("ProgramW6432", null);

        private static string[] Run(string command)
        {
            // InstallPlayer, PlayerLog and WaitForLog come from the Dynamo player tests. The log
            // path is taken before the run, and WaitForLog returns that log's lines through the
            // session.
            DynamoPlayerForRevitTests.InstallPlayer();
            var log = DynamoPlayerForRevitTests.PlayerLog("dplayergd");
            using (var session = TestHost.Start(new StringWriter(), "Dynamo", "GenerativeDesignForRevit"))
            {
                session.Open(TestHost.Model());
                Assert.Equal("executed", session.Run(command));
                return DynamoPlayerForRevitTests.WaitForLog(session, log);
            }
        }

        [Fact]
        public void ExploreOutcomesStartsTheClientToExploreResults() =>
            Assert.StartsWith("GenerativeDesign (exploreResults) started for {Unsaved}, language en-US", Run("ID_GENERATIVE_DESIGN_EXPLORE_OUTCOMES")[0]);

        [Fact]
        public void CreateStudyStartsTheClientToCreateAStudy() =>
            Assert.StartsWith("GenerativeDesign (createStudy) started for {Unsaved}", Run("ID_GENERATIVE_DESIGN_CREATE_STUDY")[0]);

        [Fact]
        public void WithoutTheClientTheAddInFailsAndBindsNothing()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "Dynamo", "GenerativeDesignForRevit"))
            {
                session.Open(TestHost.Model());
                // The commands were never bound, so the host reports the job as unknown.
                Assert.Equal("unknown job", session.Run("ID_GENERATIVE_DESIGN_CREATE_STUDY"));
            }
            Assert.Contains("GenerativeDesignForRevit.GenerativeDesignForRevitApplication started, Failed", output.ToString());
        }
    }
}
