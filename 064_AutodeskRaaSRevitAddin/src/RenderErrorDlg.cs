/*
 * A fixed-size, centered dialog whose only action is the sign-in button, which opens the site URL
 * for the current UserName in a browser process and then closes the dialog.
 */
using System.Windows.Forms;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>
    /// This dialog is shown when a render error occurs.
    /// </summary>
    public partial class RenderErrorDlg : Form
    {
        public RenderErrorDlg()
        {
            InitializeComponent();
        }

        /// <summary>
        /// UserName of the user.
        /// </summary>
        public string UserName { get; set; }

        private void button_signin_Click(object sender, System.EventArgs e)
        {
            // A null UserName is sent as an empty uid, and EscapeDataString percent-encodes it so
            // that characters such as & or spaces cannot break the query string.
            UserInterfaceUtility.Framework.Processes.ProcessUtils.ProcessStart(Config.WebSiteUrl + "/index.aspx?uid=" + System.Uri.EscapeDataString(UserName ?? string.Empty), null, true, true);
            this.Close();
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
