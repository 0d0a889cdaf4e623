// Stand-in for the steel modelling library: what a regeneration of one object is for (its reasons) and the objects it carries on to.
using System;
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.Modelling
{
    public class RegenInfo
    {
        [Flags]
        public enum eRegenReason
        {
            kUnset = 0,
            kErased = 1,
            kHardFeatureChanged = 2,
            kAll = 4,
            kHardChange = 8,
            kNotify = 16,
            kSupport = 32,
            kWeakFeatureChanged = 64,
        }

        public eRegenReason _reason;

        /// <summary>Stand-in plumbing: the objects the regeneration carries on to, with their reasons.</summary>
        public Dictionary<Guid, eRegenReason> Children { get; } = new Dictionary<Guid, eRegenReason>();

        public void AddChild(Guid uid, eRegenReason reason) => Children[uid] = Children.TryGetValue(uid, out var had) ? had | reason : reason;
    }
}
