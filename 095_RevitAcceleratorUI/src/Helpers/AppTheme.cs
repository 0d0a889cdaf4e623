namespace RevitAccelerator.UI.Helpers
{
    /// <summary>
    /// The Windows app theme the UI follows.
    /// </summary>
    public enum AppTheme
    {
        Light,
        Dark,
    }
}
