using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.RaaS.RevitAddin
{
    /// <summary>
    /// Shown before the first render of this build: the views chosen are exported and uploaded to the rendering service. Yes goes on
    /// and is not asked again; No goes on this time and asks again next time.
    /// </summary>
    public class FirstExperienceDialog : Form
    {
        public FirstExperienceDialog(string versionNumber)
        {
            Text = Properties.Resources.STR_BUTTON_RENDERONLINE;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ClientSize = new Size(420, 140);
            var label = new RaaSLabel
            {
                Text = string.Format("Rendering in the cloud from version {0} exports the views you choose and uploads them to the rendering service. Don't show this again?", versionNumber),
                Location = new Point(12, 12),
                Size = new Size(396, 80),
            };
            var yes = new RaaSButton { Text = "Yes", DialogResult = DialogResult.Yes, Location = new Point(252, 104), Size = new Size(75, 24) };
            var no = new RaaSButton { Text = "No", DialogResult = DialogResult.No, Location = new Point(333, 104), Size = new Size(75, 24) };
            Controls.AddRange(new Control[] { label, yes, no });
            AcceptButton = yes;
            CancelButton = no;
        }
    }
}
