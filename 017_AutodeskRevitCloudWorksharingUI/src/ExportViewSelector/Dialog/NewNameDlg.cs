using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.Revit.DB;

using static Autodesk.Revit.CloudWorksharing.UI.Properties.Resources;

namespace Autodesk.Revit.CloudWorksharing.UI.ExportViewSelector.Dialog
{
    /// <summary>
    /// Form used to create a new unique name for the current ViewSheetSet.
    /// </summary>
    internal class NewNameDlg : Form
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Current name of the of the current ViewSheetSet.</param>
        /// <param name="existingStrings">List of existing strings to verify uniqueness of new name.</param>
        /// <param name="isRename">Is this a rename operatation?</param>
        public NewNameDlg(string name, List<string> existingStrings, bool isRename = false)
        {
            // Must run first, because LocalizeDlg and InitializePreviousNameControls use the
            // controls created here.
            InitializeComponent();
            LocalizeDlg();

            this.CurrentName = name;
            this.ExistingStrings = existingStrings;

            // Only a rename shows the previous name. An empty PreviousName makes
            // InitializePreviousNameControls hide that row.
            if (isRename)
            {
                this.PreviousName = this.CurrentName;
            }
            else
            {
                this.PreviousName = "";
            }

            // Runs in the constructor, after PreviousName is set, so the layout is already shrunk
            // before the form is shown.
            InitializePreviousNameControls();
        }

        /// <summary>
        /// Initializes the dialog's members.
        /// </summary>
        private void NewSetDlg_Load(object sender, EventArgs e)
        {
            // Setting the text here fires TextChanged, so the OK button's enabled state matches
            // the starting name.
            this.mTextBoxName.Text = this.CurrentName;
        }

