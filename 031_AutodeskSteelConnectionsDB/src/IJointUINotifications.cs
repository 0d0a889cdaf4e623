namespace Autodesk.SteelConnectionsDB
{
    /// <summary>The joint design page, told when a change of the joint design has been applied to the steel model.</summary>
    internal interface IJointUINotifications
    {
        void UpdateUIAfterDesignModuleChanged(bool useAutomaticValues, bool useDetailedTorsors, string reportFileName, string shortReportFileName);
        void UpdateUIAfterCheckOrPresize(bool codeCheckPassed, string reportFileName, string shortReportFileName);
        void UpdateUIAfterUseDetailedTorsorsChanged(int useDetailedTorsors);
    }
}
