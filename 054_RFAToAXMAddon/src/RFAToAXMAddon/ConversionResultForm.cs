/*
 * Shows the outcome of a conversion. On success it shows the success title and text with only OK.
 * On failure it shows the failure text and a More details button that opens the file at logPath
 * through ProcessUtils.ProcessStart and closes the dialog.
 */
using System;
using System.Windows.Forms;
using RFAToAXMAddon.Properties;

namespace RFAToAXMAddon
{
    using UserInterfaceUtility.Framework.Processes;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class ConversionResultForm : Form
    {
        private IContainer components;
        private Label messageLabel;
        private Button okButton;
        private Button detailButton;

        private string logPath = string.Empty;

        public ConversionResultForm(string logPath, bool success)
        {
            this.InitializeComponent();

            if (success)
            {
                this.detailButton.Hide();
                this.Text = StringResources.ExportSettingsSuccessTitle;
                this.messageLabel.Text = StringResources.ExportSettingsSuccessText;
            }
            else
            {
                this.Text = StringResources.ExportSettingsFailureTitle;
                this.messageLabel.Text = StringResources.ExportSettingsFailureText;
            }

            this.logPath = logPath;
        }

        private void detailButton_Click(object sender, EventArgs e)
        {
            ProcessUtils.ProcessStart(this.logPath, null, true, true);
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.messageLabel = new Label();
            this.okButton = new Button();
            this.detailButton = new Button();
            this.SuspendLayout();
            //
            // messageLabel
            //
            this.messageLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.messageLabel.Font = new Font("Microsoft Sans Serif", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.messageLabel.Location = new Point(12, 20);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new Size(379, 116);
            this.messageLabel.TabIndex = 0;
            //
            // okButton
            //
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new Point(316, 139);
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size(75, 23);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            //
            // detailButton
            //
            this.detailButton.Location = new Point(235, 139);
            this.detailButton.Name = "detailButton";
            this.detailButton.Size = new Size(75, 23);
            this.detailButton.TabIndex = 2;
            this.detailButton.Text = "&More details";
            this.detailButton.UseVisualStyleBackColor = true;
            this.detailButton.Click += new EventHandler(this.detailButton_Click);
            //
            // ConversionResultForm
            //
            this.AutoSize = true;
            this.ClientSize = new Size(403, 174);
            this.Controls.Add(this.detailButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.messageLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "ConversionResultForm";
            this.ResumeLayout(false);
        }
    }
}
