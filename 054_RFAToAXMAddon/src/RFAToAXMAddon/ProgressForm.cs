/*
 * Shows done against total with a bar and the name of the last finished file. done_ changes only
 * inside the BeginInvoke callback, so it is touched only on the form's own thread. Cancel only
 * raises cancelButtonEvent for whoever has subscribed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace RFAToAXMAddon
{
    /// <summary>
    /// Shows how many families are converted; it runs on its own thread, so the generator's reports
    /// reach it through BeginInvoke. Cancel tells the generator to stop.
    /// </summary>
    public class ProgressForm : Form
    {
        public delegate void CancelButtonDelegate();

        public event CancelButtonDelegate cancelButtonEvent;

        private readonly Label label_;
        private readonly ProgressBar progressBar_;
        private readonly int total_;
        private int done_;

        public ProgressForm(int totalFiles)
        {
            total_ = totalFiles;
            Text = Properties.StringResources.ExportSettingsTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(420, 100);
            label_ = new Label { Location = new Point(10, 10), Size = new Size(400, 20) };
            // Maximum is at least 1, so a total of 0 still gives a valid bar; showCount clamps
            // Value to it.
            progressBar_ = new ProgressBar { Location = new Point(10, 35), Size = new Size(400, 20), Maximum = Math.Max(totalFiles, 1) };
            var cancel = new Button { Text = "Cancel", Location = new Point(335, 65) };
            cancel.Click += (sender, args) => cancelButtonEvent?.Invoke();
            Controls.AddRange(new Control[] { label_, progressBar_, cancel });
            showCount(null);
        }

        public void OneFileGenerateFinish(string familyPath, bool succeeded)
        {
            // A report that comes before the window handle exists is dropped and never counted,
            // since BeginInvoke needs a handle.
            if (IsHandleCreated)
            {
                BeginInvoke(new Action(() => { done_++; showCount(familyPath); }));
            }
        }

        private void showCount(string familyPath)
        {
            // Clamped so reports beyond total_ never push Value past Maximum. For example, a total
            // of 0 gives Maximum 1, and a second report still shows 1.
            progressBar_.Value = Math.Min(done_, progressBar_.Maximum);
            label_.Text = done_ + " / " + total_ + (familyPath == null ? string.Empty : ": " + Path.GetFileName(familyPath));
        }
    }
}
