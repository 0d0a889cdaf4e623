/*
 * Builds the dialog in code: two path boxes filled from the recent paths, a browse button beside
 * each, and OK and Cancel. Cancel closes through its own DialogResult. OK runs okButton_Click,
 * which counts the .rfa files under the family library, sub-folders included, into totalFiles
 * before any path is saved. The caller reads both paths and totalFiles after the dialog closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using RFAToAXMAddon.Properties;

namespace RFAToAXMAddon
{
    /// <summary>
    /// Picks the family library to convert and the content library to write, starting from the
    /// folders used last. OK with a family library that holds no family file answers Retry, so the
    /// caller asks again; OK remembers both folders.
    /// </summary>
    public class ExportSettingForm : Form
    {
        private readonly TextBox familyLibraryBox_;
        private readonly TextBox contentLibraryBox_;

        public ExportSettingForm(Autodesk.Revit.ApplicationServices.Application application)
        {
            RecentPaths recentPaths = ConfigurationHelper.Read();
            Text = StringResources.ExportSettingsTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(520, 130);

            familyLibraryBox_ = new TextBox { Location = new Point(150, 10), Size = new Size(280, 20), Text = recentPaths.FamilyLibraryPath };
            contentLibraryBox_ = new TextBox { Location = new Point(150, 45), Size = new Size(280, 20), Text = recentPaths.ContentLibraryPath };
            // OK has no DialogResult of its own, so the form stays open until okButton_Click sets
            // one.
            var ok = new Button { Text = "OK", Location = new Point(350, 95) };
            var cancel = new Button { Text = "Cancel", Location = new Point(435, 95), DialogResult = DialogResult.Cancel };
            ok.Click += okButton_Click;
            Controls.AddRange(new Control[]
            {
                new Label { Text = StringResources.ExportSettingsFamilyLibrary, Location = new Point(10, 13), AutoSize = true }, familyLibraryBox_, browseButton(familyLibraryBox_, 10),
                new Label { Text = StringResources.ExportSettingsContentLibrary, Location = new Point(10, 48), AutoSize = true }, contentLibraryBox_, browseButton(contentLibraryBox_, 45),
                ok, cancel,
            });
            // Enter presses OK and Escape presses Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Holds the .rfa count from the last OK click; it is 0 before any click and after a failed
        /// check.
        /// </summary>
        public int totalFiles { get; private set; }

        public string getFamilyLibraryPath() => familyLibraryBox_.Text;

        public string getContentLibraryPath() => contentLibraryBox_.Text;

        private Button browseButton(TextBox box, int top)
        {
            var button = new Button { Text = "...", Location = new Point(440, top - 2), Size = new Size(40, 23) };
            button.Click += (sender, args) =>
            {
                // The folder dialog opens at the box's current text and writes back only on OK, so
                // cancelling leaves the box as it was.
                using (var dialog = new FolderBrowserDialog { SelectedPath = box.Text })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        box.Text = dialog.SelectedPath;
                    }
                }
            };
            return button;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            string familyLibraryPath = getFamilyLibraryPath();
            // A missing folder counts as zero files, the same as an empty one. The search covers
            // sub-folders, so 3 files in the root and 2 in a sub-folder give 5.
            totalFiles = Directory.Exists(familyLibraryPath) ? Directory.GetFiles(familyLibraryPath, "*.rfa", SearchOption.AllDirectories).Length : 0;
            if (totalFiles == 0)
            {
                MessageBox.Show(this, StringResources.ExportSettingsNoFamilies, Text);
                // Any result other than None closes the modal form, so Retry closes it without
                // saving the paths.
                DialogResult = DialogResult.Retry;
                return;
            }
            // Paths are saved only once the check passes. The content library path is saved as
            // typed and is not checked.
            ConfigurationHelper.Write(new RecentPaths { FamilyLibraryPath = familyLibraryPath, ContentLibraryPath = getContentLibraryPath() });
            DialogResult = DialogResult.OK;
        }
    }
}
