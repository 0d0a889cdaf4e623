/*
 * Lets the user choose which fields of a pressure loss report format are listed, and in what
 * order, by moving names between two multi-select list boxes with arrow buttons. initializeData
 * must run first. It keeps the field list of the chosen type, puts the displayable unselected
 * names in the left box and fills the right box from SelectedFields. OK calls applyData, which
 * turns each name's position in the right box into that field's order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PressureLossReport
{
    /// <summary>
    /// The fields of the straight segment details or of the fitting summary: which the report lists, in which order. OK writes
    /// the choice into the format.
    /// </summary>
    public class PartialReportSettingsDlg : Form
    {
        private readonly ListBox m_available = new ListBox { Width = 160, Height = 160, SelectionMode = SelectionMode.MultiExtended };
        private readonly ListBox m_report = new ListBox { Width = 160, Height = 160, SelectionMode = SelectionMode.MultiExtended };
        /// <summary>
        /// Starts empty, so applyData before initializeData changes nothing.
        /// </summary>
        private List<PressureLossParameter> m_fields = new List<PressureLossParameter>();

        public PartialReportSettingsDlg()
        {
            var add = new Button { Text = "-->", Width = 60 };
            add.Click += (sender, e) => Move(m_available, m_report);
            var remove = new Button { Text = "<--", Width = 60 };
            remove.Click += (sender, e) => Move(m_report, m_available);
            var ok = new Button { Text = ReportResource.OK, DialogResult = DialogResult.OK };
            // Only OK writes the choice back; Cancel has no handler and leaves the fields as they
            // were.
            ok.Click += (sender, e) => applyData();
            var cancel = new Button { Text = ReportResource.Cancel, DialogResult = DialogResult.Cancel };
            var layout = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoSize = true };
            var moves = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
            moves.Controls.AddRange(new Control[] { add, remove });
            layout.Controls.AddRange(new Control[] { m_available, moves, m_report, ok, cancel });
            Controls.Add(layout);
            AcceptButton = ok;
            CancelButton = cancel;
            AutoSize = true;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            HelpRequested += (sender, e) => PressureLossReportHelper.launchHelp(true);
        }

        /// <summary>Shows the segment or the fitting fields of the format: those it lists in their order, the others apart.</summary>
        public void initializeData(PartialReportSettingsDlgType type, PressureLossReportData data)
        {
            m_fields = type == PartialReportSettingsDlgType.Segment ? data.StraightSegFields : data.FittingFields;
            m_available.Items.Clear();
            m_report.Items.Clear();
            // Fields whose Display is false never appear in either box.
            m_available.Items.AddRange(m_fields.Where(f => f.Display && !f.Selected).Select(f => f.Name).ToArray());
            m_report.Items.AddRange(PressureLossReportData.SelectedFields(m_fields).Cast<object>().ToArray());
        }

        /// <summary>Writes the listed fields and their order into the format.</summary>
        public void applyData()
        {
            foreach (var field in m_fields.Where(f => f.Display))
            {
                // IndexOf gives -1 for a name not in the right box, which marks the field
                // unselected. A name third in the box gets order 2. Fields are matched by name, so
                // two fields with the same name would get the same index.
                field.DisplayOrder = m_report.Items.IndexOf(field.Name);
                field.Selected = field.DisplayOrder >= 0;
            }
        }

        private static void Move(ListBox from, ListBox to)
        {
            // The selection is copied first because removing items changes SelectedItems during
            // the loop. Moved names go to the end of the target box.
            foreach (var item in from.SelectedItems.Cast<object>().ToList())
            {
                from.Items.Remove(item);
                to.Items.Add(item);
            }
        }
    }
}
