/*
 * A wait dialog with a prompt label and a loading image whose text and closing can be driven from
 * a worker thread; it sets initEvent once loaded and abortEvent when it closes.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using System.Threading;
using System.ComponentModel;
using System.Drawing;

namespace Autodesk.RaaS.RevitAddin
{
	internal class UploadingDialog : Form
	{
		private IContainer components;
		private Label labelPromt;
		private PictureBox pictureBoxLoading;

		readonly ManualResetEvent	initEvent = new ManualResetEvent(false);
		readonly ManualResetEvent	abortEvent = new ManualResetEvent(false);

		delegate void SetTextCallback(string text);

		public UploadingDialog()
		{
			InitializeComponent();
		}

		internal void UpdateInfo(string info)
		{
			// A call from another thread is re-sent through Invoke, which blocks until the UI
			// thread has set the text; Update then repaints the label at once.
			if (labelPromt.InvokeRequired)
			{
				SetTextCallback d = new SetTextCallback(UpdateInfo); 
				this.Invoke(d, new object[] { info });
			}
			else
			{
				this.labelPromt.Text = info;
				this.labelPromt.Update();
			}
		}

		internal void CloseMe()
		{
			if (InvokeRequired)
			{
				Invoke((MethodInvoker) delegate() { this.CloseMe(); } );
				return;
			}
 
			DoClose();
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Every close, including one started by CloseMe, sets abortEvent before the base
			// handler runs.
			AbortWork();

			base.OnClosing(e);
		}

		private void AbortWork()
		{
			abortEvent.Set();
		}

		private void DoClose()
		{
			this.Close();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			ControlBox = false;
			initEvent.Set();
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(UploadingDialog));
			this.labelPromt = new Label();
			this.pictureBoxLoading = new PictureBox();
			((ISupportInitialize)(this.pictureBoxLoading)).BeginInit();
			this.SuspendLayout();
			// 
			// labelPromt
			// 
			resources.ApplyResources(this.labelPromt, "labelPromt");
			this.labelPromt.ForeColor = SystemColors.HotTrack;
			this.labelPromt.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.labelPromt.Name = "labelPromt";
			// 
			// pictureBoxLoading
			// 
			this.pictureBoxLoading.Image = Properties.Resources.loading;
			this.pictureBoxLoading.InitialImage = Properties.Resources.loading;
			resources.ApplyResources(this.pictureBoxLoading, "pictureBoxLoading");
			this.pictureBoxLoading.Name = "pictureBoxLoading";
			this.pictureBoxLoading.TabStop = false;
			this.pictureBoxLoading.SizeMode = PictureBoxSizeMode.StretchImage;
			// 
			// UploadingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(this.pictureBoxLoading);
			this.Controls.Add(this.labelPromt);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UploadingDialog";
			this.ShowIcon = false;
			((ISupportInitialize)(this.pictureBoxLoading)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
