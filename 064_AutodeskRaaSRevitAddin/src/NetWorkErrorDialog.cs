using System.Windows.Forms;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>
    /// This dialog is shown when Http failure occurs.
    /// </summary>
    public partial class NetWorkErrorDialog : Form
    {
        public NetWorkErrorDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When user clicked on link in the <see cref="linkLabel"/>.
        /// </summary>
        private void LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string url = "https://help.example/support/troubleshooting/requests-blocked-by-proxy-servers.html";
            // The link is marked visited before the page opens, so it shows as visited even if
            // launching the browser fails.
            linkLabel.LinkVisited = true;
            UserInterfaceUtility.Framework.Processes.ProcessUtils.ProcessStart(url, null, true, true);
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
    }
}
