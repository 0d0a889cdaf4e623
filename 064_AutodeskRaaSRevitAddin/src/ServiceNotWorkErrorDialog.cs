/*
 * A fixed-size dialog telling the user the service is not working, with a link that opens a status
 * page.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Autodesk.RaaS.RevitAddin
{
	public class ServiceNotWorkErrorDialog : Form
	{
		private IContainer components;
		private RaaSLabel label_body;
		private RaaSLinkLabel linkLabel;

		public ServiceNotWorkErrorDialog()
		{
			InitializeComponent();

		}

		private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string location = "https://status.service.example/";

			// Marks the link as visited before handing the fixed status address to
			// ProcessUtils.ProcessStart.
			linkLabel.LinkVisited = true;

			UserInterfaceUtility.Framework.Processes.ProcessUtils.ProcessStart(location, null, true, true);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ServiceNotWorkErrorDialog));
			this.label_body = new RaaSLabel();
			this.linkLabel = new RaaSLinkLabel();
			this.SuspendLayout();
			// 
			// label_body
			// 
			this.label_body.AutoSize = true;
			this.label_body.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.label_body.Location = new Point(26, 32);
			this.label_body.Margin = new Padding(6, 0, 6, 0);
			this.label_body.Name = "label_body";
			this.label_body.Size = new Size(531, 32);
			this.label_body.TabIndex = 0;
			this.label_body.Text = resources.GetString("label_body");
			// 
			// linkLabel
			// 
			this.linkLabel.AutoSize = true;
			this.linkLabel.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.linkLabel.Location = new Point(26, 60);
			this.linkLabel.Margin = new Padding(6, 0, 6, 0);
			this.linkLabel.Name = "linkLabel";
			this.linkLabel.Size = new Size(396, 32);
			this.linkLabel.TabIndex = 1;
			this.linkLabel.TabStop = true;
			this.linkLabel.Text = resources.GetString("link_label");
			this.linkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
			// 
			// ServiceNotWorkErrorDialog
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Window;
			this.ClientSize = new Size(400, 106);
			this.Controls.Add(this.linkLabel);
			this.Controls.Add(this.label_body);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Margin = new Padding(6, 6, 6, 6);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ServiceNotWorkErrorDialog";
			this.ShowIcon = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = resources.GetString("title");
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}

}
