// Stand-in for the steel modelling library: a connection of parts through its means (a bolt pattern or a weld); drives the joints made on it.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.AdvanceSteel.Connection
{
    [Serializable]
    public class Connection : PassiveConstructionObject
    {
        private readonly List<ObjectId> m_means = new List<ObjectId>();

        internal Connection(AtomicElement means) { m_means.Add(means.GetObjectId()); }

        public int getNumberOfMeans() => m_means.Count;

        public AtomicElement getMeans(int index) => Resolve(new[] { m_means[index] }).FirstOrDefault() as AtomicElement;

        public int NumberOfDrivenConObj => ActiveConstructionElement.JointsDrivenBy(this).Count;

        public PassiveConstructionObject GetDrivenConObj(int index) => ActiveConstructionElement.JointsDrivenBy(this)[index];
    }
}
