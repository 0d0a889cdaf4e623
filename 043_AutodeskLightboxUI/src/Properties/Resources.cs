/*
 * Fixed English strings of the association and changes-review UI: command and transaction names,
 * dialog titles and headers, status bar prompts, and a placeholder for an element that no longer
 * exists.
 */
namespace Autodesk.LightboxUI.Properties
{
    /// <summary>The part's strings.</summary>
    internal static class Resources
    {
        internal static string String_AcknowledgeChange => "Acknowledge Change";
        internal static string String_AddAssociation => "Add Association";
        internal static string String_AddAssociationStatusBarText => "Pick the element to associate with";
        internal static string String_Analytical2PhysicalRelation => "Associate Analytical and Physical Elements";
        internal static string String_ApplicableRulesDialog_Header => "Associations of the selected element:";
        internal static string String_ApplicableRulesDialog_RuleDescription => "Rules applied to the changes of the association";
        internal static string String_ApplicableRulesDialog_Title => "Applicable Rules";
        internal static string String_AssociationWith => "Association with";
        internal static string String_ChangesReview => "Changes Review";
        internal static string String_DeletedElement => "<Deleted element>";
        /// <summary>
        /// Names the transaction of both commands that add single elements to an association or
        /// remove them from one.
        /// </summary>
        internal static string String_EditAssociation => "Edit Association";
        internal static string String_HelpLink => "https://help.example/coordination-model-changes";
        internal static string String_PickElements => "Pick the elements to associate";
        /// <summary>
        /// Names the transaction of the command that removes all associations of the picked
        /// elements.
        /// </summary>
        internal static string String_RemoveAssociations => "Remove Associations";
    }
}
