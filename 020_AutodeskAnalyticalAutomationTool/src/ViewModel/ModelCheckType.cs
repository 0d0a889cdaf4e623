/*
 * Names the two model checks: connectivity and alignment to levels.
 */
namespace Autodesk.AnalyticalAutomationTools.ViewModel
{
    public enum ModelCheckType
    {
        ModelConnectivity,
        AlignmentToLevels
    }
}
