/*
 * Exercises the add-in journal client against the host's journal file: direct writes through
 * JournalWriter, usage reports from JournalManager, and record-then-playback round trips for a
 * button click, a cleared combo selection and an unchecked tree node. Each test first points the
 * static Journal.FilePath at a fresh temporary file, so reading that file back shows only its own
 * lines. The record tests start journaling, show a form and pass its handle to
 * RecordWindowJournal. They then act on a control, copy the journal aside, move the controls off
 * the recorded state, switch to a new journal and play the copy back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AddInJournalClient;
using Autodesk.Revit.ApplicationServices;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>One class: every test here points the host's journal at its own file.</summary>
    public class AddInJournalClientTests
    {
        /// <summary>
        /// The GUID in its hex-digits-only form makes each path unique. The earlier file is left in
        /// place, which lets a test keep its recording while playback writes to the next one.
        /// </summary>
        private static string NewJournal()
        {
            Journal.FilePath = Path.Combine(Path.GetTempPath(), "journal-" + Guid.NewGuid().ToString("N") + ".txt");
            return Journal.FilePath;
        }

        /// <summary>
        /// The form's Name and Text and the button's Name are what journal lines identify controls
        /// by, as in WinformWindow(MainForm,Main \(1\)).WinformButton(0,okButton), where the
        /// title's parentheses appear escaped.
        /// </summary>
        private static (Form form, Button button) Window()
        {
            var form = new Form { Name = "MainForm", Text = "Main (1)" };
            var button = new Button { Name = "okButton", Text = "OK" };
            form.Controls.Add(button);
            return (form, button);
        }

        /// <summary>Starts add-in journaling as the host does; Mono has no WPF, so the Windows Forms half of Initialize is run on its own.</summary>
        private static void StartJournaling(StringWriter output)
        {
            JournalPlayback.Start(HostSession.AddInsFolder, output);
            // GetMethod with no binding flags finds only a public method, and the null target
            // invokes it as a static one with no arguments.
            typeof(JournalManager).Assembly.GetType("AddInJournalClient.WinformJournalManager").GetMethod("Initialize").Invoke(null, null);
        }

        [Fact]
        public void WriterPutsEachKindOfEntryInTheHostJournal()
        {
            var journal = NewJournal();
            var called = false;
            // Format arguments are filled in as with string.Format: "loaded {0} panes" with 3
            // becomes the comment line "' loaded 3 panes".
            JournalWriter.WriteComment("loaded {0} panes", 3);
            // With true, the event line is followed by an AdpData line that repeats it as
            // AddInEvent=..., as the expected lines show.
            JournalWriter.WriteAddInEvent("Pane({0}).Open()", true, "Links");
            JournalWriter.WriteFatalError("lost {0}", "window");
            JournalWriter.ReportAdpData("waypoint", new Dictionary<string, string> { ["step"] = "2" });
            // The expected line ends in ",-1", and the callback has run by the time the assertions
            // are reached.
            JournalWriter.WriteAsyncEvent("PageLoaded", () => called = true);
            Assert.Equal(new[]
            {
                "' loaded 3 panes",
                "AddInEvent: Pane(Links).Open()",
                "AdpData: AddInEvent=Pane(Links).Open()",
                "FatalError: lost window",
                "AdpData: step=2;component_name=waypoint",
                "AsyncEvent: PageLoaded,-1",
            }, File.ReadAllLines(journal));
            Assert.True(called);
        }

        [Fact]
        public void UsageReportNamesTheFormAndTheControl()
        {
            var journal = NewJournal();
            var (form, button) = Window();
            // The space is written as an underscore: the report names the control ok_button.
            button.Name = "ok button";
            JournalManager.ReportWinFormEvent(button, "Click", "");
            // A button with no name and no parent form adds nothing: the journal holds exactly the
            // one line below.
            JournalManager.ReportWinFormEvent(new Button(), "Click", "");
            Assert.Equal(new[] { "UIAddinEvent: WinFormEvent|WinformWindow|MainForm|WinformButton|ok_button|Click()" }, File.ReadAllLines(journal));
            form.Dispose();
        }

        [Fact]
        public void AClickIsRecordedAndPlayedBackIntoTheWindow()
        {
            var journal = NewJournal();
            var output = new StringWriter();
            StartJournaling(output);
            var (form, button) = Window();
            var clicks = 0;
            button.Click += (s, e) => clicks++;
            form.Show();
            // The handle goes in as its decimal string. The recorded click then carries index 0
            // and the name okButton.
            JournalManager.RecordWindowJournal(form.Handle.ToString());
            button.Focus();
            button.PerformClick();
            Assert.Contains("AddInEvent: WinformWindow(MainForm,Main \\(1\\)).WinformButton(0,okButton).Click()", File.ReadAllLines(journal));

            // Played back from the journal, the click reaches the button again.
            var played = Path.Combine(Path.GetTempPath(), "played-" + Guid.NewGuid().ToString("N") + ".txt");
            File.Copy(journal, played);
            NewJournal();
            // Play returns 1 for the one recorded event. The click lands on the same live button,
            // so the count reaches two: one click from the user and one from playback.
            Assert.Equal(1, JournalPlayback.Play(played, HostSession.AddInsFolder, output));
            Assert.Equal(2, clicks);
            form.Close();
        }

        [Fact]
        public void AClearedComboSelectionIsPlayedBackAsCleared()
        {
            var journal = NewJournal();
            var output = new StringWriter();
            StartJournaling(output);
            var (form, button) = Window();
            form.Name = "ComboForm";
            var combo = new ComboBox { Name = "material", DropDownStyle = ComboBoxStyle.DropDownList };
            combo.Items.AddRange(new object[] { "Steel", "Wood" });
            form.Controls.Add(combo);
            form.Show();
            // Set before recording starts, so only the later clear reaches the journal.
            combo.SelectedIndex = 1;
            JournalManager.RecordWindowJournal(form.Handle.ToString());
            combo.Focus();
            // The user clears the selection; played back, it clears again instead of failing on item -1.
            combo.SelectedIndex = -1;
            var played = Path.Combine(Path.GetTempPath(), "played-" + Guid.NewGuid().ToString("N") + ".txt");
            File.Copy(journal, played);
            // Focus moves away and Wood is selected again, so playback has a selection to clear.
            // Without this, the -1 check would pass with nothing played.
            button.Focus();
            combo.SelectedIndex = 1;
            // Reassigned so the FatalError check below reads what playback wrote, not the
            // recording.
            journal = NewJournal();
            Assert.Equal(1, JournalPlayback.Play(played, HostSession.AddInsFolder, output));
            Assert.Equal(-1, combo.SelectedIndex);
            Assert.DoesNotContain(File.ReadAllLines(journal), line => line.StartsWith("FatalError"));
            form.Close();
        }

        [Fact]
        public void AnUncheckedTreeNodeIsPlayedBackAsUnchecked()
        {
            var journal = NewJournal();
            var output = new StringWriter();
            StartJournaling(output);
            var (form, button) = Window();
            form.Name = "TreeForm";
            var tree = new TreeView { Name = "layers", CheckBoxes = true };
            var node = tree.Nodes.Add("Walls");
            node.Checked = true;
            form.Controls.Add(tree);
            form.Show();
            JournalManager.RecordWindowJournal(form.Handle.ToString());
            tree.Focus();
            node.Checked = false;
            var played = Path.Combine(Path.GetTempPath(), "played-" + Guid.NewGuid().ToString("N") + ".txt");
            File.Copy(journal, played);
            button.Focus();
            // Checked again after the copy, so the False assertion shows that playback cleared it.
            node.Checked = true;
            NewJournal();
            // Focusing the tree selected its node, then its box was cleared: both are played back.
            Assert.Equal(2, JournalPlayback.Play(played, HostSession.AddInsFolder, output));
            Assert.False(node.Checked);
            form.Close();
        }

        [Fact]
        public void TheHostHandsEachDialogAnAddInShowsToTheClient()
        {
            var journal = NewJournal();
            var output = new StringWriter();
            // The host runs only inside this block, and its disposal comes before the journal is
            // read.
            using (TestHost.Start(output))
            {
                StartJournaling(output);
                var (form, button) = Window();
                // Closed after the click (Mono closes a modal form as soon as a button sets its result, before the click's handlers run).
                button.Click += (s, e) => form.BeginInvoke(new Action(form.Close));
                form.AcceptButton = button;
                // A modal dialog of an add-in: the host answers it with its OK button, and the client journals that click.
                form.ShowDialog();
            }
            Assert.Contains("AddInEvent: WinformWindow(MainForm,Main \\(1\\)).WinformButton(0,okButton).Click()", File.ReadAllLines(journal));
        }

        [Fact]
        public void PlaybackOfAMissingWindowIsAFatalError()
        {
            var journal = NewJournal();
            var output = new StringWriter();
            var played = Path.Combine(Path.GetTempPath(), "played-" + Guid.NewGuid().ToString("N") + ".txt");
            // One comment line and one event for a form that is not open; Play returns 1 for this
            // file.
            File.WriteAllLines(played, new[] { "' a comment", "AddInEvent: WinformWindow(NoSuchForm,Gone).WinformButton(0,ok).Click()" });
            StartJournaling(output);
            Assert.Equal(1, JournalPlayback.Play(played, HostSession.AddInsFolder, output));
            // The window is looked up by its title first, and that failure is followed by a second
            // error naming the whole control path.
            Assert.Equal(new[] { "FatalError: Can't find window with title:Gone", "FatalError: Can't find the control with name: WinformWindow(NoSuchForm,Gone).WinformButton(0,ok)" }, File.ReadAllLines(journal));
        }
    }
}
