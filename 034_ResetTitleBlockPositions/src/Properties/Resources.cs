/*
 * Holds the command's display name as one fixed English literal.
 */
namespace ResetTitleBlockPositions.Properties
{
    /// <summary>The part's strings.</summary>
    internal static class Resources
    {
        internal static string String_ResetTitleBlockPositions => "Reset Title Block Positions";
    }
}
