namespace Autodesk.Revit.CloudWorksharing.UI
{
    /// <summary>
    /// What kind of exception is thrown 
    /// </summary>
    public enum TroubleshootingExceptionTypes
    {
        /// <summary>
        /// Numeric values are set explicitly, so keep them stable when adding members.
        /// </summary>
        StandardException = 0,
        ModelCorrupted = 1,
        RevitServerCommunication = 2,
        InsufficientResourcesException = 3,
    }
}
