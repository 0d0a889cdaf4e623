using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>The host's energy-analysis results dashboard (part 048), shown by the host's own command (its window runs under Xvfb).</summary>
    public class UIFrameworkInteropTests
    {
        [Fact]
        public void TheDashboardHidesOnCloseAndIsShownAgainWhereItWasLeft()
        {
            using (var session = TestHost.Start(new StringWriter()))
            {
                var states = session.Run("RESULTS_DASHBOARD:300,200").Split(';');
                // The first show keeps the form's own start position; closing only hides it.
                Assert.StartsWith("shown at ", states[0]);
                Assert.NotEqual("shown at 300,200", states[0]);
                Assert.Equal(" hidden at 300,200", states[1]);
                Assert.Equal(" shown at 300,200", states[2]);
                // A later command of the run shows the same window again where the first left it.
                Assert.Equal("shown at 300,200; hidden at 300,200; shown at 300,200", session.Run("RESULTS_DASHBOARD"));
            }
        }
    }
}
