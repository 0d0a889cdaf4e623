/*
 * A progress dialog for an upload, with two modes chosen at construction. Mode 0 is a locked wait
 * screen with both buttons disabled and no window controls. Any other mode lets the user cancel
 * the render or hide the dialog. Cancelling reaches into RenderCommand's shared pool of
 * cancellation sources under its lock. The mode constructor loads its text from the form's
 * resources, replacing the designer defaults.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;
using System.Threading;

namespace Autodesk.RaaS.RevitAddin
{
	public class UploadingProgressDlg : System.Windows.Forms.Form
	{
		private RaaSLabel labelTitle;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private RaaSLabel labelNotification;
		private RaaSButton buttonCancel;
		private RaaSButton buttonContinue;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private int m_mode;

		private System.ComponentModel.IContainer components = null;
		public UploadingProgressDlg()
		{
			InitializeComponent();
		}
		[System.Runtime.InteropServices.DllImport("user32", CharSet=System.Runtime.InteropServices.CharSet.Unicode, 
			 SetLastError=true, ExactSpelling=true)]
		private static extern IntPtr GetSystemMenu(IntPtr hwnd, int bRevert);

		[System.Runtime.InteropServices.DllImport("user32", CharSet=System.Runtime.InteropServices.CharSet.Unicode, 
			 SetLastError=true, ExactSpelling=true)]
		private static extern int DeleteMenu(IntPtr hMenu, int nPosition, int wFlags);

		[System.Runtime.InteropServices.DllImport("user32", CharSet=System.Runtime.InteropServices.CharSet.Unicode, 
			 SetLastError=true, ExactSpelling=true)]
		private static extern int GetMenuItemCount(IntPtr hMenu);

		/// <summary>
		/// The MF_BYPOSITION flag for DeleteMenu, so the position argument is read as an index
		/// rather than as a command ID.
		/// </summary>
		int mf_byposition = 0x00000400;


		public UploadingProgressDlg(int mode)
		{
			InitializeComponent();

			System.Resources.ResourceManager resManager = new ComponentResourceManager(typeof(UploadingProgressDlg));
			this.Text = resManager.GetString("TitleText");
			this.buttonContinue.Text = resManager.GetString("buttonContinueText");
			this.buttonCancel.Text = resManager.GetString("buttonCancelText");
			// This static switch turns off WinForms cross-thread checks for all controls, not only
			// this form.
			CheckForIllegalCrossThreadCalls = false;
			if (mode == 0)
			{
				this.labelTitle.Text = resManager.GetString("labelTitle0Text");
				this.labelNotification.Text = resManager.GetString("labelNotification0Text");
				this.buttonContinue.Enabled = false;
				this.buttonCancel.Enabled = false;
				ShowControlBox(false);
			}
			else
			{
				this.labelTitle.Text = resManager.GetString("labelTitleText");
				this.labelNotification.Text = resManager.GetString("labelNotificationText");
				this.buttonContinue.Enabled = true;
				this.buttonCancel.Enabled = true;
				ShowControlBox(true);
				// Reading Handle creates the window if needed; the last item of its system menu is
				// then removed by position, counted with GetMenuItemCount.
				IntPtr wndHandle=GetSystemMenu(this.Handle,0);
				int cntMenu=GetMenuItemCount(wndHandle);
				DeleteMenu(wndHandle,cntMenu - 1,mf_byposition);
			}
			m_mode = mode;
		}

		public void CompleteAllThreads()
		{
			this.Hide();
		}

		public void ContinueToShow()
		{
			ShowControlBox(false);
			buttonContinue.Hide();
			Invalidate();
		}

		private void ShowControlBox(bool bshow)
		{
			if (bshow)
			{
				ControlBox = true;
				MinimizeBox = true;
				MaximizeBox = false;
			}
			else
			{
				ControlBox = false;
				MinimizeBox = false;
				MaximizeBox = false;
			}
		}

		private void buttonContinue_Click(object sender, System.EventArgs e)
		{
			this.Hide();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// Cancels every source in RenderCommand.CancellationTokensPool and empties the pool
			// while holding poollocker; with an empty pool the dialog is only hidden.
			lock (RenderCommand.poollocker)
			{
				if (RenderCommand.CancellationTokensPool.Count > 0)
				{
					foreach (CancellationTokenSource source in RenderCommand.CancellationTokensPool)
					{
						source.Cancel();
					}
					RenderCommand.CancellationTokensPool.Clear();
				}
				this.Hide();
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Only mode 1 refuses to close, so every attempt to close the form is cancelled there
			// while the buttons can still hide it; mode 0 and any other value close normally.
			if (m_mode == 1)
				e.Cancel = true;
			base.OnClosing(e);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.labelTitle = new RaaSLabel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonContinue = new RaaSButton();
			this.buttonCancel = new RaaSButton();
			this.label2 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.labelNotification = new RaaSLabel();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelTitle
			// 
			this.labelTitle.Font = new System.Drawing.Font("Segoe UI", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelTitle.ForeColor = System.Drawing.Color.FromArgb(0, 51, 154);
			this.labelTitle.Location = new System.Drawing.Point(20, 20);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(450, 37);
			this.labelTitle.TabIndex = 0;
			this.labelTitle.Text = "Uploading image data for rendering.";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(249, 249, 249);
			this.panel1.Controls.Add(this.buttonContinue);
			this.panel1.Controls.Add(this.buttonCancel);
			this.panel1.Location = new System.Drawing.Point(0, 242);
			this.panel1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(484, 56);
			this.panel1.TabIndex = 2;
			// 
			// buttonContinue
			// 
			this.buttonContinue.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonContinue.ForeColor = System.Drawing.Color.FromArgb(41, 41, 41);
			this.buttonContinue.Location = new System.Drawing.Point(144, 16);
			this.buttonContinue.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.buttonContinue.Name = "buttonContinue";
			this.buttonContinue.Size = new System.Drawing.Size(174, 25);
			this.buttonContinue.TabIndex = 1;
			this.buttonContinue.Text = "Continue in Background";
			this.buttonContinue.UseVisualStyleBackColor = true;
			this.buttonContinue.Click += new System.EventHandler(this.buttonContinue_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonCancel.ForeColor = System.Drawing.Color.FromArgb(41, 41, 41);
			this.buttonCancel.Location = new System.Drawing.Point(328, 16);
			this.buttonCancel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(141, 25);
			this.buttonCancel.TabIndex = 0;
			this.buttonCancel.Text = "Cancel Rendering";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// label2
			// 
			this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.Location = new System.Drawing.Point(0, 240);
			this.label2.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(490, 2);
			this.label2.TabIndex = 3;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = Properties.Resources.loading;
			this.pictureBox1.Location = new System.Drawing.Point(224, 64);
			this.pictureBox1.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 4;
			this.pictureBox1.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.panel2.Controls.Add(this.labelNotification);
			this.panel2.Location = new System.Drawing.Point(20, 120);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(440, 92);
			this.panel2.TabIndex = 5;
			// 
			// labelNotification
			// 
			this.labelNotification.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelNotification.Location = new System.Drawing.Point(16, 16);
			this.labelNotification.Name = "labelNotification";
			this.labelNotification.Size = new System.Drawing.Size(408, 60);
			this.labelNotification.TabIndex = 0;
			this.labelNotification.Text = "Please wait while the process is completed.";
			// 
			// UploadingProgressDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(484, 298);
			this.ControlBox = false;
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.labelTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UploadingProgressDlg";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Autodesk Cloud";
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
