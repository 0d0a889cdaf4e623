// Stand-in for the viewer core library: the rules the engine knows, by id, in the order they were registered.
using System;
using System.Collections.Generic;
using System.Linq;
using LightboxCore.Model;

namespace LightboxCore
{
    public class RulesManager
    {
        private readonly List<Rule> m_rules = new List<Rule>();

        public List<Guid> GetRulesIds() => m_rules.Select(r => r.RuleId).ToList();

        public Rule GetRuleById(Guid ruleId) => m_rules.FirstOrDefault(r => r.RuleId == ruleId);

        /// <summary>Stand-in plumbing: a rule becomes known, as the rules engine makes its rules known; a second of the same id is refused.</summary>
        public void Register(Rule rule)
        {
            if (GetRuleById(rule.RuleId) != null)
            {
                throw new ArgumentException("A rule of this id is known already.");
            }
            m_rules.Add(rule);
        }
    }
}
