using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>Part 078: the conceptual-design converter's application and its About command, from the start.</summary>
    public class FormItConverterTests
    {
        [Fact]
        public void TheStartStopsAtTheRibbonsWpfIconsAndItsAboutCommandFailsWithNoUrlOpener()
        {
            var output = new StringWriter();
            using (var session = TestHost.Start(output, "FormItConverter"))
            {
                session.Open(TestHost.Model());
                // Mono has no WPF: the application fails where the ribbon's icons are made, after its analytics were set up.
                Assert.Contains("add-in FormItConverter: FormItConverter.Ribbon started, Failed", output.ToString());
                // The page opens through the desktop's URL opener, which Mono can't start here: the command fails and logs the fault.
                Assert.Equal("Failed", session.Run("FormItLink"));
            }
        }
    }
}
