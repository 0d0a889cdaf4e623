// Stand-in for the viewer core library: the rules an association applies to its changes, by rule id.
using System;
using System.Collections.Generic;

namespace LightboxCore.Model
{
    public class RulesSet
    {
        public int Id { get; set; }
        public List<Guid> Rules { get; set; } = new List<Guid>();
    }
}
