/*
 * Pairs a rule's details with a selection flag for a list.
 */
namespace Autodesk.LightboxUI
{
    public class RuleItem
    {
        public RuleInfo Info { get; set; }
        public bool IsSelected { get; set; }
    }
}
