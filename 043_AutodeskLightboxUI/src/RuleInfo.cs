/*
 * Rule description with automation ids built from its Guid.
 */
using System;

namespace Autodesk.LightboxUI
{
    public class RuleInfo
    {
        public Guid RuleId { get; set; }
        public string RuleName { get; set; }
        public string RuleDescription { get; set; }

        /// <summary>
        /// Both automation ids embed the Guid in its default hyphenated form.
        /// </summary>
        public string RuleNameTextAutomationId { get { return "RuleName_" + RuleId.ToString(); } }
        public string RuleItemAutomationId { get { return "RuleItem_" + RuleId.ToString(); } }

    }
}
