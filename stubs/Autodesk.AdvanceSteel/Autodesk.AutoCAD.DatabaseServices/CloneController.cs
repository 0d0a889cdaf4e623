// Stand-in for the drawing database library: finds what a copy of steel objects must take along.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADAccess;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public static class CloneController
    {
        /// <summary>The objects with every object they hold or are driven by, each once, in the order found.</summary>
        public static List<FilerObject> GetRelatedObjects(IEnumerable<FilerObject> objects)
        {
            var found = new List<FilerObject>();
            var pending = new Queue<FilerObject>(objects);
            while (pending.Count > 0)
            {
                var obj = pending.Dequeue();
                if (obj == null || found.Contains(obj))
                    continue;
                found.Add(obj);
                foreach (var related in obj.GetRelatedObjects())
                    pending.Enqueue(related);
            }
            return found;
        }
    }
}
