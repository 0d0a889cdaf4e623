// Stand-in for the steel modelling library: the objects a set of changes makes regenerate, each with its reasons.
using System;
using System.Collections.Generic;

namespace Autodesk.AdvanceSteel.Modelling
{
    public class RegenClosure
    {
        /// <summary>Stand-in plumbing: the changed objects with their reasons.</summary>
        public Dictionary<Guid, RegenInfo.eRegenReason> ChangedItems { get; } = new Dictionary<Guid, RegenInfo.eRegenReason>();

        public void AddChangedItems(IEnumerable<Guid> items, RegenInfo.eRegenReason reason)
        {
            foreach (var uid in items)
                ChangedItems[uid] = ChangedItems.TryGetValue(uid, out var had) ? had | reason : reason;
        }
    }
}
