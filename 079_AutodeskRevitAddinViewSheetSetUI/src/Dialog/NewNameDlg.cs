/*
 * Runs a modal Windows Forms dialog that asks for a name for a new, renamed or duplicated set and
 * returns it with a list of view ids. The constructor picks the title, copies view ids from a
 * source entity when one is given, and shows the read-only previous-name row only when a previous
 * name exists, moving the other controls up otherwise. The OK button sets DialogResult only for
 * names that Revit's NamingUtils accepts. FormClosing then rejects blank names or names matching
 * an existing one, and can cancel the close. Callers read NewName and ViewIds after the dialog
 * closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Addin.ViewSheetSetUI.Model;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Addin.ViewSheetSetUI.Properties;

namespace Autodesk.Revit.Addin.ViewSheetSetUI.Dialog
{
    public class NewNameDlg : Form
    {
        private List<string> _existingStrings;
        private string       _currentName;
        private string       _previousName;

        private IContainer components;
        private TextBox mTextBoxPrevious;
        private Label mLabelPrevious;
        private TextBox mTextBoxName;
        private Label mLabelName;
        private ToolStrip mToolStrip;
        private ToolStripSeparator mToolStripSeparator;
        private Button mButtonCancel;
        private Button mButtonOK;

        public NewNameDlg(string name, List<string> existingStrings, bool isRename = false, IViewSheetSetEntity copyFrom = null)
        {
            InitializeComponent();
            LocalizeDlg();

            _currentName = name;
            _existingStrings = existingStrings;

            // _previousName stays empty unless renaming, and InitializePreviousNameControls uses
            // that to choose which layout adjustment to apply.
            if (isRename)
            {
                Text = Resources.STR_RenameSet;
                _previousName = _currentName;
            }
            else
                _previousName = "";

            if (null != copyFrom)
            {
                Text = Resources.STR_DuplicateSet;
                // Copies the source's ids into a new list, so later changes to this list do not
                // touch the source entity's collection.
                ViewIds = new List<ElementId>(copyFrom.ViewIds);
            }
            else
            {
                ViewIds = new List<ElementId>();
                Text = Resources.STR_NewSet;
            }
            InitializePreviousNameControls();

        }

        /// <summary>
        /// Runs after InitializeComponent so these strings replace the text applied from the form's
        /// resources; the constructor later overwrites the title.
        /// </summary>
        private void LocalizeDlg()
        {
            Text = Resources.STR_NewName;
            mLabelPrevious.Text = Resources.STR_Label_Previous;
            mLabelName.Text = Resources.STR_Label_Name;
            mButtonOK.Text = Resources.STR_OK;
            mButtonCancel.Text = Resources.STR_Cancel;
        }

        public String NewName
        {
            get;
            private set;
        }

        public IList<ElementId> ViewIds
        {
            get;
            private set;
        }

        private void NewNameDlg_Load(object sender, EventArgs e)
        {
            mTextBoxName.Text = _currentName;
        }

        private void NewNameDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                // Both sides are trimmed and compared case-insensitively, so an existing " Set A"
                // blocks a typed "set a ". Setting e.Cancel keeps the dialog open for another try.
                if ((string.IsNullOrWhiteSpace(mTextBoxName.Text)) || _existingStrings.Select(s => s.Trim()).Any(s => string.Compare(s, mTextBoxName.Text.Trim(), true) == 0))
                {
                    TaskDialog mTaskDialog = new TaskDialog(Resources.STR_Warning);
                    mTaskDialog.MainInstruction = Resources.STR_Warning_DuplicateName;
                    mTaskDialog.TitleAutoPrefix = false;
                    mTaskDialog.Show();
                    e.Cancel = true;
                }
                // NewName keeps the text exactly as typed, with no trimming.
                NewName = mTextBoxName.Text;
            }
}

        private void mTextBoxName_TextChanged(object sender, EventArgs e)
        {
            // The OK button stays disabled while the box is empty or whitespace only, which also
            // blocks Enter through AcceptButton.
            mButtonOK.Enabled = !string.IsNullOrWhiteSpace(mTextBoxName.Text);
        }
       
        private void OffsetControlY(Control control, int offsetY)
        {
            control.Location = new System.Drawing.Point(control.Location.X,
                                                        control.Location.Y + offsetY);
        }

        private void InitializePreviousNameControls()
        {
            if (string.IsNullOrWhiteSpace(_previousName))
            {
                HidePreviousControls();
                return;
            }
            mTextBoxPrevious.Text = _previousName;
            HideSeparator();
        }
        private void HideSeparator()
        {
            mToolStrip.Visible = false;
            // A negative offset moves the buttons up by the separator's height and shrinks the
            // form by the same amount; a 6-pixel separator gives a 6-pixel lift.
            int offsetY = -mToolStripSeparator.Size.Height;
            OffsetControlY(mButtonOK, offsetY);
            OffsetControlY(mButtonCancel, offsetY);
            Size = new Size(Size.Width, Height + offsetY);
        }

 
        void HidePreviousControls()
        {
            mTextBoxPrevious.Visible = false;
            mLabelPrevious.Visible = false;
            // The offset covers everything from the form's top edge to the bottom of the previous
            // box; with Y 12 and height 20, the remaining controls rise 32 pixels and the form
            // shrinks by 32.
            int offsetY = -(mTextBoxPrevious.Size.Height + mTextBoxPrevious.Location.Y);
            OffsetControlY(mLabelName, offsetY);
            OffsetControlY(mTextBoxName, offsetY);
            OffsetControlY(mButtonOK, offsetY);
            OffsetControlY(mButtonCancel, offsetY);
            OffsetControlY(mToolStrip, offsetY);
            Size = new Size(Size.Width, Height + offsetY);
        }

        private void mButtonOK_Click_1(object sender, EventArgs e)
        {
            // On an invalid name only a warning is shown; DialogResult stays unset, so the form
            // does not close.
            if (Autodesk.Revit.DB.NamingUtils.IsValidName(mTextBoxName.Text))
            {
               DialogResult = DialogResult.OK;
                return;
            }
            TaskDialog mTaskDialog = new TaskDialog(Resources.STR_Warning);
            mTaskDialog.MainInstruction = Resources.STR_Invalid_Name;
            mTaskDialog.TitleAutoPrefix = false;
            mTaskDialog.Show();
        }

        private void mButtonCancel_Click(object sender, EventArgs e)
        {
            // Any result other than OK skips the checks in FormClosing.
            DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            // Frees the designer's component container before the base form releases its controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout, sizes and positions come from the form's resource file through ApplyResources;
        /// the hide methods later shift these positions at run time.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NewNameDlg));
            this.mTextBoxPrevious = new TextBox();
            this.mLabelPrevious = new Label();
            this.mTextBoxName = new TextBox();
            this.mLabelName = new Label();
            this.mToolStrip = new ToolStrip();
            this.mToolStripSeparator = new ToolStripSeparator();
            this.mButtonCancel = new Button();
            this.mButtonOK = new Button();
            this.mToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // mTextBoxPrevious
            // 
            resources.ApplyResources(this.mTextBoxPrevious, "mTextBoxPrevious");
            this.mTextBoxPrevious.Name = "mTextBoxPrevious";
            this.mTextBoxPrevious.ReadOnly = true;
            // 
            // mLabelPrevious
            // 
            resources.ApplyResources(this.mLabelPrevious, "mLabelPrevious");
            this.mLabelPrevious.Name = "mLabelPrevious";
            // 
            // mTextBoxName
            // 
            resources.ApplyResources(this.mTextBoxName, "mTextBoxName");
            this.mTextBoxName.Name = "mTextBoxName";
            this.mTextBoxName.TextChanged += new EventHandler(this.mTextBoxName_TextChanged);
            // 
            // mLabelName
            // 
            resources.ApplyResources(this.mLabelName, "mLabelName");
            this.mLabelName.Name = "mLabelName";
            // 
            // mToolStrip
            // 
            resources.ApplyResources(this.mToolStrip, "mToolStrip");
            this.mToolStrip.GripMargin = new Padding(0);
            this.mToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.mToolStrip.Items.AddRange(new ToolStripItem[] {
            this.mToolStripSeparator});
            this.mToolStrip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.mToolStrip.Name = "mToolStrip";
            this.mToolStrip.RenderMode = ToolStripRenderMode.System;
            // 
            // mToolStripSeparator
            // 
            this.mToolStripSeparator.Name = "mToolStripSeparator";
            resources.ApplyResources(this.mToolStripSeparator, "mToolStripSeparator");
            // 
            // mButtonCancel
            // 
            this.mButtonCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.mButtonCancel, "mButtonCancel");
            this.mButtonCancel.Name = "mButtonCancel";
            this.mButtonCancel.UseVisualStyleBackColor = true;
            this.mButtonCancel.Click += new EventHandler(this.mButtonCancel_Click);
            // 
            // mButtonOK
            // 
            resources.ApplyResources(this.mButtonOK, "mButtonOK");
            this.mButtonOK.Name = "mButtonOK";
            this.mButtonOK.UseVisualStyleBackColor = true;
            this.mButtonOK.Click += new EventHandler(this.mButtonOK_Click_1);
            // 
            // NewNameDlg
            // 
            this.AcceptButton = this.mButtonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.mButtonCancel;
            this.Controls.Add(this.mButtonCancel);
            this.Controls.Add(this.mButtonOK);
            this.Controls.Add(this.mToolStrip);
            this.Controls.Add(this.mTextBoxPrevious);
            this.Controls.Add(this.mLabelPrevious);
            this.Controls.Add(this.mTextBoxName);
            this.Controls.Add(this.mLabelName);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewNameDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosing += new FormClosingEventHandler(this.NewNameDlg_FormClosing);
            this.Load += new EventHandler(this.NewNameDlg_Load);
            this.mToolStrip.ResumeLayout(false);
            this.mToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
