namespace CommonAdditionalUI.Properties
{
    /// <summary>The part's strings.</summary>
    internal static class Resources
    {
        /// <summary>The profile page's cancel button text.</summary>
        internal static string String_Profile_Skip => "Skip";
    }
}
