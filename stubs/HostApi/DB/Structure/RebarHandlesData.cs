// Stand-in for the host's API: the handles a rebar update server declares for a free-form set.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Structure
{
    public class RebarHandlesData
    {
        /// <summary>Stand-in plumbing: the handle tags declared, in order.</summary>
        public List<int> CustomHandles { get; } = new List<int>();
        /// <summary>Stand-in plumbing.</summary>
        public int? StartHandle { get; private set; }
        /// <summary>Stand-in plumbing.</summary>
        public int? EndHandle { get; private set; }

        public void AddCustomHandle(int tag) => CustomHandles.Add(tag);
        public void SetStartHandle(int tag) => StartHandle = tag;
        public void SetEndHandle(int tag) => EndHandle = tag;
    }
}
