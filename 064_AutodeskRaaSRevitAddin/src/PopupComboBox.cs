using System.Windows.Forms;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>
    /// It's a customer control, with a base class <see cref="ComboBox"/>.
    /// Any click on this control will show a <see cref="Popup" />, It's a Close-Dependent popup, this popup will closed when you click anywhere on screen but itself.
    /// Please refer to <see cref="DropDownControl" /> to check how to set the control which will shown to the user.
    /// </summary>
    public class PopupComboBox : ComboBox
    {
        /// <summary>
        /// The drop down.
        /// </summary>
        protected Popup dropDown;
        private System.Windows.Forms.Control dropDownControl;
        private System.ComponentModel.IContainer components;


        public PopupComboBox()
        {
            InitializeComponent();

            // Add 1 pixel to the DropDown area to avoid popup window completely
            this.DropDownHeight = this.DropDownWidth = 1;
            // Without this, the 1-pixel height would be rounded to whole items.
            this.IntegralHeight = false;
        }


        /// <summary>
        /// The Control's dropdown popup will be closed.
        /// </summary>
        public event ToolStripDropDownClosedEventHandler ComboBoxDropDownClosed;

        /// <summary>
        /// The control will appear below this combo-box when you click on it.
        /// </summary>
        public Control DropDownControl
        {
            get
            {
                return this.dropDownControl;
            }
            set
            {
                if (this.dropDownControl != value)
                {
                    this.dropDownControl = value;
                    // A different control gets a new Popup; assigning the same control again keeps
                    // the current one.
                    this.dropDown = new Popup(value);
                    this.dropDown.Closing += dropDown_Closing;
                    this.dropDown.Closed += dropDown_Closed;
                }
            }
        }

        private void dropDown_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            ComboBoxDropDownClosed?.Invoke(sender, e);
        }

        private void dropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // When clicking inside the application, prevent popup control to be closed only when mouse is hover combo-box
            if (e.CloseReason == ToolStripDropDownCloseReason.AppClicked)
            {
                // The combo box must sit directly on a Form; any other parent makes this cast
                // throw.
                Form parentForm = (Form)this.Parent;
                if (parentForm == null)
                    return;

                System.Drawing.Point p = parentForm.PointToClient(System.Windows.Forms.Control.MousePosition);
                Control child = parentForm.GetChildAtPoint(p);

                // Clicking the combo box itself keeps the popup open here, so OnMouseDown can
                // toggle it. Otherwise it would close and then reopen at once.
                if (child == this)
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Does nothing until DropDownControl has been set.
        /// </summary>
        public void ShowDropDown()
        {
            if (this.dropDown != null)
                this.dropDown.Show(this);
        }

        public void HideDropDown()
        {
            if (this.dropDown != null)
                this.dropDown.Close();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // DropDownControl must be set before the first click, or dropDown is still null here.
            if (!dropDown.Visible)
            {
                ShowDropDown();
            }
            else
            {
                this.HideDropDown();

                // Move focus to parent form to make dropdown disappear,
                // otherwise the dropdown will still display when this click-event is not about clicking the arrow area.
                this.Parent.Focus();
            }
        }

        /// <inheritdoc/>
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
            components = new System.ComponentModel.Container();
        }
    }
}
