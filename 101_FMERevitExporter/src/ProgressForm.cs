/*
 * Shows a modeless WinForms window that tracks how many of a known number of export steps are
 * done. The constructor builds the controls, shows the window and pumps pending messages.
 * increment advances the count, capped at the total, while setMessage swaps the format, and both
 * refresh the label. The caller polls ProgressCanceled, which the Cancel button sets.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FMERevitExporter
{
    /// <summary>
    /// Modeless progress window of the export. The message is a format whose {0} is the percent
    /// done; Cancel sets ProgressCanceled, which the export checks between steps.
    /// </summary>
    class ProgressForm : Form
    {
        private readonly Label label_;
        private readonly ProgressBar progressBar_;
        private string format_;
        private int done_;
        private readonly int total_;

        public ProgressForm(string format, int total)
        {
            format_ = format;
            // Raising total to at least 1 keeps Percent from dividing by zero; a total of 0
            // becomes 1.
            total_ = Math.Max(total, 1);

            Text = "FME Export";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(420, 100);
            StartPosition = FormStartPosition.CenterScreen;

            label_ = new Label { Location = new Point(10, 10), Size = new Size(400, 20) };
            progressBar_ = new ProgressBar { Location = new Point(10, 35), Size = new Size(400, 20), Maximum = total_ };
            Button cancel = new Button { Text = "Cancel", Location = new Point(335, 65) };
            cancel.Click += (sender, args) => ProgressCanceled = true;
            Controls.AddRange(new Control[] { label_, progressBar_, cancel });

            showMessage();
            Show();
            Application.DoEvents();
        }

        public bool ProgressCanceled { get; private set; }

        /// <summary>
        /// The 100L product is a long, so large counts don't overflow int; 3 done of 8 gives 300 /
        /// 8 = 37.
        /// </summary>
        public int Percent => (int)(100L * done_ / total_);

        public void setMessage(string format)
        {
            format_ = format;
            showMessage();
            Application.DoEvents();
        }

        public void increment(int steps)
        {
            // The cap keeps the bar's Value within its Maximum, which is total_, since a larger
            // value throws.
            done_ = Math.Min(done_ + steps, total_);
            progressBar_.Value = done_;
            showMessage();
            // Lets the Cancel button be pressed while the export runs.
            Application.DoEvents();
        }

        private void showMessage()
        {
            // "Exporting {0}%" at 3 of 8 steps shows "Exporting 37%".
            label_.Text = String.Format(format_, Percent);
        }
    }
}
