// Stand-in for the viewer core library: the rule sets of a project; a set of the same rules is kept once.
using System;
using System.Collections.Generic;
using LightboxCore.Model;

namespace LightboxCore.Repository
{
    public interface IRulesSetRepository
    {
        RulesSet FindById(int id);
        /// <summary>The id of the set of exactly these rules; -1 when there is none.</summary>
        int FindRulesSetId(IEnumerable<Guid> rules);
        RulesSet Add(RulesSet rulesSet);
    }
}