        /// <summary>
        /// Handles the OK button being clicked.
        /// </summary>
        private void mButtonOK_Click(object sender, EventArgs e)
        {
            // Only the name's validity is checked here. Uniqueness is checked in FormClosing. On
            // an invalid name DialogResult stays unset, so the form stays open.
            if (NamingUtils.IsValidName(mTextBoxName.Text))
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                Autodesk.Revit.UI.TaskDialog taskDialog = new Autodesk.Revit.UI.TaskDialog(STR_Warning);
                taskDialog.MainInstruction = STR_Invalid_Name;
                taskDialog.TitleAutoPrefix = false;
                taskDialog.Show();
            }
        }

        /// <summary>
        /// Handles the cancel button being clicked or the Esc key being pressed.
        /// </summary>
        private void mButtonCancel_Click(object sender, EventArgs e)
        {
            // This button is also the form's CancelButton and has DialogResult.Cancel, so Esc ends
            // up with the same result.
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Handles the form being closed. Verifies the name is unique before closing.
        /// </summary>
        private void NewSetDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The duplicate check runs only when closing with OK. Cancel and the window's close
            // box skip it.
            if (DialogResult == DialogResult.OK)
            {
                if (IsNameDuplicated())
                {
                    Autodesk.Revit.UI.TaskDialog taskDialog = new Autodesk.Revit.UI.TaskDialog(STR_Warning);
                    taskDialog.MainInstruction = STR_Warning_DuplicateName;
                    taskDialog.TitleAutoPrefix = false;
                    taskDialog.Show();
                    // Cancelling the close keeps the form open so the user can edit the name.
                    e.Cancel = true;
                }
                // Assigned on every OK attempt, including one cancelled as a duplicate, so the
                // value from the last attempt is the one kept.
                this.NewName = mTextBoxName.Text;
            }
        }

        /// <summary>
        /// Used to enable the OK button when there's text in the ViewSheetSet name.
        /// </summary>
        private void mTextBoxName_TextChanged(object sender, EventArgs e)
        {
            // Trimming keeps OK disabled for whitespace-only text. Lower-casing does not change
            // whether the text is empty.
            string trimedText = DialogUtility.TrimAndLowerString(mTextBoxName.Text);
            mButtonOK.Enabled = !string.IsNullOrEmpty(trimedText);
        }

        /// <summary>
        /// Localize dialog text.
        /// </summary>
        private void LocalizeDlg()
        {
            LocalizeStrings();
        }

        /// <summary>
        /// Localize UI string.
        /// </summary>
        private void LocalizeStrings()
        {
            this.Text = STR_NewName;

            this.mLabelPrevious.Text = STR_Label_Previous;
            this.mLabelName.Text = STR_Label_Name;

            this.mButtonOK.Text = STR_OK;
            this.mButtonCancel.Text = STR_Cancel;
        }

        /// <summary>
        /// Hides old ViewSheetSet name controls, moves the controls below them up
        /// and shrinks the dialog.
        /// </summary>
        private void HidePreviousControls()
        {
            // Hide old set name controls
            this.mTextBoxPrevious.Visible = false;
            this.mLabelPrevious.Visible = false;

            // Move controls below old set name controls vertically so no untouchable dead zone is created
            int verticalOffset = -(mTextBoxPrevious.Size.Height + mTextBoxPrevious.Location.Y);
            // The offset is negative: the previous box's top plus its height. Example: a box at Y
            // 12 that is 20 high moves these controls up 32 pixels and shrinks the form by 32.
            OffsetControlY(mLabelName, verticalOffset);
            OffsetControlY(mTextBoxName, verticalOffset);
            OffsetControlY(mButtonOK, verticalOffset);
            OffsetControlY(mButtonCancel, verticalOffset);
            // The separator strip sits below the previous-name row, so it moves up with the other
            // controls.
            OffsetControlY(mToolStrip, verticalOffset);

            // Shrink the main dialog vertically
            this.Size = new System.Drawing.Size(this.Size.Width, this.Height + verticalOffset);
        }

        /// <summary>
        /// Initializes old ViewSheetSet name label.
        /// </summary>
        private void InitializePreviousNameControls()
        {
            // A whitespace-only previous name counts as absent, the same as a new-name request.
            string trimedPrevious = DialogUtility.TrimAndLowerString(this.PreviousName);
            if (string.IsNullOrEmpty(trimedPrevious))
            {
                // Exactly one of the two layout changes runs. A new name loses the previous-name
                // row but keeps the separator, and a rename keeps the row but loses the separator.
                HidePreviousControls();
                return;
            }

            this.mTextBoxPrevious.Text = this.PreviousName;
            this.HideSeparator();
        }

        /// <summary>
        /// Hides the UI separator and moves buttons up.
        /// </summary>
        private void HideSeparator()
        {
            this.mToolStrip.Visible = false;

            // Move buttons up vertically so they are adjacent to previous name label.
            int verticalOffset = -this.mToolStripSeparator.Size.Height;
            // Uses the separator's height, not the strip's. Example: a separator 6 high moves the
            // buttons up 6 and shrinks the form by 6.
            OffsetControlY(mButtonOK, verticalOffset);
            OffsetControlY(mButtonCancel, verticalOffset);

            // Shrink the main dialog vertically
            this.Size = new System.Drawing.Size(this.Size.Width, this.Height + verticalOffset);
        }

        /// <summary>
        /// Helper method to offset the control by input wanted in pixels on Y-axis.
        /// </summary>
        /// <param name="control">The control to move on Y axis.</param>
        /// <param name="offsetY">The vertical offset in pixels.</param>
        private void OffsetControlY(Control control, int offsetY)
        {
            // Point is a struct, so Location has to be replaced as a whole rather than changing
            // its Y in place.
            control.Location = new System.Drawing.Point(control.Location.X, control.Location.Y + offsetY);
        }

        /// <summary>
        /// Helper method to check for a duplicate ViewSheetSet name in the text box.
        /// </summary>
        private bool IsNameDuplicated()
        {
            return DialogUtility.IsStringDuplicated(mTextBoxName.Text, this.ExistingStrings);
        }

        /// <summary>
        /// The name of the new viewSheetSet.
        /// </summary>
        public string NewName { get; private set; } = null;

        private List<string> ExistingStrings { get; set; }

        private string CurrentName { get; set; }

        private string PreviousName { get; set; }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label mLabelName;
        private System.Windows.Forms.TextBox mTextBoxName;
        private System.Windows.Forms.Button mButtonOK;
        private System.Windows.Forms.Button mButtonCancel;
        private System.Windows.Forms.Label mLabelPrevious;
        private System.Windows.Forms.TextBox mTextBoxPrevious;
        private System.Windows.Forms.ToolStrip mToolStrip;
        private System.Windows.Forms.ToolStripSeparator mToolStripSeparator;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewNameDlg));
            this.mLabelName = new System.Windows.Forms.Label();
            this.mTextBoxName = new System.Windows.Forms.TextBox();
            this.mButtonOK = new System.Windows.Forms.Button();
            this.mButtonCancel = new System.Windows.Forms.Button();
            this.mLabelPrevious = new System.Windows.Forms.Label();
            this.mTextBoxPrevious = new System.Windows.Forms.TextBox();
            this.mToolStrip = new System.Windows.Forms.ToolStrip();
            this.mToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.mToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // mLabelName
            // 
            resources.ApplyResources(this.mLabelName, "mLabelName");
            this.mLabelName.Name = "mLabelName";
            // 
            // mTextBoxName
            // 
            resources.ApplyResources(this.mTextBoxName, "mTextBoxName");
            this.mTextBoxName.Name = "mTextBoxName";
            this.mTextBoxName.TextChanged += new System.EventHandler(this.mTextBoxName_TextChanged);
            // 
            // mButtonOK
            // 
            resources.ApplyResources(this.mButtonOK, "mButtonOK");
            this.mButtonOK.Name = "mButtonOK";
            this.mButtonOK.UseVisualStyleBackColor = true;
            this.mButtonOK.Click += new System.EventHandler(this.mButtonOK_Click);
            // 
            // mButtonCancel
            // 
            this.mButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.mButtonCancel, "mButtonCancel");
            this.mButtonCancel.Name = "mButtonCancel";
            this.mButtonCancel.UseVisualStyleBackColor = true;
            this.mButtonCancel.Click += new System.EventHandler(this.mButtonCancel_Click);
            // 
            // mLabelPrevious
            // 
            resources.ApplyResources(this.mLabelPrevious, "mLabelPrevious");
            this.mLabelPrevious.Name = "mLabelPrevious";
            // 
            // mTextBoxPrevious
            // 
            resources.ApplyResources(this.mTextBoxPrevious, "mTextBoxPrevious");
            this.mTextBoxPrevious.Name = "mTextBoxPrevious";
            this.mTextBoxPrevious.ReadOnly = true;
            // 
            // mToolStrip
            // 
            resources.ApplyResources(this.mToolStrip, "mToolStrip");
            this.mToolStrip.GripMargin = new System.Windows.Forms.Padding(0);
            this.mToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.mToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mToolStripSeparator});
            this.mToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.mToolStrip.Name = "mToolStrip";
            this.mToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // mToolStripSeparator
            // 
            this.mToolStripSeparator.Name = "mToolStripSeparator";
            resources.ApplyResources(this.mToolStripSeparator, "mToolStripSeparator");
            // 
            // NewNameDlg
            // 
            this.AcceptButton = this.mButtonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.mButtonCancel;
            this.Controls.Add(this.mTextBoxPrevious);
            this.Controls.Add(this.mLabelPrevious);
            this.Controls.Add(this.mButtonCancel);
            this.Controls.Add(this.mButtonOK);
            this.Controls.Add(this.mTextBoxName);
            this.Controls.Add(this.mLabelName);
            this.Controls.Add(this.mToolStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewNameDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NewSetDlg_FormClosing);
            this.Load += new System.EventHandler(this.NewSetDlg_Load);
            this.mToolStrip.ResumeLayout(false);
            this.mToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
