/*
 * Holds the part's fixed no-results message as a read-only static string.
 */
namespace SectionProperties.Properties
{
    /// <summary>The part's strings.</summary>
    internal static class Resources
    {
        internal static string StringNoResults => "No results found.";
    }
}
