/*
 * Fixed English text for a connection error dialog: its title, main instruction and content.
 */
namespace LaunchFormIt.Properties
{
    /// <summary>The live link's strings.</summary>
    internal static class StringResources
    {
        internal static string LaunchFormItMsgConnectionErrorTitle => "FormIt";
        internal static string LaunchFormItMsgConnectionErrorInstruction => "FormIt could not open its connection.";
        internal static string LaunchFormItMsgConnectionErrorContent => "Close FormIt and launch it again.";
    }
}
