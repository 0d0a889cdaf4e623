/*
 * Fixed English strings for generative design: its window title and the message about a second
 * instance already running.
 */
namespace GenerativeDesignForRevit.Resources
{
    /// <summary>The part's strings.</summary>
    internal static class ResourceMain
    {
        internal static string GenerativeDesignForRevitWindowTitle => "Generative Design";
        internal static string GenerativeDesignForRevitMultipleInstances => "Generative Design is already running. Close it before starting it again.";
    }
}
