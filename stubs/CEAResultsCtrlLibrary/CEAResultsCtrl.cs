// Stand-in for the energy-analysis results control library: the results control itself, a plain control that fills the dashboard.
using System.Windows.Forms;

namespace CEAResultsCtrlLibrary
{
    public class CEAResultsCtrl : UserControl, ICEAResultsCtrl
    {
    }
}
