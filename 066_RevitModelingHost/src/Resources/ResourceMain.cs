/*
 * Fixed English strings exposed as properties: the modeler and settings command names, a label for
 * updating project information, and two warnings, one about part placement order and one about
 * lost mapping data.
 */
namespace RevitModelingHost.Resources
{
    /// <summary>The add-in's strings.</summary>
    internal static class ResourceMain
    {
        internal static string PnIDModeler => "P&ID Modeler";
        internal static string PnIdSettings => "P&ID Modeler Settings";
        internal static string UpdateProjectInfo => "Update P&ID Project Information";
        internal static string WrongOrderWarningMessage => "The P&ID parts are placed in another order than on the P&ID line.";
        internal static string SchemaLostWarningMessage => "The P&ID mapping data of this element was lost.";
    }
}
