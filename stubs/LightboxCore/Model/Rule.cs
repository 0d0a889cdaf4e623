// Stand-in for the viewer core library: a rule known to the rules manager.
using System;

namespace LightboxCore.Model
{
    public class Rule
    {
        public Guid RuleId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
