// Stand-in for the steel modelling library: a main part of the steel model (a beam, a plate) as its assemblies see it; finds the parts joined to it.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;

namespace Autodesk.AdvanceSteel.Modelling
{
    [Serializable]
    public class MainAlias : AtomicElement
    {
        public double Volume { get; set; }

        /// <summary>The parts joined to the member, by the joints it drives (main member location only).</summary>
        public void GetConnectedObjects(out IEnumerable<ObjectId> connectedObjects, eAssemblyLocation location)
        {
            GetConnectedElements(out var connected);
            connectedObjects = connected.ToList();
        }
    }
}
