namespace Autodesk.Revit.Addin.MacroManagerUI.ViewModel.Enums
{
    /// <summary>
    /// Define the enum for tracking macros enable or disable event.  
    /// </summary>
    public enum MacrosStatus
    {
        /// <summary>
        /// Value for macros enable
        /// </summary>
        MacrosEnabled = 1,
        /// <summary>
        /// Value for macros disable
        /// </summary>
        MacrosDisabled = 2,
        /// <summary>
        /// Value for .net sdk not configured
        /// </summary> 
        MacrosRequiredComponentMissing = 3,
    }
}
