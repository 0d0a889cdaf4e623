namespace Autodesk.RaaS.RevitAddin
{
    partial class NetWorkErrorDialog
    {
        private System.ComponentModel.IContainer components = null;
        private RaaSLabel label;
        private RaaSLinkLabel linkLabel;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetWorkErrorDialog));
            this.label = new RaaSLabel();
            this.linkLabel = new RaaSLinkLabel();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label.Location = new System.Drawing.Point(38, 58);
            this.label.Margin = new System.Windows.Forms.Padding(48, 0, 48, 0);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(700, 192);
            this.label.TabIndex = 2;
            this.label.Text = resources.GetString("label.Text");
            // 
            // linkLabel
            // 
            this.linkLabel.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.linkLabel.Location = new System.Drawing.Point(38, 250);
            this.linkLabel.Margin = new System.Windows.Forms.Padding(48, 0, 48, 0);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(392, 46);
            this.linkLabel.TabIndex = 1;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = resources.GetString("link_label");
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabel_LinkClicked);
            // 
            // NetWorkErrorDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(836, 369);
            this.Controls.Add(this.label);
            this.Controls.Add(this.linkLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(48, 44, 48, 44);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NetWorkErrorDialog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = resources.GetString("title");
            this.ResumeLayout(false);
        }
    }
}
