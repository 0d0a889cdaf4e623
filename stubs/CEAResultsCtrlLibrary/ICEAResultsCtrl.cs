// Stand-in for the energy-analysis results control library: the results control that the dashboard window holds.
namespace CEAResultsCtrlLibrary
{
    public interface ICEAResultsCtrl
    {
    }
}
