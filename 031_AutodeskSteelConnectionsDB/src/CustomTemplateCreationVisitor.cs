using System.Collections.Generic;
using System.Linq;
using Autodesk.AdvanceSteel.CADLink.Database;
using Autodesk.AdvanceSteel.ConstructionTypes;
using Autodesk.AdvanceSteel.Modelling;

namespace Autodesk.SteelConnectionsDB
{
    /// <summary>
    /// Checks the members picked for a custom connection template: each may be made by the
    /// connection itself, or by a joint whose drivers are all among the template's inputs and
    /// members; a member made by anything else, or by a joint on a removed member, cannot go into
    /// the template.
    /// </summary>
    internal class CustomTemplateCreationVisitor : VisitorBase
    {
        private readonly ObjectId _jointId;
        private readonly HashSet<ObjectId> _allowedDrivers;
        private readonly HashSet<ObjectId> _deletedMembers;

        public CustomTemplateCreationVisitor(ObjectId jointId, List<ObjectId> jointInputs, List<ObjectId> members, List<ObjectId> deletedMembers)
        {
            _jointId = jointId;
            _allowedDrivers = new HashSet<ObjectId>(jointInputs.Concat(members));
            _deletedMembers = new HashSet<ObjectId>(deletedMembers);
        }

        public bool HasValidDependecies { get; private set; } = true;

        public override void visit_AtomicElement(AtomicElement obj) => Check(obj);

        public override void visit_FeatureObject(FeatureObject obj) => Check(obj);

        public override void visit_Connector(Connector obj)
        {
            Check(obj);
            obj.GetConnectedElements(out var connected);
            if (connected.Any(id => !_allowedDrivers.Contains(id) || _deletedMembers.Contains(id)))
                HasValidDependecies = false;
        }

        private void Check(ConstructionElement obj)
        {
            var driving = obj.DrivingPassiveConstructionObject;
            if (driving == null || driving.GetObjectId().Equals(_jointId))
                return;
            if (driving.Drivers.Any(id => !_allowedDrivers.Contains(id) || _deletedMembers.Contains(id)))
                HasValidDependecies = false;
        }
    }
}
